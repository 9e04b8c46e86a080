/*
 * Creates a new Google spreadsheet from a prebuilt request body and outputs the new spreadsheet's
 * ID. SolveInstance reads the token and body, checks the token, sends the body through
 * SheetsConnectClient.CreateSpreadsheetAsync and blocks until it returns. The ID is read from the
 * raw response by SpreadsheetBuilders.ParseSpreadsheetId. The Spreadsheet Setup component produces
 * a body on an output with the same name as this input.
 */
using System;
using System.Drawing;
using System.Net.Http;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace SheetsConnect
{
  public class CreateSpreadsheetComponent : ButtonComponent
  {
    public CreateSpreadsheetComponent()
      : base(
        "Create Spreadsheet",
        "CreateSS",
        "Creates a new Google spreadsheet.",
        PluginUtilities.TabName,
        PluginUtilities.CategoryABSpreadsheet)
    { }

    public override string ButtonLabel => "Create";

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Token",
        "T",
        "Google OAuth 2.0 access token",
        GH_ParamAccess.item,
        "");
      pManager.AddTextParameter(
        "Spreadsheet JSON",
        "SJ",
        "Create-spreadsheet body",
        GH_ParamAccess.item,
        "");
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Spreadsheet ID",
        "ID",
        "ID of the created spreadsheet",
        GH_ParamAccess.item);
      pManager.AddTextParameter(
        "Status",
        "S",
        "Operation status",
        GH_ParamAccess.item);
      pManager.AddTextParameter(
        "Response",
        "R",
        "Raw API response",
        GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Returning here when IsTriggered is false means no spreadsheet is created and no output is
      // set on that solve.
      if (!IsTriggered)
      {
        return;
      }

      string accessToken = "";
      string spreadsheetJson = "";

      DA.GetData("Token", ref accessToken);
      DA.GetData("Spreadsheet JSON", ref spreadsheetJson);

      // The body is not checked here; only a blank token stops the call.
      if (string.IsNullOrWhiteSpace(accessToken))
      {
        AddRuntimeMessage(
          GH_RuntimeMessageLevel.Error,
          "Token is empty.");
        DA.SetData("Status", "No token");
        return;
      }

      SheetsConnectClient client = new SheetsConnectClient(accessToken);

      // The solve waits on the async call, so the canvas is held until the API answers.
      var (success, rawResponse, error) = client
        .CreateSpreadsheetAsync(spreadsheetJson)
        .GetAwaiter()
        .GetResult();

      // On failure Spreadsheet ID is left unset, so components wired to it receive no ID while
      // Response carries the error text.
      if (!success)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, error);
        DA.SetData("Status", "Failed");
        DA.SetData("Response", error);
        return;
      }

      // The ID comes from the response text, not from the request body.
      DA.SetData(
        "Spreadsheet ID",
        SheetsConnect.SpreadsheetBuilders.ParseSpreadsheetId(rawResponse));
      DA.SetData("Status", "Created");
      DA.SetData("Response", rawResponse);
    }

    protected override Bitmap Icon
    {
      get
      {
        return Properties.Resources.GS_CreateSpreadsheet;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("959b1d31-5e96-444a-9ff6-556c9881b26d"); }
    }
  }
}
