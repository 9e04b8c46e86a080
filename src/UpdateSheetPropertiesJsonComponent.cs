/*
 * Builds one updateSheetProperties request for a single tab, without contacting the API. Title,
 * Index and Tab Color each have a value meaning unchanged: a blank title, index -1 and a blank
 * colour. Hidden has no such value, so it is passed as null unless its input has a wire.
 * SolveInstance gathers the values and hands them to SheetBuilders.BuildUpdateSheetProperties.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Display;

namespace SheetsConnect
{
  public class UpdateSheetPropertiesJsonComponent : GH_Component
  {
    public UpdateSheetPropertiesJsonComponent()
      : base(
        "Sheet Settings",
        "SheetSettings",
        "Builds an updateSheetProperties batchUpdate request (title, index, hidden, tab color).",
        PluginUtilities.TabName,
        PluginUtilities.CategoryACSheet)
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddIntegerParameter(
        "Sheet ID",
        "SHID",
        "Sheet ID to update",
        GH_ParamAccess.item,
        0);
      pManager.AddTextParameter(
        "Title",
        "Ti",
        "New title (blank = unchanged)",
        GH_ParamAccess.item,
        "");
      pManager.AddIntegerParameter(
        "Index",
        "IX",
        "New tab position (-1 = unchanged)",
        GH_ParamAccess.item,
        -1);
      pManager.AddBooleanParameter(
        "Hidden",
        "HD",
        "Hide the sheet",
        GH_ParamAccess.item,
        false);
      // The colour is taken as text, so a wired colour reaches the builder in its text form.
      pManager.AddTextParameter(
        "Tab Color",
        "TC",
        "Tab color as #RRGGBB or R,G,B (a GH Colour can be wired in directly) (blank = unchanged)",
        GH_ParamAccess.item,
        "");

      // Only Sheet ID stays required; the four settings may be left unwired.
      pManager[1].Optional = true;
      pManager[2].Optional = true;
      pManager[3].Optional = true;
      pManager[4].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter(
        "Request JSON",
        "RQ",
        "updateSheetProperties request object",
        GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int sheetId = 0;
      string title = "";
      int index = -1;
      bool hidden = false;
      string tabColor = "";

      DA.GetData("Sheet ID", ref sheetId);
      DA.GetData("Title", ref title);
      DA.GetData("Index", ref index);
      DA.GetData("Hidden", ref hidden);
      DA.GetData("Tab Color", ref tabColor);

      // A bool has no unset value, so wires decide here: an unwired Hidden passes null and a wired
      // false passes false. Input 3 is Hidden by registration order. SourceCount counts wires
      // only, so a value typed into the input without a wire still gives null.
      bool? hiddenOverride = Params.Input[3].SourceCount > 0 ? hidden : null;

      // The title, index and colour are passed with their sentinel values intact; no check is made
      // here.
      string request = SheetsConnect.SheetBuilders.BuildUpdateSheetProperties(
        sheetId,
        title,
        index,
        hiddenOverride,
        tabColor);

      DA.SetData("Request JSON", request);
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.GS_UpdateSheetPropertiesJson;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("7216020a-93f6-4908-b7d7-56395f7caffd"); }
    }
  }
}
