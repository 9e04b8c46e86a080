/*
 * Reads a range of cell values from a spreadsheet and returns them as a Grasshopper data tree. It
 * has no trigger check, so it fetches on each solve. SolveInstance reads the token, spreadsheet
 * ID, A1 range, major dimension and render option, then fetches through
 * SheetsConnectClient.GetValuesAsync. SpreadsheetBuilders.ParseValues turns the response into rows
 * of strings. Each row becomes one branch, whose path is the row's position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace SheetsConnect
{
  public class GetValuesComponent : GH_Component
  {
    public GetValuesComponent()
      : base(
        "Get Sheet Values",
        "GetSheetVals",
        "Reads a range of cell values, one branch per row.",
        PluginUtilities.TabName,
        PluginUtilities.CategoryACSheet)
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Token",
        "T",
        "Google OAuth 2.0 access token",
        GH_ParamAccess.item,
        "");
      pManager.AddTextParameter(
        "Spreadsheet ID",
        "ID",
        "Spreadsheet ID",
        GH_ParamAccess.item,
        "");
      // A bare sheet name such as the default Sheet1 selects every used cell of that tab, and it
      // only resolves if a tab with that name exists.
      pManager.AddTextParameter(
        "Range",
        "Rg",
        "A1 notation range, e.g. Sheet1!A1:C10",
        GH_ParamAccess.item,
        "Sheet1");
      // With COLUMNS the API returns columns as its inner arrays, so each branch then holds one
      // column even though the output speaks of rows.
      pManager.AddTextParameter(
        "Major Dimension",
        "MD",
        "ROWS or COLUMNS",
        GH_ParamAccess.item,
        "ROWS");
      // FORMULA returns the formula text of formula cells instead of their computed values; all
      // three options still arrive here as strings.
      pManager.AddTextParameter(
        "Render Option",
        "RO",
        "FORMATTED_VALUE, UNFORMATTED_VALUE or FORMULA",
        GH_ParamAccess.item,
        "FORMATTED_VALUE");
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Values",
        "V",
        "Cell values, one branch per row",
        GH_ParamAccess.tree);
      pManager.AddTextParameter(
        "Response",
        "R",
        "Raw API response",
        GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      string accessToken = "";
      string spreadsheetId = "";
      string range = "Sheet1";
      string majorDimension = "ROWS";
      string renderOption = "FORMATTED_VALUE";

      DA.GetData("Token", ref accessToken);
      DA.GetData("Spreadsheet ID", ref spreadsheetId);
      DA.GetData("Range", ref range);
      DA.GetData("Major Dimension", ref majorDimension);
      DA.GetData("Render Option", ref renderOption);

      if (string.IsNullOrWhiteSpace(accessToken))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Token is empty.");
        return;
      }

      SheetsConnectClient client = new SheetsConnectClient(accessToken);

      var (success, rawResponse, error) = client
        .GetValuesAsync(spreadsheetId, range, majorDimension, renderOption)
        .GetAwaiter()
        .GetResult();

      // On failure the Values output is left unset and the error text is routed to Response so it
      // can be inspected on the canvas.
      if (!success)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, error);
        DA.SetData("Response", error);
        return;
      }

      // The rows are read from the raw response text, so Response and Values always describe the
      // same fetch.
      List<List<string>> rows = SpreadsheetBuilders.ParseValues(rawResponse);

      GH_Structure<GH_String> tree =
        new GH_Structure<GH_String>();

      // Branch i holds row i. For example, rows [[a,b],[c]] give branch {0} with a, b and branch
      // {1} with c. A row with no cells causes no Append, so that branch index is skipped.
      for (int i = 0; i < rows.Count; i++)
      {
        GH_Path path = new GH_Path(i);
        foreach (string cell in rows[i])
        {
          tree.Append(new GH_String(cell), path);
        }
      }

      // The tree is set by output index 0, which is Values, while Response is set by name.
      DA.SetDataTree(0, tree);
      DA.SetData("Response", rawResponse);
    }

    protected override Bitmap Icon
    {
      get
      {
        return Properties.Resources.GS_GetValues;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("02d4caa6-0df2-4bfd-b535-a26c91312809"); }
    }
  }
}
