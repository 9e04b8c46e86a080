/*
 * Offers a Grasshopper value list of ways to render cell values when they are read. Each label
 * outputs a quoted keyword from the Items table, which the constructor copies into the list.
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
    public class ValueRenderOptionPresetComponent : GH_ValueList
    {
        /// <summary>
        /// Label on the left, emitted keyword on the right. Only the right-hand value reaches
        /// downstream components.
        /// </summary>
        private static readonly Dictionary<string, string> Items = new Dictionary<string, string>
        {
            {"Formatted value", "FORMATTED_VALUE"},
            {"Unformatted value", "UNFORMATTED_VALUE"},
            {"Formula", "FORMULA" }
        };

        public ValueRenderOptionPresetComponent()
        {
            Category = PluginUtilities.TabName;
            SubCategory = PluginUtilities.CategoryZYPresets;
            Name = "Read As";
            NickName = "ReadAs";
            Description = "How cell values are rendered when read.";
            ListItems.Clear();
            foreach (KeyValuePair<string, string> kvp in Items)
            {
                // Quoting makes each item evaluate to text, for example "FORMULA", instead of an
                // unquoted expression.
                ListItems.Add(new GH_ValueListItem(kvp.Key, "\"" + kvp.Value + "\""));
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.GS_ValueRenderOptionPreset; }
        }

        /// <summary>
        /// The fixed id identifies this component in saved definitions and must stay the same.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("69fab609-dd25-4469-95e7-9843f40a3351"); }
        }
    }
}
