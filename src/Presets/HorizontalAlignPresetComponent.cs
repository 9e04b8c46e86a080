/*
 * Supplies a three-choice value list for horizontal alignment, turning a label such as Center into
 * the quoted enum name CENTER.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using SheetsConnect.Properties;

namespace SheetsConnect.Presets
{
    // "Horizontal Align" palette item: a documented-enum picker feeding a
    // Horizontal Align input. The wire value is the compact JSON enum.
    public class HorizontalAlignPresetComponent : GH_ValueList
    {
        /// <summary>
        /// Only left, center and right are offered. A new choice needs just another label/enum pair
        /// here.
        /// </summary>
        private static readonly Dictionary<string, string> Items =
            new Dictionary<string, string>
            {
                { "Left",   "LEFT" },
                { "Center", "CENTER" },
                { "Right",  "RIGHT" },
            };

        public HorizontalAlignPresetComponent()
        {
            this.Category = PluginUtilities.TabName;
            this.SubCategory = PluginUtilities.CategoryZYPresets;
            this.Name = "Horizontal Align";
            this.NickName = "HAlign";
            this.Description = "Cell horizontal text alignment.";

            this.ListItems.Clear();
            // Quoting each enum name makes the item's expression a string literal rather than a
            // number or a variable name.
            foreach (var kv in Items)
                this.ListItems.Add(new GH_ValueListItem(kv.Key, "\"" + kv.Value + "\""));
        }

        protected override Bitmap Icon => Resources.GS_HorizontalAlignPreset;

        /// <summary>
        /// Saved definitions use this as the component's stable identity, so keep it unchanged.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("64f2222b-edfe-4259-af56-f067e91fe1bf"); }
        }
    }
}
