/*
 * Grasshopper component that gathers a cell range, a condition type with its values and two flags,
 * and turns them into one setDataValidation request string through
 * ChartRuleBuilders.BuildSetDataValidation. All nine inputs are read into locals that start at the
 * same values as the input defaults. They are then passed across in a single call, and no API
 * request is made here. The resulting string is the component's only output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class SetDataValidationJsonComponent : GH_Component
    {
        public SetDataValidationJsonComponent()
            : base("Data Validation", "DataValid",
                "Builds a setDataValidation request — restricts what can be entered in a range (e.g. a dropdown list).",
                PluginUtilities.TabName, PluginUtilities.CategoryAJInsert)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Start Row", "SR", "Start row index (0-based)", GH_ParamAccess.item, 0);
            // End indexes are exclusive, so the defaults (Start Row 0, End Row 1, Start Column 0,
            // End Column 1) cover exactly one cell, A1. The range A2:C10 would be Start Row 1, End
            // Row 10, Start Column 0, End Column 3.
            pManager.AddIntegerParameter("End Row", "ER", "End row index (0-based, exclusive)", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Start Column", "SC", "Start column index (0-based)", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("End Column", "EC", "End column index (0-based, exclusive)", GH_ParamAccess.item, 1);
            pManager.AddTextParameter("Condition Type", "CDT", "e.g. ONE_OF_LIST, NUMBER_BETWEEN, NOT_BLANK", GH_ParamAccess.item, "ONE_OF_LIST");
            // This input is optional so that conditions taking no values, such as NOT_BLANK, can
            // run with it unwired; an unwired input yields an empty list.
            pManager.AddTextParameter("Condition Values", "CDV", "Allowed values (used by ONE_OF_LIST etc.)", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Strict", "ST", "Reject invalid input instead of just warning", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Show Dropdown", "SD", "Show a dropdown arrow in the cell", GH_ParamAccess.item, true);
            pManager[6].Optional = true;
            pManager[7].Optional = true;
            pManager[8].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "setDataValidation request object", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int sheetId = 0;
            int startRow = 0;
            int endRow = 1;
            int startCol = 0;
            int endCol = 1;
            string conditionType = "ONE_OF_LIST";
            var conditionValues = new List<string>();
            bool strict = true;
            bool showDropdown = true;

            // None of these reads is range-checked here; a start past its end, or a negative
            // index, reaches the builder as given.
            DA.GetData(0, ref sheetId);
            DA.GetData(1, ref startRow);
            DA.GetData(2, ref endRow);
            DA.GetData(3, ref startCol);
            DA.GetData(4, ref endCol);
            DA.GetData(5, ref conditionType);
            DA.GetDataList(6, conditionValues);
            DA.GetData(7, ref strict);
            DA.GetData(8, ref showDropdown);

            string request = ChartRuleBuilders.BuildSetDataValidation(
                sheetId, startRow, endRow, startCol, endCol,
                conditionType, conditionValues, strict, showDropdown);

            DA.SetData(0, request);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.GS_SetDataValidationJson; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("d39e9a95-5098-43a5-8ef0-5882dfe8976b"); }
        }
    }
}
