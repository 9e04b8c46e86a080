/*
 * Builds either insertDimension requests for a list of index ranges or a single appendDimension
 * request, without contacting the API. The Append flag picks the mode: inserting uses the Start
 * and End Index lists and Inherit From Before, while appending uses only Length. SolveInstance
 * gathers every input and rejects the case with no indices and no append. It then hands all values
 * to DimensionBuilders.BuildInsertOrAppendDimension and outputs the list of request strings it
 * returns.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace SheetsConnect
{
  public class InsertAppendDimensionComponent : GH_Component
  {
    public InsertAppendDimensionComponent()
      : base(
        "Add Rows or Columns",
        "AddRowsCols",
        "Builds insertDimension request(s) at Start/End Index (list-native, Append=false) or one appendDimension request of Length rows/columns at the end of the sheet (Append=true). Indices after an insert point shift by (End Index - Start Index) — order other requests in the same batchUpdate call accordingly.",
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
      pManager.AddBooleanParameter(
        "Append",
        "App",
        "True = append Length rows/columns at the end (ignores Start/End Index); false = insert at Start/End Index",
        GH_ParamAccess.item,
        false);
      // Start Index defaults to the list {0} and End Index to {1}, so with both defaults the
      // insert range is index 0 up to 1.
      pManager.AddIntegerParameter(
        "Start Index",
        "SI",
        "Insert point start index(es) (0-based) — ignored if Append",
        GH_ParamAccess.list,
        new List<int> { 0 });
      pManager.AddIntegerParameter(
        "End Index",
        "EI",
        "Insert point end index(es) (0-based, exclusive) — ignored if Append",
        GH_ParamAccess.list,
        new List<int> { 1 });
      pManager.AddIntegerParameter(
        "Length",
        "LN",
        "Rows/columns to append — used only if Append",
        GH_ParamAccess.item,
        1);
      pManager.AddBooleanParameter(
        "Inherit From Before",
        "IB",
        "New cells inherit formatting from the row/column before the insert point — used only if not Append",
        GH_ParamAccess.item,
        false);

      // Only Sheet ID and Dimension stay required; the mode flag, both index lists, Length and
      // Inherit From Before may be left unwired.
      pManager[2].Optional = true;
      pManager[3].Optional = true;
      pManager[4].Optional = true;
      pManager[5].Optional = true;
      pManager[6].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Request JSON",
        "RQ",
        "insertDimension request(s), or a single appendDimension request if Append",
        GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int sheetId = 0;
      string dimension = "ROWS";
      bool append = false;
      // These lists start empty and are filled by GetDataList; they stay empty only when the input
      // supplies no values.
      List<int> startIndices = new List<int>();
      List<int> endIndices = new List<int>();
      int length = 1;
      bool inheritFromBefore = false;

      DA.GetData("Sheet ID", ref sheetId);
      DA.GetData("Dimension", ref dimension);
      DA.GetData("Append", ref append);
      DA.GetDataList("Start Index", startIndices);
      DA.GetDataList("End Index", endIndices);
      DA.GetData("Length", ref length);
      DA.GetData("Inherit From Before", ref inheritFromBefore);

      // It is an error only when both lists are empty. A count mismatch, such as three starts and
      // one end, goes to the builder as it is.
      if (!append && startIndices.Count == 0 && endIndices.Count == 0)
      {
        AddRuntimeMessage(
          GH_RuntimeMessageLevel.Error,
          "Start Index/End Index are empty and Append is false — nothing to insert.");
        return;
      }

      // Every input is passed even in append mode; the Append flag, not this call site, decides
      // which values the builder uses.
      List<string> requests = SheetsConnect.DimensionBuilders.BuildInsertOrAppendDimension(
        sheetId,
        dimension,
        append,
        startIndices,
        endIndices,
        length,
        inheritFromBefore);

      // An insert shifts later indices by End minus Start. For example, inserting 0 to 2 moves old
      // row 5 to row 7, so requests placed after this one in a batch must use the shifted indices.
      DA.SetDataList("Request JSON", requests);
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.GS_InsertAppendDimension;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("54d205fb-e477-42d7-ae57-d6a2ece81e18"); }
    }
  }
}
