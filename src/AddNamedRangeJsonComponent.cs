/*
 * Grasshopper component that turns a list of names plus parallel range lists into one
 * addNamedRange request string per name, output as Request JSON. SolveInstance reads all six lists
 * and stops with a warning when no name is given. It then asks RangeChaining.TryGetRanges whether
 * the optional RQ input supplies ranges. If it does, ChainBuilders.Split overwrites the five typed
 * range lists with lists taken from those ranges, and the new requests go through
 * ChainBuilders.Chain together with the incoming JSON. Otherwise the typed lists feed
 * RangeBuilders.BuildAddNamedRanges directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class AddNamedRangeJsonComponent : GH_Component
    {
        public AddNamedRangeJsonComponent()
          : base("Name a Range", "NameRange",
                "Builds an addNamedRange request per Name — binds a stable name to a region so formulas keep working even if the region moves. All range fields are parallel lists (a shorter list reuses its last value). Wire another Format component's Request JSON into RQ to reuse its range(s) instead.",
                PluginUtilities.TabName, PluginUtilities.CategoryAFFormat) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Name has no default and is not marked optional, so it is the one input here the user
            // must supply.
            pManager.AddTextParameter("Name", "N", "Name(s) to bind", GH_ParamAccess.list);
            // The defaults 0,0,1,0,1 describe a one-cell region: rows 0 up to 1 exclusive and
            // columns 0 up to 1 exclusive, the top-left cell of sheet 0.
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID(s)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("Start Row", "SR", "Start row index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("End Row", "ER", "End row index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
            pManager.AddIntegerParameter("Start Column", "SC", "Start column index(es) (0-based)", GH_ParamAccess.list, new List<int> { 0 });
            pManager.AddIntegerParameter("End Column", "EC", "End column index(es) (0-based, exclusive)", GH_ParamAccess.list, new List<int> { 1 });
            pManager.AddTextParameter("Request JSON", "RQ",
                "Optional. Wire another Format component's (or Write Cell Grid's) Request JSON in to apply this property to the same range(s) instead of typing the range again. Sheet ID / Start Row / End Row / Start Column / End Column are ignored while this is connected. The incoming requests pass through ahead of this one, so chain as many as you like before Combine Changes.",
                GH_ParamAccess.list);
            // Index 6 is the RQ input registered just above. Only it is optional, and leaving it
            // unwired sends SolveInstance down the typed-range branch.
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "addNamedRange request objects, one per Name", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var names = new List<string>();
            var sheetIds = new List<int>();
            var startRows = new List<int>();
            var endRows = new List<int>();
            var startCols = new List<int>();
            var endCols = new List<int>();
            DA.GetDataList(0, names);
            DA.GetDataList(1, sheetIds);
            DA.GetDataList(2, startRows);
            DA.GetDataList(3, endRows);
            DA.GetDataList(4, startCols);
            DA.GetDataList(5, endCols);

            // This check runs before RQ is read, so an empty name list gives a warning and no
            // output even when ranges are wired in.
            if (names.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Name list is empty.");
                return;
            }

            var incomingJsons = new List<string>();
            DA.GetDataList(6, incomingJsons);

            List<ChainBuilders.Range> ranges;
            if (RangeChaining.TryGetRanges(this, incomingJsons, 1, out ranges))
            {
                // An empty range set from RQ ends the solve with no output and no message from
                // this method.
                if (ranges.Count == 0) return;
                ChainBuilders.Split(ranges, out sheetIds, out startRows, out endRows, out startCols, out endCols);
                var results = RangeBuilders.BuildAddNamedRanges(names, sheetIds, startRows, endRows, startCols, endCols);
                DA.SetDataList(0, ChainBuilders.Chain(incomingJsons, results));
            }
            else
            {
                var results = RangeBuilders.BuildAddNamedRanges(names, sheetIds, startRows, endRows, startCols, endCols);
                DA.SetDataList(0, results);
            }
        }

        protected override Bitmap Icon => Properties.Resources.GS_AddNamedRangeJson;
        public override Guid ComponentGuid => new Guid("ac3eb610-c07e-448f-9f72-61cae8c4a841");
    }
}
