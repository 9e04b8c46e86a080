/*
 * Two Grasshopper components that build cell-merge batchUpdate requests from parallel range lists.
 * MergeCellsJsonComponent reads sheet ID, row and column bounds plus a merge type and passes them
 * to CellBuilders.BuildMergeCellsList. UnmergeCellsJsonComponent reads the same five range lists
 * without a type and passes them to CellBuilders.BuildUnmergeCellsList. Neither has an RQ input,
 * so neither can take ranges from another component's request JSON. Each writes its builder's list
 * straight to its single output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    /// <summary>
    /// Adds one input beyond the range, the merge type, whose three accepted names are listed in
    /// its parameter description.
    /// </summary>
    public class MergeCellsJsonComponent : GH_Component
    {
        public MergeCellsJsonComponent()
          : base("Merge Cells", "MergeCells",
              "Builds a mergeCells batchUpdate request per range. All range fields are parallel lists (a shorter list reuses its last value).",
              PluginUtilities.TabName, PluginUtilities.CategoryAGCells) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The default range is rows 0 to 1 and columns 0 to 1, both exclusive, on sheet 0. An
            // unwired component therefore targets a single cell.
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID(s)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("Start Row", "SR", "Start row index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("End Row", "ER", "End row index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
            pManager.AddIntegerParameter("Start Column", "SC", "Start column index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("End Column", "EC", "End column index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
            pManager.AddTextParameter("Merge Type", "MT", "MERGE_ALL, MERGE_COLUMNS, or MERGE_ROWS", GH_ParamAccess.list, new List<string> { "MERGE_ALL" });
            // Merge Type is marked optional but still carries the MERGE_ALL default, so an unwired
            // input does not leave mergeTypes empty.
            pManager[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "mergeCells request objects, one per range", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var sheetIds = new List<int>();
            var startRows = new List<int>();
            var endRows = new List<int>();
            var startCols = new List<int>();
            var endCols = new List<int>();
            var mergeTypes = new List<string>();
            DA.GetDataList(0, sheetIds);
            DA.GetDataList(1, startRows);
            DA.GetDataList(2, endRows);
            DA.GetDataList(3, startCols);
            DA.GetDataList(4, endCols);
            // All six lists are read unconditionally and handed over together. Any matching of
            // lists of unequal length is left to BuildMergeCellsList.
            DA.GetDataList(5, mergeTypes);

            var result = CellBuilders.BuildMergeCellsList(sheetIds, startRows, endRows, startCols, endCols, mergeTypes);
            DA.SetDataList(0, result);
        }

        protected override Bitmap Icon => Properties.Resources.GS_MergeCellsJson;
        public override Guid ComponentGuid => new Guid("f2e6ff62-3f0d-4b7a-9a3c-1d2c5b7a8e10");
    }

    /// <summary>
    /// Has the same range inputs and defaults as MergeCellsJsonComponent but no merge-type input.
    /// The builder receives only the five range lists.
    /// </summary>
    public class UnmergeCellsJsonComponent : GH_Component
    {
        public UnmergeCellsJsonComponent()
          : base("Unmerge Cells", "UnmergeCells",
              "Builds an unmergeCells batchUpdate request per range. All range fields are parallel lists (a shorter list reuses its last value).",
              PluginUtilities.TabName, PluginUtilities.CategoryAGCells) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID(s)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("Start Row", "SR", "Start row index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("End Row", "ER", "End row index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
            pManager.AddIntegerParameter("Start Column", "SC", "Start column index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("End Column", "EC", "End column index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "unmergeCells request objects, one per range", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var sheetIds = new List<int>();
            var startRows = new List<int>();
            var endRows = new List<int>();
            var startCols = new List<int>();
            var endCols = new List<int>();
            DA.GetDataList(0, sheetIds);
            DA.GetDataList(1, startRows);
            DA.GetDataList(2, endRows);
            DA.GetDataList(3, startCols);
            DA.GetDataList(4, endCols);

            // There is no empty-input check here. Whatever the five lists hold, including just
            // their defaults, goes to BuildUnmergeCellsList, and its result is output as is.
            var result = CellBuilders.BuildUnmergeCellsList(sheetIds, startRows, endRows, startCols, endCols);
            DA.SetDataList(0, result);
        }

        protected override Bitmap Icon => Properties.Resources.GS_UnmergeCellsJson;
        public override Guid ComponentGuid => new Guid("f4c87997-711e-4802-8130-d3786e2553aa");
    }
}
