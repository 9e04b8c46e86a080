/*
 * Grasshopper component that gathers every Request JSON string wired into it and hands the list to
 * ComposeBuilders.AssembleRequestsArray, which returns one string for Apply Changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class RequestsAggregatorComponent : GH_Component
    {
        public RequestsAggregatorComponent()
          : base("Combine Changes", "Combine",
              "Flattens Request JSON from any content-type component into one combined Requests JSON array for Apply Changes.",
              PluginUtilities.TabName, PluginUtilities.CategoryAICompose) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The empty-string default means an unwired input still yields a one-item list, so
            // AssembleRequestsArray always receives a list.
            pManager.AddTextParameter("Request JSON", "RQ",
                "Request JSON from any content-type component",
                GH_ParamAccess.list, "");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Requests JSON", "RQS", "Combined requests array for Apply Changes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var requestJsons = new List<string>();
            DA.GetDataList(0, requestJsons);

            string result = ComposeBuilders.AssembleRequestsArray(requestJsons);
            // The output is registered with list access, but SetData writes the single assembled
            // string as one item.
            DA.SetData(0, result);
        }

        protected override Bitmap Icon => Properties.Resources.GS_RequestsAggregator;
        public override Guid ComponentGuid => new Guid("a697f513-d108-4688-8cda-f6a03bf0e8ac");
    }
}
