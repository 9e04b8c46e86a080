/*
 * Builds repeatCell request JSON that gives each sheet range a font size, from parallel lists of
 * range bounds and sizes. If RangeChaining gets ranges from requests wired into RQ,
 * ChainBuilders.Split turns them into the range lists, and ChainBuilders.Chain combines the new
 * requests with the incoming ones. Otherwise FormatBuilders.BuildFontSizeList uses the typed
 * ranges.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class FontSizeStyleComponent : GH_Component
    {
        public FontSizeStyleComponent()
          : base("Font Size", "FontSize",
              "Builds a repeatCell request per range setting a uniform font size. " +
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
            // Sizes are whole numbers here, and the default 10 pairs with the default one-cell
            // range at row 0, column 0 of sheet 0.
            pManager.AddIntegerParameter("Font Size", "FS", "Font size(s)", GH_ParamAccess.list, new List<int> { 10 });
            pManager.AddTextParameter("Request JSON", "RQ", "Optional. Wire another Format component's (or Write Cell Grid's) Request JSON in to apply this property to the same range(s) instead of typing the range again. Sheet ID / Start Row / End Row / Start Column / End Column are ignored while this is connected. The incoming requests pass through ahead of this one, so chain as many as you like before Combine Changes.", GH_ParamAccess.list);
            pManager[6].Optional = true; // left unconnected → builds normally; wired → reuses its range
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "repeatCell request objects, one per range", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var shid = new List<int>(); var sr = new List<int>(); var er = new List<int>(); var sc = new List<int>(); var ec = new List<int>();
            var fs = new List<int>();
            // Indices 0 to 4 are the range bounds and 5 is the sizes. Return values are ignored,
            // so an input with no data leaves its list empty.
            DA.GetDataList(0, shid); DA.GetDataList(1, sr); DA.GetDataList(2, er); DA.GetDataList(3, sc); DA.GetDataList(4, ec);
            DA.GetDataList(5, fs);
            var incomingRqs = new List<string>();
            DA.GetDataList(6, incomingRqs);

            // A true result means the ranges come from RQ, and whatever was typed into inputs 0 to
            // 4 is set aside.
            if (RangeChaining.TryGetRanges(this, incomingRqs, 0, out var chained))
            {
                // If RQ yields no ranges, the solve stops here with no output.
                if (chained.Count == 0) return;
                // Only the range lists are replaced, so fs is still the list read from input 5.
                ChainBuilders.Split(chained, out shid, out sr, out er, out sc, out ec);
                var ownFormats = FormatBuilders.BuildFontSizeList(shid, sr, er, sc, ec, fs);
                // Chain gets the incoming requests as its first argument and the font-size
                // requests as its second.
                DA.SetDataList(0, ChainBuilders.Chain(incomingRqs, ownFormats));
                return;
            }

            List<string> rqs = FormatBuilders.BuildFontSizeList(shid, sr, er, sc, ec, fs);
            DA.SetDataList(0, rqs);
        }

        protected override Bitmap Icon => Properties.Resources.GS_FontSizeStyle;
        /// <summary>
        /// Changing this GUID would detach the component from saved definitions.
        /// </summary>
        public override Guid ComponentGuid => new Guid("758916e7-51f6-4806-bbb3-1313565bfc13");
    }
}
