/*
 * Grasshopper component that reads a raw write-response string and reduces it to a success flag
 * and a one-line message, with no network call. SolveInstance first handles blank input
 * separately, then parses the text as a JSON object. An error key yields a failure message;
 * anything else counts as success and goes to Summarize for a readable line. Summarize checks
 * response shapes in a fixed order and falls back to a plain OK.
 */
using System;
using Grasshopper.Kernel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SheetsConnect
{
    /// <summary>
    /// Generic write-readback: Success + Message only. Any error text in the
    /// response is surfaced verbatim into Message.
    /// </summary>
    public class WriteStatusComponent : GH_Component
    {
        public WriteStatusComponent()
            : base("Check Result", "CheckResult",
                "Parses a write response into a success flag and a readable message.",
                PluginUtilities.TabName, PluginUtilities.CategoryAJInsert)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Response", "R", "Raw API response from a write component", GH_ParamAccess.item, "");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Success", "OK", "True when the write succeeded", GH_ParamAccess.item);
            pManager.AddTextParameter("Message", "M", "Readable summary or error", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string response = "";
            DA.GetData(0, ref response);

            bool success = false;
            string message;

            if (string.IsNullOrWhiteSpace(response))
            {
                message = "No response";
            }
            else
            {
                // JObject.Parse also throws for valid JSON that is not an object, such as an
                // array, so that case lands in the Unparseable response branch too.
                try
                {
                    JObject obj = JObject.Parse(response);
                    // An error object such as {"error":{"code":403,"message":"denied"}} yields
                    // Success false and Message denied.
                    if (obj["error"] != null)
                    {
                        // A plain-string error is the message itself; an error object without a
                        // message falls back to "Unknown error".
                        message = obj["error"].Type == JTokenType.String ? obj["error"].ToString()
                            : obj["error"]?["message"]?.ToString() ?? "Unknown error";
                    }
                    else
                    {
                        success = true;
                        message = Summarize(obj);
                    }
                }
                catch
                {
                    message = "Unparseable response";
                }
            }

            DA.SetData(0, success);
            DA.SetData(1, message);
        }

        /// <summary>
        /// The first matching key wins. A values update reports updatedCells, an append nests the
        /// counts under updates, a clear reports clearedRange, and any other object carrying
        /// spreadsheetId gets OK with that ID. For example, {"clearedRange":"Sheet1!A1:Z1000"}
        /// gives the message Cleared Sheet1!A1:Z1000.
        /// </summary>
        private static string Summarize(JObject obj)
        {
            if (obj["updatedCells"] != null)
                return "Updated " + obj["updatedCells"] + " cells (" + obj["updatedRange"] + ")";
            if (obj["updates"]?["updatedCells"] != null)
                return "Appended " + obj["updates"]["updatedCells"] + " cells (" + obj["updates"]["updatedRange"] + ")";
            if (obj["clearedRange"] != null)
                return "Cleared " + obj["clearedRange"];
            if (obj["spreadsheetId"] != null)
                return "OK (" + obj["spreadsheetId"] + ")";
            return "OK";
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.GS_WriteStatus; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("f8517e25-e6ce-4380-b5a9-aa99869a428e"); }
        }
    }
}
