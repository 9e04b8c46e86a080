/*
 * Grasshopper component that builds duplicateSheet request strings that all clone a single source
 * sheet. The source ID is read as one item, while names, insert positions and new IDs arrive as
 * lists. All four are passed unchanged to SheetBuilders.BuildDuplicateSheets, and its returned
 * list becomes the output. No API call happens here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class DuplicateSheetJsonComponent : GH_Component
    {
        public DuplicateSheetJsonComponent()
            : base("Duplicate Sheet(s)", "DupSheet",
                "Builds a duplicateSheet batchUpdate request per New Sheet Name, cloning one source Sheet ID. Insert Index/New Sheet ID are parallel lists (a shorter list reuses its last value).",
                PluginUtilities.TabName, PluginUtilities.CategoryACSheet)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Source sheet ID to duplicate", GH_ParamAccess.item, 0);
            pManager.AddTextParameter("New Sheet Name", "NSN", "Title(s) for the duplicate(s) (blank = auto-generated)", GH_ParamAccess.list, new List<string> { "" });
            pManager.AddIntegerParameter("Insert Index", "IX", "Tab position(s) for the duplicate(s) (-1 = right after source)", GH_ParamAccess.list, new List<int> { -1 });
            pManager.AddIntegerParameter("New Sheet ID", "NSHID", "Sheet ID(s) to assign to the duplicate(s) (-1 = auto-assign)", GH_ParamAccess.list, new List<int> { -1 });
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "duplicateSheet request objects, one per New Sheet Name", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int sourceSheetId = 0;
            var names = new List<string>();
            var indexes = new List<int>();
            var newSheetIds = new List<int>();

            DA.GetData(0, ref sourceSheetId);
            DA.GetDataList(1, names);
            DA.GetDataList(2, indexes);
            // Unlike the add-sheet component there is no empty-list guard here, so the number of
            // requests depends entirely on what the builder does with the names list, including an
            // empty one.
            DA.GetDataList(3, newSheetIds);

            var requests = SheetBuilders.BuildDuplicateSheets(sourceSheetId, names, indexes, newSheetIds);
            DA.SetDataList(0, requests);
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.GS_DuplicateSheetJson; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("cebed9b4-83e1-4fe7-926a-af7864ba69a4"); }
        }
    }
}
