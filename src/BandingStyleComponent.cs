/*
 * Turns parallel lists of sheet ranges and band colors into addBanding request JSON strings.
 * SolveInstance reads every input, then asks RangeChaining whether requests wired into RQ supply
 * ranges. If they do, ChainBuilders.Split replaces the typed ranges, and the new requests go out
 * through ChainBuilders.Chain together with the incoming ones. Otherwise
 * FormatBuilders.BuildBandingList works from the typed ranges directly.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class BandingStyleComponent : GH_Component
    {
        public BandingStyleComponent()
          : base("Alternate Banding", "AltBanding",
              "Builds an addBanding request per range — alternating row-color stripes that Sheets keeps in sync as rows are inserted/deleted. " +
              "All range fields are parallel lists (a shorter list reuses its last value). " +
              "Wire another Format component's Request JSON into RQ to reuse its range(s) instead.",
              PluginUtilities.TabName, PluginUtilities.CategoryAFFormat)
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID(s)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("Start Row", "SR", "Start row index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            // With the defaults, start 0 and exclusive end 1 on both axes select one cell: rows
            // [0,1) and columns [0,1) of sheet 0.
            pManager.AddIntegerParameter("End Row", "ER", "End row index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
            pManager.AddIntegerParameter("Start Column", "SC", "Start column index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("End Column", "EC", "End column index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
            pManager.AddTextParameter("First Band Color", "FBC", "Odd row color(s) as #RRGGBB or R,G,B (a GH Colour can be wired in directly)", GH_ParamAccess.list, new List<string> { "#F3F3F3" });
            pManager.AddTextParameter("Second Band Color", "SBC", "Even row color(s) as #RRGGBB or R,G,B (a GH Colour can be wired in directly)", GH_ParamAccess.list, new List<string> { "#FFFFFF" });
            pManager.AddTextParameter("Header Color", "HC", "Header row color(s) as #RRGGBB or R,G,B (a GH Colour can be wired in directly) (blank = no distinct header)", GH_ParamAccess.list, new List<string> { "" });
            // Index 7 is Header Color because parameters are indexed in the order they are added,
            // so reordering the Add calls means updating these indices and the GetDataList indices
            // in SolveInstance.
            pManager[7].Optional = true;
            pManager.AddTextParameter("Request JSON", "RQ", "Optional. Wire another Format component's (or Write Cell Grid's) Request JSON in to apply this property to the same range(s) instead of typing the range again. Sheet ID / Start Row / End Row / Start Column / End Column are ignored while this is connected. The incoming requests pass through ahead of this one, so chain as many as you like before Combine Changes.", GH_ParamAccess.list);
            // Index 8 is Request JSON, and marking it optional lets the component solve with RQ
            // unconnected.
            pManager[8].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "addBanding request objects, one per range", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var shid = new List<int>(); var sr = new List<int>(); var er = new List<int>(); var sc = new List<int>(); var ec = new List<int>();
            var fbc = new List<string>(); var sbc = new List<string>(); var hc = new List<string>();
            // Return values are ignored, so an input that yields no data leaves its list empty,
            // and that empty list reaches the builder.
            DA.GetDataList(0, shid); DA.GetDataList(1, sr); DA.GetDataList(2, er); DA.GetDataList(3, sc); DA.GetDataList(4, ec);
            DA.GetDataList(5, fbc); DA.GetDataList(6, sbc); DA.GetDataList(7, hc);
            var incomingRqs = new List<string>();
            DA.GetDataList(8, incomingRqs);

            if (RangeChaining.TryGetRanges(this, incomingRqs, 0, out var chained))
            {
                // Wired requests that yield no ranges end the solve with no output, and there is
                // no fallback to the typed ranges.
                if (chained.Count == 0) return;
                // Split reassigns the five range variables and discards what inputs 0 to 4
                // supplied, while the three color lists read above still apply.
                ChainBuilders.Split(chained, out shid, out sr, out er, out sc, out ec);
                var ownFormats = FormatBuilders.BuildBandingList(shid, sr, er, sc, ec, fbc, sbc, hc);
                // Chain receives the incoming requests first and the new addBanding requests
                // second.
                DA.SetDataList(0, ChainBuilders.Chain(incomingRqs, ownFormats));
                return;
            }

            var rqs = FormatBuilders.BuildBandingList(shid, sr, er, sc, ec, fbc, sbc, hc);
            DA.SetDataList(0, rqs);
        }

        protected override Bitmap Icon => Properties.Resources.GS_BandingStyle;
        /// <summary>
        /// Grasshopper matches saved definitions to this component by its GUID, so the GUID must
        /// not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("70545492-2137-4218-93bd-20def9d9881a");
    }
}
