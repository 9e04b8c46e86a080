/*
 * Grasshopper component that converts one sheet ID into a deleteSheet request string through
 * SheetBuilders.BuildDeleteSheet, with no network call and no input check, so an unwired input
 * builds a request for sheet ID 0.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class DeleteSheetJsonComponent : GH_Component
    {
        public DeleteSheetJsonComponent()
            : base("Delete Sheet", "DelSheet",
                "Builds a deleteSheet batchUpdate request.",
                PluginUtilities.TabName, PluginUtilities.CategoryACSheet)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID to delete", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "deleteSheet request object", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int sheetId = 0;
            DA.GetData(0, ref sheetId);

            string request = SheetBuilders.BuildDeleteSheet(sheetId);
            DA.SetData(0, request);
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.GS_DeleteSheetJson; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper matches saved definitions to this component by its GUID, so changing it
            // orphans existing instances in saved files.
            get { return new Guid("8cb12011-6d4d-40d7-b2de-a0ef500b0f8d"); }
        }
    }
}
