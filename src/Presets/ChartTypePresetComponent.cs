/*
 * Offers six chart kinds on the presets panel as a value list. The chosen item outputs its enum
 * name, such as COLUMN, wrapped in double quotes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using SheetsConnect.Properties;

namespace SheetsConnect.Presets
{
    // "Chart Type" palette item: picker feeding Add Chart's type input.
    public class ChartTypePresetComponent : GH_ValueList
    {
        /// <summary>
        /// Label to enum-name table. Each entry becomes one list item, so adding a chart kind only
        /// needs another pair here.
        /// </summary>
        private static readonly Dictionary<string, string> Items =
            new Dictionary<string, string>
            {
                { "Column",  "COLUMN" },
                { "Bar",     "BAR" },
                { "Line",    "LINE" },
                { "Pie",     "PIE" },
                { "Scatter", "SCATTER" },
                { "Area",    "AREA" },
            };

        public ChartTypePresetComponent()
        {
            this.Category = PluginUtilities.TabName;
            this.SubCategory = PluginUtilities.CategoryZYPresets;
            this.Name = "Chart Type";
            this.NickName = "ChartType";
            this.Description = "Chart type for Add Chart.";

            this.ListItems.Clear();
            foreach (var kv in Items)
                this.ListItems.Add(new GH_ValueListItem(kv.Key, "\"" + kv.Value + "\""));
        }

        protected override Bitmap Icon => Resources.GS_ChartTypePreset;

        /// <summary>
        /// Saved Grasshopper files refer to this component by this fixed id, so it must stay
        /// unchanged and unique.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("17169805-6403-4791-a672-26a8b3e8ecd5"); }
        }
    }
}
