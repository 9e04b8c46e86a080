/*
 * Grasshopper component that turns a tree of cell values, plus up to eight optional format trees
 * parallel to it, into one updateCells or appendCells request string. SolveInstance reads the
 * sheet, append flag and start cell as single items. It converts each tree into a list of rows,
 * one row per branch, and passes everything to CellBuilders.BuildWriteCellGrid. Optional trees
 * that are unwired or empty become empty grids through GetOptionalTree and the To*Grid helpers.
 * The builder therefore receives an empty list rather than null for any format property left out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace SheetsConnect
{
    public class WriteCellGridComponent : GH_Component
    {
        public WriteCellGridComponent()
          : base("Write Cell Grid", "WriteGrid",
              "Writes a grid of values with per-cell background/text color, bold, font size/type, alignment, and borders — every format property is an optional tree parallel to Values, so a computed pattern (heatmap, pass/fail fill, grouped dividers) drives the whole grid in one call. Append=true writes after the last row with data instead of at Start Row/Column.",
              PluginUtilities.TabName, PluginUtilities.CategoryAGCells) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Sheet ID has a default, so Values at index 4 is the only input with no fallback that
            // must be wired for the component to run.
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Append", "App", "True = write after the last row with data (ignores Start Row/Column); false = write at Start Row/Column", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Start Row", "SR", "First row index (0-based) — ignored if Append", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Start Column", "SC", "First column index (0-based) — ignored if Append", GH_ParamAccess.item, 0);
            pManager.AddTextParameter("Values", "V", "Cell values, one branch per row", GH_ParamAccess.tree);
            pManager.AddTextParameter("Background Color", "BG", "Cell background color(s) as #RRGGBB or R,G,B (a GH Colour can be wired in directly), one branch per row, parallel to Values", GH_ParamAccess.tree);
            pManager.AddTextParameter("Text Color", "TC", "Cell text color(s) as #RRGGBB or R,G,B (a GH Colour can be wired in directly), parallel to Values", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("Bold", "BD", "Bold flag(s), parallel to Values", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Font Size", "FS", "Font size(s), parallel to Values", GH_ParamAccess.tree);
            pManager.AddTextParameter("Font Type", "FT", "Font family name(s), e.g. \"Arial\", parallel to Values", GH_ParamAccess.tree);
            pManager.AddTextParameter("Horizontal Alignment", "HA", "LEFT, CENTER, or RIGHT, parallel to Values", GH_ParamAccess.tree);
            pManager.AddTextParameter("Border Style", "BS", "Border style(s), parallel to Values", GH_ParamAccess.tree);
            pManager.AddTextParameter("Border Color", "BC", "Border color(s) as #RRGGBB or R,G,B (a GH Colour can be wired in directly), parallel to Values", GH_ParamAccess.tree);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            // Indices 5 to 12 are the eight format trees. Together with 1, 2 and 3, this leaves
            // Sheet ID and Values as the only required inputs.
            for (int i = 5; i <= 12; i++) pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "updateCells or appendCells request object", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int sheetId = 0;
            bool append = false;
            int startRow = 0, startColumn = 0;
            DA.GetData(0, ref sheetId);
            DA.GetData(1, ref append);
            DA.GetData(2, ref startRow);
            DA.GetData(3, ref startColumn);

            GH_Structure<GH_String> valuesTree;
            // If the Values tree cannot be read, the solve ends silently; the warning below covers
            // only a tree with no branches.
            if (!DA.GetDataTree(4, out valuesTree)) return;
            var values = ToStringGrid(valuesTree);
            // Count is the number of branches, so a tree holding one empty branch passes this
            // check as one empty row.
            if (values.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Values tree is empty.");
                return;
            }

            var bgColors = ToStringGrid(GetOptionalTree<GH_String>(DA, 5));
            var textColors = ToStringGrid(GetOptionalTree<GH_String>(DA, 6));
            var bolds = ToBoolGrid(GetOptionalTree<GH_Boolean>(DA, 7));
            var fontSizes = ToIntGrid(GetOptionalTree<GH_Integer>(DA, 8));
            var fontTypes = ToStringGrid(GetOptionalTree<GH_String>(DA, 9));
            var horizontalAlignments = ToStringGrid(GetOptionalTree<GH_String>(DA, 10));
            var borderStyles = ToStringGrid(GetOptionalTree<GH_String>(DA, 11));
            var borderColors = ToStringGrid(GetOptionalTree<GH_String>(DA, 12));

            var result = CellBuilders.BuildWriteCellGrid(
              sheetId, append, startRow, startColumn, values,
              bgColors, textColors, bolds, fontSizes, fontTypes, horizontalAlignments, borderStyles, borderColors);
            // The builder returns a single string, which is wrapped in a list to match the
            // list-access output.
            DA.SetDataList(0, new List<string> { result });
        }

        /// <summary>
        /// Returns null both when the tree cannot be read and when it holds no data, so callers
        /// treat the two cases alike.
        /// </summary>
        private static GH_Structure<T> GetOptionalTree<T>(IGH_DataAccess DA, int index) where T : IGH_Goo
        {
            GH_Structure<T> tree;
            if (!DA.GetDataTree<T>(index, out tree)) return null;
            return tree.IsEmpty ? null : tree;
        }

        /// <summary>
        /// Rows follow tree.Paths order, and the path indices themselves are dropped. For example,
        /// {0;0}:[a,b] and {0;1}:[c] give [[a,b],[c]].
        /// </summary>
        private static List<IList<string>> ToStringGrid(GH_Structure<GH_String> tree)
        {
            var grid = new List<IList<string>>();
            if (tree == null) return grid;
            foreach (var path in tree.Paths)
            {
                var row = new List<string>();
                foreach (var item in tree.get_Branch(path))
                {
                    var s = item as GH_String;
                    // A null item becomes an empty string, which keeps each row as long as its
                    // branch so cells stay aligned with Values.
                    row.Add(s != null ? s.Value : (item != null ? item.ToString() : ""));
                }
                grid.Add(row);
            }
            return grid;
        }

        private static List<IList<bool?>> ToBoolGrid(GH_Structure<GH_Boolean> tree)
        {
            var grid = new List<IList<bool?>>();
            if (tree == null) return grid;
            foreach (var path in tree.Paths)
            {
                var row = new List<bool?>();
                foreach (var item in tree.get_Branch(path))
                    row.Add((item as GH_Boolean)?.Value);
                grid.Add(row);
            }
            return grid;
        }

        private static List<IList<int?>> ToIntGrid(GH_Structure<GH_Integer> tree)
        {
            var grid = new List<IList<int?>>();
            if (tree == null) return grid;
            foreach (var path in tree.Paths)
            {
                var row = new List<int?>();
                foreach (var item in tree.get_Branch(path))
                    row.Add((item as GH_Integer)?.Value);
                grid.Add(row);
            }
            return grid;
        }

        protected override Bitmap Icon => Properties.Resources.GS_WriteCellGrid;
        public override Guid ComponentGuid => new Guid("9abc0b60-05d4-4595-a3be-d4c8c49fac34");
    }
}
