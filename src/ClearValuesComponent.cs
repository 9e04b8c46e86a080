/*
 * Button-triggered component that sends a clear-values call for one A1 range of a spreadsheet and
 * reports the result. SolveInstance does nothing until the ButtonComponent base reports a press
 * through IsTriggered. It then reads the token, spreadsheet ID and range, creates a
 * SheetsConnectClient for that token and waits synchronously on ClearValuesAsync. The client's
 * (ok, response, error) tuple selects between two outcomes: a Failed status with the error text in
 * both outputs, or a Cleared status with the raw response.
 */
using System;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class ClearValuesComponent : ButtonComponent
    {
        public ClearValuesComponent()
            : base("Clear Sheet Values", "ClrSheetVals",
                "Blanks a range's values (does not touch formatting).",
                PluginUtilities.TabName, PluginUtilities.CategoryACSheet)
        {
        }

        public override string ButtonLabel
        {
            get { return "Clear"; }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token", "T", "Google OAuth 2.0 access token", GH_ParamAccess.item, "");
            pManager.AddTextParameter("Spreadsheet ID", "ID", "Spreadsheet ID", GH_ParamAccess.item, "");
            pManager.AddTextParameter("Range", "Rg", "A1 notation range, e.g. Sheet1!A1:Z1000", GH_ParamAccess.item, "Sheet1!A1:Z1000");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Status", "S", "Success/failure summary", GH_ParamAccess.item);
            pManager.AddTextParameter("Response", "R", "Raw API response", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Without a press the outputs stay empty, so recomputing the canvas does not re-send
            // the clear call.
            if (!IsTriggered)
            {
                return;
            }

            string token = "";
            string spreadsheetId = "";
            string range = "Sheet1!A1:Z1000";

            DA.GetData(0, ref token);
            DA.GetData(1, ref spreadsheetId);
            DA.GetData(2, ref range);

            // Only the token is checked before the call; an empty spreadsheet ID or range goes to
            // the client as given.
            if (string.IsNullOrWhiteSpace(token))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Token is empty.");
                return;
            }

            var client = new SheetsConnectClient(token);
            // GetAwaiter().GetResult() blocks the solution until the HTTP call finishes, so the
            // outputs can be set within this same solve.
            var (ok, response, error) = client.ClearValuesAsync(spreadsheetId, range).GetAwaiter().GetResult();

            if (!ok)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, error);
                DA.SetData(0, "Failed");
                DA.SetData(1, error);
                return;
            }

            DA.SetData(0, "Cleared");
            DA.SetData(1, response);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.GS_ClearValues; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("b6af3bfc-0f99-41b6-9a58-411878e0094c"); }
        }
    }
}
