/*
 * Packs one cell range, a condition type, a comparison value and a highlight colour into a single
 * addConditionalFormatRule request string by way of
 * ChartRuleBuilders.BuildAddConditionalFormatRule. The inputs are read by position and handed over
 * unchanged; this component does no range or condition checks of its own.
 */
using System;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class AddConditionalFormatRuleJsonComponent : GH_Component
    {
        public AddConditionalFormatRuleJsonComponent()
          : base("Conditional Formatting", "CondFormat",
                 "Builds an addConditionalFormatRule request — highlights a range with a background color when a boolean condition is met. Native Sheets rule, re-evaluates live as cell values change (unlike Write Cell Grid's baked-once coloring).",
                 PluginUtilities.TabName,
                 PluginUtilities.CategoryAJInsert)
        { }

        /// <summary>
        /// SolveInstance reads these eight inputs by index 0–7, so their order must match it. None
        /// is marked optional, but each has a default; the row and column defaults (0 to 1, end
        /// exclusive) cover just the first cell, A1.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Start Row", "SR", "Start row index (0-based)", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("End Row", "ER", "End row index (0-based, exclusive)", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Start Column", "SC", "Start column index (0-based)", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("End Column", "EC", "End column index (0-based, exclusive)", GH_ParamAccess.item, 1);
            pManager.AddTextParameter("Condition Type", "CDT", "e.g. NUMBER_GREATER, NUMBER_LESS, TEXT_CONTAINS", GH_ParamAccess.item, "NUMBER_GREATER");
            pManager.AddTextParameter("Condition Value", "CDV", "Value the condition compares against", GH_ParamAccess.item, "0");
            pManager.AddTextParameter("Background Color", "BG", "Highlight color as #RRGGBB or R,G,B (a GH Colour can be wired in directly)", GH_ParamAccess.item, "#FFFF00");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "addConditionalFormatRule request object", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These locals repeat the registered defaults, so the values fed to the builder match
            // the defaults shown on the component.
            var shid = 0;
            var startRow = 0;
            var endRow = 1;
            var startCol = 0;
            var endCol = 1;
            var conditionType = "NUMBER_GREATER";
            var conditionValue = "0";
            var bgColor = "#FFFF00";

            DA.GetData(0, ref shid);
            DA.GetData(1, ref startRow);
            DA.GetData(2, ref endRow);
            DA.GetData(3, ref startCol);
            DA.GetData(4, ref endCol);
            DA.GetData(5, ref conditionType);
            DA.GetData(6, ref conditionValue);
            DA.GetData(7, ref bgColor);

            // The condition value stays text here; how it is read as a number or as text for the
            // chosen condition type is up to the builder. The arguments go in the order sheet,
            // rows, columns, condition, colour.
            var request = ChartRuleBuilders.BuildAddConditionalFormatRule(shid, startRow, endRow, startCol, endCol, conditionType, conditionValue, bgColor);
            DA.SetData(0, request);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return SheetsConnect.Properties.Resources.GS_AddConditionalFormatRuleJson; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("cbcf2dd9-906c-4ecf-b4ef-fe74b2b9a557"); }
        }
    }
}
