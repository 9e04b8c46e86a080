/*
 * Builds one updateSpreadsheetProperties request from an optional title, locale and time zone,
 * without contacting the API. Each input defaults to blank, which means unchanged. The three
 * strings go to SheetBuilders.BuildUpdateSpreadsheetProperties exactly as read.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace SheetsConnect
{
  public class UpdateSpreadsheetPropertiesJsonComponent : GH_Component
  {
    public UpdateSpreadsheetPropertiesJsonComponent()
      : base(
        "Spreadsheet Settings",
        "SSSettings",
        "Builds an updateSpreadsheetProperties batchUpdate request (title, locale, time zone).",
        PluginUtilities.TabName,
        PluginUtilities.CategoryABSpreadsheet)
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Title",
        "Ti",
        "New spreadsheet title (blank = unchanged)",
        GH_ParamAccess.item,
        "");
      pManager.AddTextParameter(
        "Locale",
        "LC",
        "Locale code, e.g. en_US (blank = unchanged)",
        GH_ParamAccess.item,
        "");
      pManager.AddTextParameter(
        "Time Zone",
        "TZ",
        "IANA time zone, e.g. America/New_York (blank = unchanged)",
        GH_ParamAccess.item,
        "");

      // All three inputs are optional, so the component solves with none wired, and every value
      // passed is then blank.
      pManager[0].Optional = true;
      pManager[1].Optional = true;
      pManager[2].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Request JSON",
        "RQ",
        "updateSpreadsheetProperties request object",
        GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      string title = "";
      string locale = "";
      string timeZone = "";

      // An unwired input keeps its blank default, so an update of the title alone passes an empty
      // locale and an empty time zone.
      DA.GetData("Title", ref title);
      DA.GetData("Locale", ref locale);
      DA.GetData("Time Zone", ref timeZone);

      // The values are not checked here; a time zone outside the IANA list, for example, is passed
      // as typed.
      string request = SheetsConnect.SheetBuilders.BuildUpdateSpreadsheetProperties(
        title,
        locale,
        timeZone);

      DA.SetData("Request JSON", request);
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.GS_UpdateSpreadsheetPropertiesJson;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("e3fbd16f-bc0d-4381-af93-deb6828549c2"); }
    }
  }
}
