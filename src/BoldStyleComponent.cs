/*
 * Builds repeatCell request JSON that sets bold on or off for each sheet range, from parallel
 * lists of range bounds and bold flags. When RangeChaining extracts ranges from requests wired
 * into RQ, those ranges replace the typed ones, and ChainBuilders.Chain combines the result with
 * the incoming requests. Otherwise FormatBuilders.BuildBoldList works from the typed ranges alone.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class BoldStyleComponent : GH_Component
    {
        public BoldStyleComponent()
          : base("Bold", "Bold",
              "Builds a repeatCell request per range setting bold uniformly. " +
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
            // The default is a single true flag, and the range defaults select the one cell at row
            // 0, column 0 of sheet 0.
            pManager.AddBooleanParameter("Bold", "BD", "Bold flag(s)", GH_ParamAccess.list, new List<bool> { true });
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
            var bd = new List<bool>();
            // Indices follow registration order: 0 to 4 are the range bounds, 5 is the bold flags
            // and 6 is the chained requests.
            DA.GetDataList(0, shid); DA.GetDataList(1, sr); DA.GetDataList(2, er); DA.GetDataList(3, sc); DA.GetDataList(4, ec);
            DA.GetDataList(5, bd);
            var incomingRqs = new List<string>();
            DA.GetDataList(6, incomingRqs);

            // A true result means RQ supplies the ranges, and the typed range inputs are ignored.
            if (RangeChaining.TryGetRanges(this, incomingRqs, 0, out var chained))
            {
                // If RQ yields no ranges, the solve ends with no output at all.
                if (chained.Count == 0) return;
                // The out arguments overwrite the five range lists, so only bd still comes from
                // this component's own inputs.
                ChainBuilders.Split(chained, out shid, out sr, out er, out sc, out ec);
                var ownFormats = FormatBuilders.BuildBoldList(shid, sr, er, sc, ec, bd);
                // The incoming requests are passed to Chain ahead of the new bold requests.
                DA.SetDataList(0, ChainBuilders.Chain(incomingRqs, ownFormats));
                return;
            }

            List<string> rqs = FormatBuilders.BuildBoldList(shid, sr, er, sc, ec, bd);
            DA.SetDataList(0, rqs);
        }

        protected override Bitmap Icon => Properties.Resources.GS_BoldStyle;
        /// <summary>
        /// Saved Grasshopper files find this component by its GUID, so keep it fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("489fbc5a-d1eb-438e-9d77-9fa60ed62474");
    }
}
