/*
 * Offers a Grasshopper value list that picks between row and column ordering. It outputs ROWS or
 * COLUMNS as text, built from the Items table in the constructor.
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
    public class MajorDimensionPresetComponent : GH_ValueList
    {
        private static readonly Dictionary<string, string> Items = new Dictionary<string, string>
        {
            {"Rows", "ROWS"},
            {"Columns", "COLUMNS"},
        };

        public MajorDimensionPresetComponent()
        {
            Category = PluginUtilities.TabName;
            SubCategory = PluginUtilities.CategoryZYPresets;
            Name = "Rows or Columns";
            NickName = "RowsOrCols";
            Description = "Whether values are organised by rows or columns.";
            // Removes any items the base constructor added, so the list holds only the two pairs
            // from Items.
            ListItems.Clear();
            foreach (KeyValuePair<string, string> kvp in Items)
            {
                ListItems.Add(new GH_ValueListItem(kvp.Key, "\"" + kvp.Value + "\""));
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.GS_MajorDimensionPreset; }
        }

        /// <summary>
        /// The fixed id identifies this component in saved definitions. If it changes, existing
        /// files no longer find it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("9f0072c1-eb19-46d3-bd55-9e53df087144"); }
        }
    }
}
