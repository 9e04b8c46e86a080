/*
 * Builds one deleteDimension request JSON string from a sheet ID, a dimension and a half-open
 * index range, without contacting the API. The string is output for combining with other requests
 * and sending through Apply Changes.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace SheetsConnect
{
  public class DeleteDimensionJsonComponent : GH_Component
  {
    public DeleteDimensionJsonComponent()
      : base(
        "Delete Rows or Columns",
        "DelRowsCols",
        "Builds a deleteDimension batchUpdate request. Indices after Start Index shift by (End Index - Start Index); order other requests in the same batchUpdate call accordingly.",
        PluginUtilities.TabName,
        PluginUtilities.CategoryAEStructure)
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddIntegerParameter(
        "Sheet ID",
        "SHID",
        "Sheet ID",
        GH_ParamAccess.item,
        0);
      pManager.AddTextParameter(
        "Dimension",
        "DM",
        "ROWS or COLUMNS",
        GH_ParamAccess.item,
        "ROWS");
      pManager.AddIntegerParameter(
        "Start Index",
        "SI",
        "Delete from this index (0-based)",
        GH_ParamAccess.item,
        0);
      pManager.AddIntegerParameter(
        "End Index",
        "EI",
        "Exclusive end index — (End - Start) rows/columns are deleted",
        GH_ParamAccess.item,
        1);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Request JSON",
        "RQ",
        "deleteDimension request object",
        GH_ParamAccess.item);
    }

    /// <summary>
    /// These locals repeat the registered defaults; GetData leaves a local unchanged when its input
    /// supplies no data.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int sheetId = 0;
      string dimension = "ROWS";
      int startIndex = 0;
      int endIndex = 1;

      DA.GetData("Sheet ID", ref sheetId);
      // The dimension text is not validated here; any string typed into the input is handed to the
      // builder.
      DA.GetData("Dimension", ref dimension);
      DA.GetData("Start Index", ref startIndex);
      DA.GetData("End Index", ref endIndex);

      // The range is half-open: start 2 and end 5 removes 0-based indices 2, 3 and 4, which are
      // spreadsheet rows 3 to 5. Each later row then moves up by 3.
      string request = SheetsConnect.DimensionBuilders.BuildDeleteDimension(
        sheetId,
        dimension,
        startIndex,
        endIndex);

      DA.SetData("Request JSON", request);
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.GS_DeleteDimensionJson;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("fbef9365-fd1d-4dae-87a0-280e78d4433e"); }
    }
  }
}
