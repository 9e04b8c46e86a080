/*
 * Builds repeatCell request JSON that sets a font family on each sheet range, pairing parallel
 * lists of range bounds with family names. SolveInstance asks RangeChaining whether requests wired
 * into RQ provide the ranges. If so, it rebuilds the range lists with ChainBuilders.Split and
 * returns ChainBuilders.Chain of the incoming and new requests. Otherwise it builds from the typed
 * ranges with FormatBuilders.BuildFontTypeList.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class FontTypeStyleComponent : GH_Component
    {
        public FontTypeStyleComponent()
          : base("Font Type", "FontType",
              "Builds a repeatCell request per range setting a uniform font family (e.g. Arial, Times New Roman). " +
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
            // Family names are read as plain text and handed to the builder unchanged, with Arial
            // as the default.
            pManager.AddTextParameter("Font Type", "FT", "Font family name(s), e.g. \"Arial\", \"Times New Roman\"", GH_ParamAccess.list, new List<string> { "Arial" });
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
            var ft = new List<string>();
            // These indices follow the Add order in RegisterInputParams, so input 5 is the family
            // names and input 6 is RQ.
            DA.GetDataList(0, shid); DA.GetDataList(1, sr); DA.GetDataList(2, er); DA.GetDataList(3, sc); DA.GetDataList(4, ec);
            DA.GetDataList(5, ft);
            var incomingRqs = new List<string>();
            DA.GetDataList(6, incomingRqs);

            // When this returns true, the typed range inputs are ignored and RQ supplies the
            // ranges.
            if (RangeChaining.TryGetRanges(this, incomingRqs, 0, out var chained))
            {
                // An RQ connection with no usable ranges yields no output.
                if (chained.Count == 0) return;
                // Split reassigns the five range lists, while ft keeps the names read from input
                // 5.
                ChainBuilders.Split(chained, out shid, out sr, out er, out sc, out ec);
                var ownFormats = FormatBuilders.BuildFontTypeList(shid, sr, er, sc, ec, ft);
                // The incoming requests are the first argument to Chain and the new font requests
                // are the second.
                DA.SetDataList(0, ChainBuilders.Chain(incomingRqs, ownFormats));
                return;
            }

            List<string> rqs = FormatBuilders.BuildFontTypeList(shid, sr, er, sc, ec, ft);
            DA.SetDataList(0, rqs);
        }

        protected override Bitmap Icon => Properties.Resources.GS_FontTypeStyle;
        /// <summary>
        /// The GUID identifies this component in saved Grasshopper files and must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("fa26e144-a3c0-4c2c-8928-24adbff58fb4");
    }
}
