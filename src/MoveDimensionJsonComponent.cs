/*
 * Builds one moveDimension request JSON string that moves a half-open range of rows or columns to
 * a destination index, without contacting the API. SolveInstance reads five inputs, each with a
 * default, and hands them unchanged to DimensionBuilders.BuildMoveDimension.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace SheetsConnect
{
  public class MoveDimensionJsonComponent : GH_Component
  {
    public MoveDimensionJsonComponent()
      : base(
        "Move Rows or Columns",
        "MoveRowsCols",
        "Builds a moveDimension batchUpdate request reordering rows or columns.",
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
        "Source range start index (0-based)",
        GH_ParamAccess.item,
        0);
      pManager.AddIntegerParameter(
        "End Index",
        "EI",
        "Source range exclusive end index",
        GH_ParamAccess.item,
        1);
      // Destination 0 places the moved range before the first row or column of the sheet.
      pManager.AddIntegerParameter(
        "Destination Index",
        "DI",
        "Index to move the range to",
        GH_ParamAccess.item,
        0);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Request JSON",
        "RQ",
        "moveDimension request object",
        GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // These locals repeat the registered defaults. With all defaults the request moves index 0
      // to index 0, which leaves the sheet as it was.
      int sheetId = 0;
      string dimension = "ROWS";
      int startIndex = 0;
      int endIndex = 1;
      int destinationIndex = 0;

      DA.GetData("Sheet ID", ref sheetId);
      DA.GetData("Dimension", ref dimension);
      DA.GetData("Start Index", ref startIndex);
      DA.GetData("End Index", ref endIndex);
      DA.GetData("Destination Index", ref destinationIndex);

      // The indices are passed as read, with no check between them. For example, start 2, end 4
      // and destination 0 move the third and fourth rows to the top.
      string request = SheetsConnect.DimensionBuilders.BuildMoveDimension(
        sheetId,
        dimension,
        startIndex,
        endIndex,
        destinationIndex);

      DA.SetData("Request JSON", request);
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.GS_MoveDimensionJson;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("ac00ddaa-bfce-4051-ab08-3ed141f73e41"); }
    }
  }
}
