/*
 * Turns category labels and one or more value series into a list of Google Sheets request JSON
 * strings that write a backing data block and add a chart that reads from it. SolveInstance reads
 * every input by position and flattens the Value Set 2 tree into one string list per non-empty
 * branch. It stops with a warning if either value set is empty, and otherwise only raises remarks
 * or warnings: mismatched lengths, the data block overlapping the chart, the block outgrowing a
 * default-sized sheet, and inputs a PIE chart ignores. The request strings come from
 * ChartRuleBuilders.BuildChartFromValues, which gets the axis, legend and colour settings bundled
 * in a ChartOptions object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace SheetsConnect
{
    public class AddChartJsonComponent : GH_Component
    {
        public AddChartJsonComponent()
          : base("Create Chart", "CreateChart",
                 "Charts two value sets. Value Set 1 = X axis / labels, Value Set 2 = Y values (a tree gives one series per branch), Colors = one per series. The data is written to a backing block at Data Column/Data Row and the chart is anchored at X/Y, all in one batch.",
                 PluginUtilities.TabName,
                 PluginUtilities.CategoryAJInsert)
        { }

        /// <summary>
        /// SolveInstance reads these inputs by index 0–13, so adding, removing or reordering a
        /// parameter here means changing every GetData index there and the Optional indexes below.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet the chart (and its backing data) go on", GH_ParamAccess.item, 0);
            pManager.AddTextParameter("Chart Type", "CT", "COLUMN, BAR, LINE, PIE, SCATTER, or AREA (Chart Type preset)", GH_ParamAccess.item, "COLUMN");
            pManager.AddTextParameter("Value Set 1", "V1", "X axis / category labels — one per data point", GH_ParamAccess.list);
            pManager.AddTextParameter("Value Set 2", "V2", "Y values, parallel to Value Set 1. A tree gives one series per branch (PIE uses the first branch only).", GH_ParamAccess.tree);
            pManager.AddTextParameter("Headers", "HD", "Optional column names: first for Value Set 1, then one per series — these become the legend labels", GH_ParamAccess.list);
            pManager.AddTextParameter("Title", "Ti", "Chart title", GH_ParamAccess.item, "");
            pManager.AddTextParameter("X Axis Label", "XL", "Title for the Value Set 1 axis (blank = none)", GH_ParamAccess.item, "");
            pManager.AddTextParameter("Y Axis Label", "YL", "Title for the Value Set 2 axis (blank = none)", GH_ParamAccess.item, "");
            pManager.AddTextParameter("Legend", "LG", "Legend position: BOTTOM, TOP, LEFT, RIGHT, or NONE (blank = Sheets default)", GH_ParamAccess.item, "");
            pManager.AddIntegerParameter("X", "X", "Anchor column of the chart's top-left corner (0-based)", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Y", "Y", "Anchor row of the chart's top-left corner (0-based)", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Data Column", "DC", "Column where the backing data table is written (0-based; default 20 = U). Must be inside the sheet's grid — a new sheet has 26 columns (A-Z)", GH_ParamAccess.item, 20);
            pManager.AddIntegerParameter("Data Row", "DR", "Row where the backing data table is written (0-based)", GH_ParamAccess.item, 0);
            pManager.AddTextParameter("Colors", "CL", "Optional series color(s), one per Value Set 2 branch, as #RRGGBB or R,G,B (a GH Colour can be wired in directly). Ignored for PIE.", GH_ParamAccess.list);
            // Indexes 4, 5, 6, 7, 8 and 13 are Headers, Title, the two axis labels, Legend and
            // Colors; Value Set 1 and Value Set 2 stay required.
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
            pManager[7].Optional = true;
            pManager[8].Optional = true;
            pManager[13].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "updateCells (backing data) + addChart request objects", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var shid = 0;
            var chartType = "COLUMN";
            var title = "";
            var headers = new List<string>();
            var value1 = new List<string>();
            GH_Structure<GH_String> value2Tree;
            var xAxisLabel = "";
            var yAxisLabel = "";
            var legendPosition = "";
            var x = 0;
            var y = 0;
            var dataCol = 20;
            var dataRow = 0;
            var colors = new List<string>();

            DA.GetData(0, ref shid);
            DA.GetData(1, ref chartType);
            DA.GetDataList(2, value1);
            // If the tree cannot be read, the solve ends before anything is output.
            if (!DA.GetDataTree(3, out value2Tree)) return;
            DA.GetDataList(4, headers);
            DA.GetData(5, ref title);
            DA.GetData(6, ref xAxisLabel);
            DA.GetData(7, ref yAxisLabel);
            DA.GetData(8, ref legendPosition);
            DA.GetData(9, ref x);
            DA.GetData(10, ref y);
            DA.GetData(11, ref dataCol);
            DA.GetData(12, ref dataRow);
            DA.GetDataList(13, colors);

            var value2 = new List<IList<string>>();
            // Worked example: with colours [red, green, blue] and branches {0} (3 items), {1}
            // (empty), {2} (3 items), the empty branch is met when value2 holds 1 series, so
            // colors[1] (green) is removed and {2} still gets blue.
            foreach (var path in value2Tree.Paths)
            {
                var branch = new List<string>();
                foreach (var item in value2Tree.get_Branch(path))
                {
                    // Each item is turned into text: a GH_String gives its value, anything else
                    // its ToString, and a null item an empty string, so every item keeps its
                    // position and stays lined up with Value Set 1.
                    branch.Add((item as GH_String)?.Value ?? item?.ToString() ?? "");
                }
                // Empty branches are dropped with their colour, so they never become empty series
                // or shift later series colours.
                if (branch.Count > 0) value2.Add(branch);
                else if (value2.Count < colors.Count) colors.RemoveAt(value2.Count);
            }

            if (value1.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Value Set 1 is empty.");
                return;
            }
            if (value2.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Value Set 2 is empty.");
                return;
            }
            // Only the first mismatching branch raises the remark; the loop stops there and the
            // solve goes on with the data as given.
            foreach (var branch in value2)
            {
                if (branch.Count != value1.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, $"Value Set 2 has {branch.Count} items but Value Set 1 has {value1.Count} — the shorter one is padded with blanks.");
                    break;
                }
            }

            // The overlap test below treats the chart as 6 columns wide and 20 rows tall from its
            // X/Y anchor.
            const int ChartWidth = 6;

            // Only the block's first column is tested against the chart's columns, while its rows
            // run from Data Row through one row per point plus one. Example: X=0, Y=0, Data
            // Column=3, Data Row=5, 10 points gives 3 in [0,6), 5 < 20 and 16 > 0, so it overlaps;
            // the default Data Column 20 with X=0 never does.
            bool overlaps =
                dataCol >= x && dataCol < x + ChartWidth &&
                dataRow < y + 20 && dataRow + value1.Count + 1 > y;
            if (overlaps)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "The backing data block overlaps where the chart will be drawn — move Data Column/Data Row or X/Y if you want the numbers visible.");

            // Give a size warning the same chance, instead of only failing at
            // Apply Changes with a raw API message.
            int lastCol = dataCol + 1 + value2.Count; // label column + one column per series
            // lastCol and lastRow are 1-based positions of the block's last column and row.
            // Example: Data Column 20 with 2 series gives 23; Data Row 0 with 10 points plus a
            // header row gives 11.
            int lastRow = dataRow + value1.Count; // one row per data point
            if (headers.Count > 0) lastRow++; // the header row
            // This is only a warning: the requests are still built and output even when the block
            // reaches past column 26 or row 1000.
            if (lastCol > 26 || lastRow > 1000)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"The backing data block reaches column {lastCol} / row {lastRow}. A new sheet has only 26 columns and 1000 rows — if this sheet hasn't been widened, Apply Changes will fail with 'exceeds grid limits'. Lower Data Column/Data Row or add columns to the sheet first.");

            // The chart type is compared without regard to case here and below. Both PIE checks
            // only add remarks, and the colours and axis labels are still passed to the builder
            // unchanged.
            if (colors.Count > 0 && string.Equals(chartType, "PIE", StringComparison.OrdinalIgnoreCase))
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Colors are ignored for PIE charts — the Sheets API has no per-slice color on addChart.");
            if (string.Equals(chartType, "PIE", StringComparison.OrdinalIgnoreCase) &&
                (!string.IsNullOrWhiteSpace(xAxisLabel) || !string.IsNullOrWhiteSpace(yAxisLabel)))
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Axis labels are ignored for PIE charts — a pie has no axes.");

            // SeriesColors is the colour list as trimmed in the branch loop, so its order matches
            // the non-empty series in value2.
            var options = new ChartRuleBuilders.ChartOptions { XAxisLabel = xAxisLabel, YAxisLabel = yAxisLabel, LegendPosition = legendPosition, SeriesColors = colors };
            var requests = ChartRuleBuilders.BuildChartFromValues(shid, chartType, value1, value2, headers, title, x, y, dataCol, dataRow, options);
            DA.SetDataList(0, requests);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return SheetsConnect.Properties.Resources.GS_AddChartJson; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper stores this GUID in saved definitions to identify the component, so
            // changing it breaks existing files that use it.
            get { return new Guid("1903fa50-48e2-4f5e-b512-781aaf01295f"); }
        }
    }
}
