/*
 * Produces updateBorders request JSON that applies one border style and color per sheet range. The
 * range comes either from typed parallel lists or from requests wired into RQ. SolveInstance reads
 * all eight inputs and lets RangeChaining decide whether RQ supplies the ranges. In that case it
 * feeds the ranges from ChainBuilders.Split to FormatBuilders.BuildBordersList and combines the
 * result with the incoming requests through ChainBuilders.Chain.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class BordersStyleComponent : GH_Component
    {
        public BordersStyleComponent()
          : base("Borders", "Borders",
              "Builds an updateBorders request per range, same style/color on all 4 sides. " +
              "All range fields are parallel lists (a shorter list reuses its last value). " +
              "Wire another Format component's Request JSON into RQ to reuse its range(s) instead.",
              PluginUtilities.TabName, PluginUtilities.CategoryAFFormat)
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID(s)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("Start Row", "SR", "Start row index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("End Row", "ER", "End row index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
            pManager.AddIntegerParameter("Start Column", "SC", "Start column index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("End Column", "EC", "End column index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
            // SolveInstance passes these style strings to the builder without checking them
            // against the listed names.
            pManager.AddTextParameter("Border Style", "BS", "Border style(s) — SOLID, SOLID_MEDIUM, SOLID_THICK, DASHED, DOTTED, or DOUBLE", GH_ParamAccess.list, new List<string> { "SOLID" });
            // Color text goes to the builder exactly as it is read, and black is the default.
            pManager.AddTextParameter("Border Color", "BC", "Border color(s) as #RRGGBB or R,G,B (a GH Colour can be wired in directly)", GH_ParamAccess.list, new List<string> { "#000000" });
            pManager.AddTextParameter("Request JSON", "RQ", "Optional. Wire another Format component's (or Write Cell Grid's) Request JSON in to apply this property to the same range(s) instead of typing the range again. Sheet ID / Start Row / End Row / Start Column / End Column are ignored while this is connected. The incoming requests pass through ahead of this one, so chain as many as you like before Combine Changes.", GH_ParamAccess.list);
            pManager[7].Optional = true; // left unconnected → builds normally; wired → reuses its range
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "updateBorders request objects, one per range", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var shid = new List<int>(); var sr = new List<int>(); var er = new List<int>(); var sc = new List<int>(); var ec = new List<int>();
            var bs = new List<string>(); var bc = new List<string>();
            // These indices must stay in step with the order of the Add calls, and index 7 is RQ,
            // matching the optional flag above.
            DA.GetDataList(0, shid); DA.GetDataList(1, sr); DA.GetDataList(2, er); DA.GetDataList(3, sc); DA.GetDataList(4, ec);
            DA.GetDataList(5, bs); DA.GetDataList(6, bc);
            var incomingRqs = new List<string>();
            DA.GetDataList(7, incomingRqs);

            // If TryGetRanges returns true, RQ governs the ranges and the typed range inputs are
            // ignored.
            if (RangeChaining.TryGetRanges(this, incomingRqs, 0, out var chained))
            {
                // If RQ yields no ranges, the component produces no output and does not fall back
                // to the typed ranges.
                if (chained.Count == 0) return;
                // Split reassigns shid, sr, er, sc and ec, while bs and bc keep the values read
                // from inputs 5 and 6.
                ChainBuilders.Split(chained, out shid, out sr, out er, out sc, out ec);
                var ownFormats = FormatBuilders.BuildBordersList(shid, sr, er, sc, ec, bs, bc);
                // The incoming requests come first in the call to Chain and the new updateBorders
                // requests come second.
                DA.SetDataList(0, ChainBuilders.Chain(incomingRqs, ownFormats));
                return;
            }

            var rqs = FormatBuilders.BuildBordersList(shid, sr, er, sc, ec, bs, bc);
            DA.SetDataList(0, rqs);
        }

        protected override Bitmap Icon => Properties.Resources.GS_BordersStyle;
        /// <summary>
        /// Grasshopper ties saved definitions to this GUID, so changing it would detach existing
        /// instances of the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("33cac587-cade-4bdf-ac26-118322fe90db");
    }
}
