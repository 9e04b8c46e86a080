/*
 * Builds the request body for creating a spreadsheet from a title and a list of tab names; Create
 * Spreadsheet takes that body on an input with the same name. Blank names are dropped before
 * SpreadsheetBuilders.BuildSpreadsheetBody builds the JSON.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace SheetsConnect
{
  public class SpreadsheetJsonComponent : GH_Component
  {
    public SpreadsheetJsonComponent()
      : base(
        "Spreadsheet Setup",
        "SSSetup",
        "Builds the body for creating a spreadsheet from a title and optional sheet names.",
        PluginUtilities.TabName,
        PluginUtilities.CategoryABSpreadsheet)
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Title",
        "Ti",
        "Spreadsheet title",
        GH_ParamAccess.item,
        "");
      // The default entry is an empty string, which the filter below removes, so an unwired input
      // yields an empty name list.
      pManager.AddTextParameter(
        "Sheet Names",
        "SN",
        "Optional tab names to create",
        GH_ParamAccess.list,
        "");
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Spreadsheet JSON",
        "SJ",
        "Create-spreadsheet body",
        GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      string title = "";
      List<string> sheetNames = new List<string>();

      DA.GetData("Title", ref title);
      DA.GetDataList("Sheet Names", sheetNames);

      // This drops null, empty and whitespace-only entries, so Data, an empty string and a single
      // space become just Data; duplicate names are kept.
      sheetNames.RemoveAll(string.IsNullOrWhiteSpace);

      // The title is not checked here and may be empty.
      string spreadsheetJson = SheetsConnect.SpreadsheetBuilders.BuildSpreadsheetBody(
        title,
        sheetNames);

      DA.SetData("Spreadsheet JSON", spreadsheetJson);
    }

    protected override System.Drawing.Bitmap Icon => Properties.Resources.GS_SpreadsheetJson;

    public override Guid ComponentGuid
    {
      get { return new Guid("b6091143-765a-48d3-8ecb-6b759deb4f12"); }
    }
  }
}
