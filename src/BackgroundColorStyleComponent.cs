/*
 * Grasshopper component that emits one repeatCell request string per range, each filling its cells
 * with a background color from the parallel Background Color list. When RangeChaining.TryGetRanges
 * accepts the optional RQ input, ChainBuilders.Split overwrites the five typed range lists, and
 * the result is joined to the incoming requests with ChainBuilders.Chain. Otherwise
 * FormatBuilders.BuildBackgroundColorList works on the typed lists as they arrive.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class BackgroundColorStyleComponent : GH_Component
    {
        public BackgroundColorStyleComponent()
          : base("Background Color", "BGColor",
              "Builds a repeatCell request per range setting a uniform background color. All range fields are parallel lists (a shorter list reuses its last value). Wire another Format component's Request JSON into RQ to reuse its range(s) instead.",
              PluginUtilities.TabName, PluginUtilities.CategoryAFFormat) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID(s)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("Start Row", "SR", "Start row index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("End Row", "ER", "End row index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
            pManager.AddIntegerParameter("Start Column", "SC", "Start column index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("End Column", "EC", "End column index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
            // Color is read as text, and the default is #FFFFFF, white; the parameter description
            // says a Grasshopper colour can also be wired in.
            pManager.AddTextParameter("Background Color", "BG", "Background color(s) as #RRGGBB or R,G,B (a GH Colour can be wired in directly)", GH_ParamAccess.list, new List<string> { "#FFFFFF" });
            pManager.AddTextParameter("Request JSON", "RQ",
                "Optional. Wire another Format component's (or Write Cell Grid's) Request JSON in to apply this property to the same range(s) instead of typing the range again. Sheet ID / Start Row / End Row / Start Column / End Column are ignored while this is connected. The incoming requests pass through ahead of this one, so chain as many as you like before Combine Changes.",
                GH_ParamAccess.list);
            // Only RQ (index 6) is optional. Every other input falls back to its default list, so
            // an unwired component still has a range and a color.
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "repeatCell request objects, one per range", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var sheetIds = new List<int>();
            var startRows = new List<int>();
            var endRows = new List<int>();
            var startCols = new List<int>();
            var endCols = new List<int>();
            var colors = new List<string>();
            DA.GetDataList(0, sheetIds);
            DA.GetDataList(1, startRows);
            DA.GetDataList(2, endRows);
            DA.GetDataList(3, startCols);
            DA.GetDataList(4, endCols);
            // Colors are read before RQ so the same list feeds both branches. Chained ranges
            // replace only the range lists, never the colors.
            DA.GetDataList(5, colors);

            var incomingJsons = new List<string>();
            DA.GetDataList(6, incomingJsons);

            List<ChainBuilders.Range> ranges;
            if (RangeChaining.TryGetRanges(this, incomingJsons, 0, out ranges))
            {
                // There is no earlier empty check in this component, so this is its only early
                // exit: an empty chained range set leaves the output unset.
                if (ranges.Count == 0) return;
                ChainBuilders.Split(ranges, out sheetIds, out startRows, out endRows, out startCols, out endCols);
                var results = FormatBuilders.BuildBackgroundColorList(sheetIds, startRows, endRows, startCols, endCols, colors);
                DA.SetDataList(0, ChainBuilders.Chain(incomingJsons, results));
            }
            else
            {
                var results = FormatBuilders.BuildBackgroundColorList(sheetIds, startRows, endRows, startCols, endCols, colors);
                DA.SetDataList(0, results);
            }
        }

        protected override Bitmap Icon => Properties.Resources.GS_BackgroundColorStyle;
        public override Guid ComponentGuid => new Guid("7a1c9e2b-4f6d-4a8e-9c3b-1e5f7a9c2b4d");
    }
}
