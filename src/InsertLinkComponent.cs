/*
 * Grasshopper component that converts a list of URLs into =HYPERLINK() formula strings through
 * ImageBuilders.BuildLinkFormulas, one per URL. A single Label item is shared by every URL, so one
 * run cannot give different labels to different URLs. The component makes no network call and
 * keeps no state.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class InsertLinkComponent : GH_Component
    {
        public InsertLinkComponent()
            : base("Insert Link", "InsLink",
                "Builds an =HYPERLINK() cell formula that shows clickable link text pointing at a URL — feed Value into Write Cell Grid's Values tree.",
                PluginUtilities.TabName, PluginUtilities.CategoryAJInsert)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("URL", "U", "URL(s) to link to", GH_ParamAccess.list);
            // A missing label reaches the builder as an empty string, because the input default
            // and the local's starting value are both empty.
            pManager.AddTextParameter("Label", "Lb", "Link text (blank falls back to the URL itself)", GH_ParamAccess.item, "");
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Value", "V", "=HYPERLINK(...) formula, one per URL", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var urls = new List<string>();
            string label = "";

            DA.GetDataList(0, urls);
            DA.GetData(1, ref label);

            // Only the URL list is guarded; when it is empty the output stays unset.
            if (urls.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "URL list is empty.");
                return;
            }

            var formulas = ImageBuilders.BuildLinkFormulas(urls, label);
            DA.SetDataList(0, formulas);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.GS_InsertLink; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("9c2fb522-155d-4f5b-9488-6d74342feeeb"); }
        }
    }
}
