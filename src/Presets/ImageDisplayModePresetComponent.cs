/*
 * Offers a Grasshopper value list of image display modes. The constructor builds it from the Items
 * table, so each entry shows a readable label and outputs the matching upper-case keyword as text.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using GH_IO.Serialization;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;

using SheetsConnect.Forms;
using SheetsConnect.Properties;

namespace SheetsConnect.Presets
{
    public class ImageDisplayModePresetComponent : GH_ValueList
    {
        /// <summary>
        /// Maps each label shown in the list to the keyword it outputs. A new pair here becomes a
        /// new list item.
        /// </summary>
        private static readonly Dictionary<string, string> Items = new Dictionary<string, string>
        {
            {"Fit", "FIT"},
            {"Fill", "FILL"},
            {"Original Size", "ORIGINAL" },
            {"Custom Size", "CUSTOM" }
        };

        public ImageDisplayModePresetComponent()
        {
            Category = PluginUtilities.TabName;
            SubCategory = PluginUtilities.CategoryZYPresets;
            Name = "Image Fit";
            NickName = "ImageFit";
            Description = "How Insert Image renders an image URL in a cell.";
            ListItems.Clear();
            foreach (KeyValuePair<string, string> kvp in Items)
            {
                // The keyword is wrapped in double quotes because a list item holds an expression,
                // so FIT becomes the text "FIT".
                ListItems.Add(new GH_ValueListItem(kvp.Key, "\"" + kvp.Value + "\""));
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.GS_ImageDisplayModePreset; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("2310d0c7-5054-4b9a-963e-438deb8e651f"); }
        }
    }
}
