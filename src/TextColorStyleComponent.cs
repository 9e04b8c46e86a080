/*
 * Builds repeatCell requests that set text colour, with ranges typed as parallel lists or taken
 * from upstream request JSON on RQ. If RangeChaining.TryGetRanges succeeds for the RQ strings,
 * ChainBuilders.Split converts the ranges into the five range lists, and ChainBuilders.Chain
 * returns the upstream requests together with the new colour requests. Otherwise
 * FormatBuilders.BuildTextColorList works straight from the typed lists. The colour list is read
 * from input 5 on both paths.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class TextColorStyleComponent : GH_Component
    {
        public TextColorStyleComponent()
          : base("Text Color", "TxtColor",
                 "Builds a repeatCell request per range setting a uniform text color. All range fields are parallel lists (a shorter list reuses its last value). Wire another Format component's Request JSON into RQ to reuse its range(s) instead.",
                 PluginUtilities.TabName,
                 PluginUtilities.CategoryAFFormat)
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID(s)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("Start Row", "SR", "Start row index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("End Row", "ER", "End row index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
            pManager.AddIntegerParameter("Start Column", "SC", "Start column index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("End Column", "EC", "End column index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
            pManager.AddTextParameter("Text Color", "TC", "Text color(s) as #RRGGBB or R,G,B (a GH Colour can be wired in directly)", GH_ParamAccess.list, new List<string> { "#000000" });
            pManager.AddTextParameter("Request JSON", "RQ", "Optional. Wire another Format component's (or Write Cell Grid's) Request JSON in to apply this property to the same range(s) instead of typing the range again. Sheet ID / Start Row / End Row / Start Column / End Column are ignored while this is connected. The incoming requests pass through ahead of this one, so chain as many as you like before Combine Changes.", GH_ParamAccess.list);
            // RQ (index 6) is the only optional input; every range and colour input has a default.
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "repeatCell request objects, one per range", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var shids = new List<int>();
            var startRows = new List<int>();
            var endRows = new List<int>();
            var startCols = new List<int>();
            var endCols = new List<int>();
            var colors = new List<string>();

            DA.GetDataList(0, shids);
            DA.GetDataList(1, startRows);
            DA.GetDataList(2, endRows);
            DA.GetDataList(3, startCols);
            DA.GetDataList(4, endCols);
            DA.GetDataList(5, colors);

            var requests = new List<string>();
            // Empty when RQ is not connected.
            DA.GetDataList(6, requests);

            // If this succeeds but yields no ranges, the solve ends without setting the output, so
            // the upstream requests are dropped as well.
            if (RangeChaining.TryGetRanges(this, requests, 0, out List<ChainBuilders.Range> ranges))
            {
                if (ranges.Count == 0) return;
                // The out parameters overwrite the lists read from inputs 0–4, which therefore
                // have no effect on this path.
                ChainBuilders.Split(ranges, out shids, out startRows, out endRows, out startCols, out endCols);
                var chainedFormat = FormatBuilders.BuildTextColorList(shids, startRows, endRows, startCols, endCols, colors);
                // The incoming requests are passed first, ahead of the new colour requests built
                // from the same ranges.
                DA.SetDataList(0, ChainBuilders.Chain(requests, chainedFormat));
                return;
            }

            // Without usable chained ranges, the typed parallel lists and colours go to the
            // builder unchanged.
            var format = FormatBuilders.BuildTextColorList(shids, startRows, endRows, startCols, endCols, colors);
            DA.SetDataList(0, format);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return SheetsConnect.Properties.Resources.GS_TextColorStyle; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("5767bd74-7c26-4bbd-a2b9-e3c0585a1988"); }
        }
    }
}
