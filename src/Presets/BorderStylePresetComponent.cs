/*
 * Puts a fixed list of six border line styles on the presets panel. Each item shows a readable
 * label and outputs the matching upper-case enum name as a quoted string for a downstream style
 * input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using SheetsConnect.Properties;

namespace SheetsConnect.Presets
{
    // "Border Style" palette item: a documented-enum picker feeding a Border
    // Style input. The wire value is the compact JSON enum.
    public class BorderStylePresetComponent : GH_ValueList
    {
        /// <summary>
        /// Maps display label to enum name. Keys must stay unique, because a duplicate key in this
        /// initializer throws when the type is first used.
        /// </summary>
        private static readonly Dictionary<string, string> Items =
            new Dictionary<string, string>
            {
                { "Solid",        "SOLID" },
                { "Solid Medium", "SOLID_MEDIUM" },
                { "Solid Thick",  "SOLID_THICK" },
                { "Dashed",       "DASHED" },
                { "Dotted",       "DOTTED" },
                { "Double",       "DOUBLE" },
            };

        public BorderStylePresetComponent()
        {
            this.Category = PluginUtilities.TabName;
            this.SubCategory = PluginUtilities.CategoryZYPresets;
            this.Name = "Border Style";
            this.NickName = "BorderStyle";
            this.Description = "Cell border line style.";

            // Emptied first so the list ends up holding only the entries of this table.
            this.ListItems.Clear();
            foreach (var kv in Items)
                this.ListItems.Add(new GH_ValueListItem(kv.Key, "\"" + kv.Value + "\""));
        }

        protected override Bitmap Icon => Resources.GS_BorderStylePreset;

        /// <summary>
        /// Grasshopper stores this id in saved files, so changing it stops those files from finding
        /// this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("b00d12a4-4694-41d7-a8b2-750725627028"); }
        }
    }
}
