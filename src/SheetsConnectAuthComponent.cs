/*
 * Grasshopper component that checks an OAuth access token by fetching a spreadsheet with it, then
 * reports the outcome on a Status output and a Response output. Blank inputs stop the solve before
 * any request is made. A failed request surfaces its error as a runtime error, and success returns
 * the raw response.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class SheetsConnectAuthComponent : GH_Component
    {
        public SheetsConnectAuthComponent()
          : base("Sheets Connect", "GSConnect",
              "Validates a Google OAuth access token against a spreadsheet and reports the connection status.",
              PluginUtilities.TabName, PluginUtilities.CategoryAAAuth) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Both inputs default to an empty string, which the whitespace checks in SolveInstance
            // catch before a client is created.
            pManager.AddTextParameter("Token", "T",
                "Google OAuth 2.0 access token (scope: spreadsheets)", GH_ParamAccess.item, "");
            pManager.AddTextParameter("Spreadsheet ID", "ID",
                "ID of a spreadsheet the token can access", GH_ParamAccess.item, "");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Status", "S", "Connection status", GH_ParamAccess.item);
            pManager.AddTextParameter("Response", "R", "Raw API response", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string token = "";
            string spreadsheetId = "";
            DA.GetData(0, ref token);
            DA.GetData(1, ref spreadsheetId);

            // The empty-input paths set only Status and leave Response without data.
            if (string.IsNullOrWhiteSpace(token))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Token is empty.");
                DA.SetData(0, "No token");
                return;
            }
            if (string.IsNullOrWhiteSpace(spreadsheetId))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Spreadsheet ID is empty.");
                DA.SetData(0, "No Spreadsheet ID");
                return;
            }

            var client = new SheetsConnectClient(token);
            // GetAwaiter().GetResult() blocks the solve until the request finishes, and it
            // rethrows any thrown exception directly rather than wrapped in an AggregateException.
            // The second argument names only the spreadsheet ID and title fields.
            var (ok, response, error) =
                client.GetSpreadsheetAsync(spreadsheetId, "spreadsheetId,properties.title").GetAwaiter().GetResult();

            if (!ok)
            {
                // The same error text goes to the runtime message and to Response, so it shows on
                // the canvas and also downstream.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, error);
                DA.SetData(0, "Failed");
                DA.SetData(1, error);
                return;
            }

            DA.SetData(0, "Connected");
            DA.SetData(1, response);
        }

        protected override Bitmap Icon => Properties.Resources.GS_SheetsConnectAuth;
        public override Guid ComponentGuid => new Guid("eaf554c2-4e43-4c07-ab4e-fc0576eff9e1");
    }
}
