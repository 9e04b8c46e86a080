/*
 * Sends a list of Sheets batchUpdate request JSON strings to one spreadsheet and splits the API's
 * answer into one string per request. SolveInstance reads the token, spreadsheet ID and request
 * list, and joins the requests into one body with ComposeBuilders.AssembleRequestsArray. It posts
 * that body through SheetsConnectClient and waits synchronously for the result. On failure the
 * error text goes to Status and Response and Replies stays unset. On success each element of the
 * response's replies array goes to Replies in order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Http;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Newtonsoft.Json.Linq;

namespace SheetsConnect
{
  public class BatchUpdateSpreadsheetComponent : ButtonComponent
  {
    public BatchUpdateSpreadsheetComponent()
      : base(
        "Apply Changes",
        "Apply",
        "Sends Requests JSON to spreadsheets.batchUpdate. Accepts one combined array (from Combine Changes) or many request objects directly.",
        PluginUtilities.TabName,
        PluginUtilities.CategoryABSpreadsheet)
    { }

    public override string ButtonLabel => "Send";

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
      pManager.AddTextParameter(
        "Requests JSON",
        "RQS",
        "Combined requests array, or individual request objects",
        GH_ParamAccess.list,
        "");
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Replies",
        "RP",
        "One reply per request, in order",
        GH_ParamAccess.list);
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
      // When IsTriggered is false the method returns before reading any input, so no request is
      // sent and no output is set on that solve.
      if (!IsTriggered)
      {
        return;
      }

      string accessToken = "";
      string spreadsheetId = "";
      List<string> requests = new List<string>();

      DA.GetData("Token", ref accessToken);
      DA.GetData("Spreadsheet ID", ref spreadsheetId);
      DA.GetDataList("Requests JSON", requests);

      // Only the token is checked here; an empty spreadsheet ID or an empty request list is passed
      // on to the client as it is.
      if (string.IsNullOrWhiteSpace(accessToken))
      {
        AddRuntimeMessage(
          GH_RuntimeMessageLevel.Error,
          "Token is empty.");
        DA.SetData("Status", "No token");
        return;
      }

      // Every string from the list, whether one combined array or separate request objects, is
      // handed to AssembleRequestsArray, and its single result is the whole body sent below.
      string combined = ComposeBuilders.AssembleRequestsArray(requests);
      SheetsConnectClient client = new SheetsConnectClient(accessToken);

      // GetAwaiter().GetResult() blocks the solve until the HTTP call finishes and rethrows any
      // exception directly rather than wrapped in an AggregateException.
      var (success, rawResponse, error) = client
        .BatchUpdateSpreadsheetAsync(spreadsheetId, combined)
        .GetAwaiter()
        .GetResult();

      if (!success)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, error);
        DA.SetData("Status", "Failed");
        DA.SetData("Response", error);
        return;
      }

      List<string> replies = new List<string>();
      JObject json = JObject.Parse(rawResponse);
      // If the response has no replies array, Replies is set to an empty list while Status still
      // reads Updated.
      if (json["replies"] is JArray replyArray)
      {
        foreach (JToken reply in replyArray)
        {
          // Formatting.None writes each reply on one compact line; for example, an empty reply
          // object becomes {}.
          replies.Add(reply.ToString(Newtonsoft.Json.Formatting.None));
        }
      }

      DA.SetDataList("Replies", replies);
      DA.SetData("Status", "Updated");
      DA.SetData("Response", rawResponse);
    }

    protected override Bitmap Icon
    {
      get
      {
        return Properties.Resources.GS_BatchUpdateSpreadsheet;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("296d58e4-8ce3-4138-8f75-0679288b82cf"); }
    }
  }
}
