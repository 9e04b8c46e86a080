/*
 * Builds repeatCell requests that set horizontal alignment, taking its ranges either from typed
 * parallel lists or from upstream request JSON wired into RQ. When RangeChaining.TryGetRanges
 * succeeds, ChainBuilders.Split turns the extracted ranges back into parallel lists, and
 * ChainBuilders.Chain outputs the upstream requests together with the new ones. Otherwise the
 * typed lists go straight to FormatBuilders.BuildHorizontalAlignmentList. The alignment list comes
 * from input 5 on both paths.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class HorizontalAlignmentStyleComponent : GH_Component
    {
        public HorizontalAlignmentStyleComponent()
          : base("Horizontal Alignment", "HAlign",
                 "Builds a repeatCell request per range setting uniform horizontal alignment (LEFT, CENTER, or RIGHT). All range fields are parallel lists (a shorter list reuses its last value). Wire another Format component's Request JSON into RQ to reuse its range(s) instead.",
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
            pManager.AddTextParameter("Horizontal Alignment", "HA", "LEFT, CENTER, or RIGHT", GH_ParamAccess.list, new List<string> { "LEFT" });
            pManager.AddTextParameter("Request JSON", "RQ", "Optional. Wire another Format component's (or Write Cell Grid's) Request JSON in to apply this property to the same range(s) instead of typing the range again. Sheet ID / Start Row / End Row / Start Column / End Column are ignored while this is connected. The incoming requests pass through ahead of this one, so chain as many as you like before Combine Changes.", GH_ParamAccess.list);
            // Index 6 is RQ, the only optional input; the range inputs always have their defaults,
            // so the plain path works with nothing wired in.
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
            var hAligns = new List<string>();

            DA.GetDataList(0, shids);
            DA.GetDataList(1, startRows);
            DA.GetDataList(2, endRows);
            DA.GetDataList(3, startCols);
            DA.GetDataList(4, endCols);
            DA.GetDataList(5, hAligns);

            var requests = new List<string>();
            // With RQ unconnected this list stays empty.
            DA.GetDataList(6, requests);

            // On success with no ranges found, the solve returns with no output at all, so even
            // the incoming requests are not passed on.
            if (RangeChaining.TryGetRanges(this, requests, 0, out List<ChainBuilders.Range> ranges))
            {
                if (ranges.Count == 0) return;
                // Split replaces the typed range lists through its out parameters, so on this path
                // the values from inputs 0–4 are discarded.
                ChainBuilders.Split(ranges, out shids, out startRows, out endRows, out startCols, out endCols);
                var chainedFormat = FormatBuilders.BuildHorizontalAlignmentList(shids, startRows, endRows, startCols, endCols, hAligns);
                // The upstream requests go in as the first argument, ahead of the new alignment
                // requests.
                DA.SetDataList(0, ChainBuilders.Chain(requests, chainedFormat));
                return;
            }

            // Plain path: the builder gets the typed lists as read, without any length checks
            // here.
            var format = FormatBuilders.BuildHorizontalAlignmentList(shids, startRows, endRows, startCols, endCols, hAligns);
            DA.SetDataList(0, format);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return SheetsConnect.Properties.Resources.GS_HorizontalAlignmentStyle; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("431d7697-12a6-4838-9e7d-1f85691849c1"); }
        }
    }
}
