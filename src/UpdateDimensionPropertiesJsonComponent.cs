/*
 * Grasshopper component that reads a sheet ID, a dimension name, an index span, a pixel size and a
 * hidden flag, and outputs one updateDimensionProperties request JSON built by DimensionBuilders.
 * SolveInstance seeds each local with the same default as its registered input and reads the
 * inputs by index. It passes the hidden flag on only when that input is wired.
 */
using Grasshopper.Kernel;
using System;
using System.Drawing;

namespace SheetsConnect
{
    public class UpdateDimensionPropertiesJsonComponent : GH_Component
    {
        public UpdateDimensionPropertiesJsonComponent()
          : base("Resize or Hide Rows or Columns", "ResizeRowsCols",
            "Builds an updateDimensionProperties batchUpdate request (pixel size, hidden).",
            PluginUtilities.TabName, PluginUtilities.CategoryAEStructure)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Sheet ID", "SHID", "Sheet ID", GH_ParamAccess.item, 0);
            pManager.AddTextParameter("Dimension", "DM", "ROWS or COLUMNS", GH_ParamAccess.item, "ROWS");
            pManager.AddIntegerParameter("Start Index", "SI", "Range start index (0-based)", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("End Index", "EI", "Range exclusive end index", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Pixel Size", "PS", "Row height / column width in pixels (-1 = unchanged)", GH_ParamAccess.item, -1);
            pManager.AddBooleanParameter("Hidden", "HD", "Hide the rows/columns", GH_ParamAccess.item, false);
            // Indices 4 and 5 are Pixel Size and Hidden; making them optional lets the component
            // solve without them.
            pManager[4].Optional = true; pManager[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request JSON", "RQ", "updateDimensionProperties request object", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The locals start at the registered defaults, so a GetData call that yields nothing
            // leaves a usable value; the return values of GetData are not checked.
            int sheetId = 0, startIndex = 0, endIndex = 1, pixelSize = -1;
            string dimension = "ROWS";
            bool hidden = false;

            DA.GetData(0, ref sheetId);
            DA.GetData(1, ref dimension);
            DA.GetData(2, ref startIndex);
            DA.GetData(3, ref endIndex);
            DA.GetData(4, ref pixelSize);
            DA.GetData(5, ref hidden);

            // SourceCount counts only wired sources, so the registered default false never reaches
            // the builder. Unwired, null is passed so Hidden is left out; a wired false is sent as
            // false.
            bool? hiddenSet = Params.Input[5].SourceCount > 0 ? hidden : null;
            // The dimension text and the indices pass through unchecked, and pixelSize stays -1
            // unless the input supplies another value.
            string json = DimensionBuilders.BuildUpdateDimensionProperties(
              sheetId, dimension, startIndex, endIndex, pixelSize, hiddenSet);
            DA.SetData(0, json);
        }

        protected override Bitmap Icon => Properties.Resources.GS_UpdateDimensionPropertiesJson;
        public override Guid ComponentGuid => new Guid("fd46a62a-f562-46f9-9433-ac2c131cca1a");
    }
}
