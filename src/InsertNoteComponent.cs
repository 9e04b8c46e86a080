/*
 * Grasshopper component that builds updateCells request strings attaching notes to cells, one
 * request per cell, through NoteBuilders.BuildNotes. Sheet IDs, rows, columns and notes are read
 * as four separate lists and handed over together, so the builder decides how they line up. The
 * note list must be non-empty. The other lists default to a single 0, which addresses the top-left
 * cell of sheet ID 0 when they are unwired.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class InsertNoteComponent : GH_Component
    {
        public InsertNoteComponent()
            : base("Insert Note", "InsNote",
                "Builds an updateCells request attaching a note to a specific cell (fields=\"note\", does not touch the cell's value). Output is Request JSON — wire it into Combine Changes, not Write Cell Grid's Values tree.",
                PluginUtilities.TabName, PluginUtilities.CategoryAJInsert)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID(s)", GH_ParamAccess.list, 0);
            // Row and column are 0-based grid indexes, not A1 labels: row 2, column 1 is cell B3.
            pManager.AddIntegerParameter("Row", "R", "Row index(es) (0-based)", GH_ParamAccess.list, 0);
            pManager.AddIntegerParameter("Column", "C", "Column index(es) (0-based)", GH_ParamAccess.list, 0);
            pManager.AddTextParameter("Note", "N", "Note text(s)", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "updateCells request objects, one per cell", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var sheetIds = new List<int>();
            var rows = new List<int>();
            var cols = new List<int>();
            var notes = new List<string>();

            DA.GetDataList(0, sheetIds);
            DA.GetDataList(1, rows);
            DA.GetDataList(2, cols);
            DA.GetDataList(3, notes);

            // Only the note list is checked; empty ID, row or column lists go to the builder as
            // they are.
            if (notes.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Note list is empty.");
                return;
            }

            var jsons = NoteBuilders.BuildNotes(sheetIds, rows, cols, notes);
            DA.SetDataList(0, jsons);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.GS_InsertNote; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("3286a16e-fd27-49c9-a3ab-49c0b540a128"); }
        }
    }
}
