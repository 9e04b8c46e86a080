/*
 * Turns a list of named range IDs into deleteNamedRange request JSON strings, one list in and one
 * list out, with RangeBuilders.BuildDeleteNamedRanges doing the building.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class DeleteNamedRangeJsonComponent : GH_Component
    {
        public DeleteNamedRangeJsonComponent()
          : base("Remove Named Range", "RemoveRange",
              "Builds a deleteNamedRange request per Named Range ID.",
              PluginUtilities.TabName, PluginUtilities.CategoryAFFormat)
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // No default value is given, so the IDs must be wired in.
            pManager.AddTextParameter("Named Range ID", "NRID", "Named Range ID(s) to delete", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "deleteNamedRange request objects, one per ID", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var nrid = new List<string>();
            DA.GetDataList(0, nrid);
            // An empty ID list raises a warning and leaves the output unset instead of producing
            // an empty request list.
            if (nrid.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Named Range ID list is empty.");
                return;
            }

            var rqs = RangeBuilders.BuildDeleteNamedRanges(nrid);
            DA.SetDataList(0, rqs);
        }

        protected override Bitmap Icon => Properties.Resources.GS_DeleteNamedRangeJson;
        /// <summary>
        /// Saved definitions refer to this component by its GUID, so keep it fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("af82434b-8b78-4302-a612-c761ec561b7b");
    }
}
