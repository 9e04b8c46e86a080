/*
 * Reads a spreadsheet's metadata and outputs its tab names and the matching sheet IDs. Unlike
 * Create Spreadsheet and Apply Changes, it derives from GH_Component and has no trigger check, so
 * it queries the API each time it solves. SolveInstance asks only for the fields in the fields
 * mask. It then hands the raw JSON to SpreadsheetBuilders, which parses the names and the IDs
 * separately.
 */
using System;
using System.Drawing;
using System.Net.Http;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace SheetsConnect
{
  public class GetSpreadsheetComponent : GH_Component
  {
    public GetSpreadsheetComponent()
      : base(
        "Get Spreadsheet Info",
        "GetSSInfo",
        "Reads a spreadsheet's metadata and returns its sheet names and sheet IDs.",
        PluginUtilities.TabName,
        PluginUtilities.CategoryABSpreadsheet)
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Token",
        "T",
        "Google OAuth 2.0 access token",
        GH_ParamAccess.item,
        "");
      pManager.AddTextParameter(
        "Spreadsheet ID",
        "ID",
        "Spreadsheet ID",
        GH_ParamAccess.item,
        "");
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Sheet Names",
        "SN",
        "Names of the tabs in the spreadsheet",
        GH_ParamAccess.list);
      // The IDs are integers, so each value can be wired straight into the integer Sheet ID inputs
      // of the request-building components.
      pManager.AddIntegerParameter(
        "Sheet IDs",
        "SHID",
        "Sheet ID of each tab, parallel to Sheet Names — wire into any component's Sheet ID input",
        GH_ParamAccess.list);
      pManager.AddTextParameter(
        "Response",
        "R",
        "Raw API response",
        GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      string accessToken = "";
      string spreadsheetId = "";

      DA.GetData("Token", ref accessToken);
      DA.GetData("Spreadsheet ID", ref spreadsheetId);

      // With a blank token the method returns before any output is set, Response included.
      if (string.IsNullOrWhiteSpace(accessToken))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Token is empty.");
        return;
      }

      SheetsConnectClient client = new SheetsConnectClient(accessToken);

      // The mask limits the response to the spreadsheet ID, the spreadsheet title and each sheet's
      // title and sheetId, which keeps the payload small.
      var (success, rawResponse, error) = client
        .GetSpreadsheetAsync(
          spreadsheetId,
          "spreadsheetId,properties.title,sheets.properties.title,sheets.properties.sheetId")
        .GetAwaiter()
        .GetResult();

      // Neither list is set on failure; the error text goes to Response.
      if (!success)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, error);
        DA.SetData("Response", error);
        return;
      }

      // Names and IDs are parsed separately from the same response. The outputs are described as
      // parallel, so any change to one parser's ordering has to be matched in the other.
      DA.SetDataList("Sheet Names", SpreadsheetBuilders.ParseSheetNames(rawResponse));
      DA.SetDataList("Sheet IDs", SpreadsheetBuilders.ParseSheetIds(rawResponse));
      DA.SetData("Response", rawResponse);
    }

    protected override Bitmap Icon
    {
      get
      {
        return Properties.Resources.GS_GetSpreadsheet;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("c2331935-1df9-493b-8535-4ef1058fa619"); }
    }
  }
}
