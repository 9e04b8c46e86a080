/*
 * Grasshopper component that turns a list of sheet titles, plus optional ID, position and
 * tab-colour lists, into addSheet request JSON strings without contacting the API. SolveInstance
 * reads all four inputs and stops with a warning when no title arrives. Otherwise it hands the
 * lists unchanged to SheetBuilders.BuildAddSheets and sends the returned list to the single
 * output. The component keeps no state between solutions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class AddSheetJsonComponent : GH_Component
    {
        public AddSheetJsonComponent()
            : base("Add Sheet(s)", "AddSheet",
                "Builds an addSheet batchUpdate request per Title. Sheet ID/Index/Tab Color are parallel lists (a shorter list reuses its last value) — drives adding several blank sheets, e.g. one per design option, in one instance.",
                PluginUtilities.TabName, PluginUtilities.CategoryACSheet)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Title", "Ti", "New sheet title(s)", GH_ParamAccess.list);
            // The single -1 default means an unwired Sheet ID input still yields a one-element
            // list, so the builder gets an ID value to pair with the titles.
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID(s) to assign (-1 = let the API auto-assign)", GH_ParamAccess.list, new List<int> { -1 });
            pManager.AddIntegerParameter("Index", "IX", "Tab position(s) (-1 = append at end)", GH_ParamAccess.list, new List<int> { -1 });
            pManager.AddTextParameter("Tab Color", "TC", "Tab color(s) as #RRGGBB or R,G,B (a GH Colour can be wired in directly) (blank = default)", GH_ParamAccess.list, new List<string> { "" });
            // Only Title is required; marking the other three optional stops the component from
            // erroring when they are unwired, and their defaults fill in.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "addSheet request objects, one per Title", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var titles = new List<string>();
            var sheetIds = new List<int>();
            var indexes = new List<int>();
            var colors = new List<string>();

            DA.GetDataList(0, titles);
            DA.GetDataList(1, sheetIds);
            DA.GetDataList(2, indexes);
            DA.GetDataList(3, colors);

            // The title count drives how many requests are built, so with no titles there is
            // nothing to build and the output is left unset.
            if (titles.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Title list is empty.");
                return;
            }

            var requests = SheetBuilders.BuildAddSheets(titles, sheetIds, indexes, colors);
            DA.SetDataList(0, requests);
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.GS_AddSheetJson; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("5668ed8b-c2b7-4f46-bdf8-272fd32d5b25"); }
        }
    }
}
