/*
 * Grasshopper component that turns a list of image URLs into =IMAGE() formula strings through
 * ImageBuilders.BuildImageFormulas, one per URL, for use as cell values. Display mode and the
 * custom height and width are single items shared by every URL in the list. Nothing is sent to the
 * API; the strings only take effect once they are written into cells.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class InsertImageComponent : GH_Component
    {
        public InsertImageComponent()
            : base("Insert Image", "InsImg",
                "Builds an =IMAGE() cell formula that displays an image inline from a public image URL — feed Value into Write Cell Grid's Values tree.",
                PluginUtilities.TabName, PluginUtilities.CategoryAJInsert)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Image URL", "IU", "Public image URL(s) — e.g. from Get Image URL", GH_ParamAccess.list);
            // The mode text is passed on as typed; this component does no case or value check.
            pManager.AddTextParameter("Display Mode", "M", "FIT, FILL, ORIGINAL, or CUSTOM", GH_ParamAccess.item, "FIT");
            // Height and width default to 0 and are passed to the builder whatever the mode; only
            // the builder decides whether they are used.
            pManager.AddIntegerParameter("Custom Height", "H", "Height in pixels — used only if Display Mode = CUSTOM", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Custom Width", "Wd", "Width in pixels — used only if Display Mode = CUSTOM", GH_ParamAccess.item, 0);
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Value", "V", "=IMAGE(...) formula, one per Image URL", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var urls = new List<string>();
            string mode = "FIT";
            int height = 0;
            int width = 0;

            DA.GetDataList(0, urls);
            DA.GetData(1, ref mode);
            DA.GetData(2, ref height);
            DA.GetData(3, ref width);

            // An empty list leaves the output unset rather than emitting an empty list, and the
            // warning shows on the component.
            if (urls.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Image URL list is empty.");
                return;
            }

            var formulas = ImageBuilders.BuildImageFormulas(urls, mode, height, width);
            DA.SetDataList(0, formulas);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.GS_InsertImage; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("50eac630-ae44-4c27-aa8c-ec3ff2981f83"); }
        }
    }
}
