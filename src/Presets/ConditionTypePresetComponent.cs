/*
 * Builds a value list of eight condition kinds for rule and validation inputs. Picking an item
 * outputs its enum name in double quotes; for example, Text Equals gives TEXT_EQ, so a label and
 * its enum can differ in wording.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using SheetsConnect.Properties;

namespace SheetsConnect.Presets
{
    // "Condition Type" palette item: picker feeding Add Conditional Format Rule /
    // Set Data Validation's condition input.
    public class ConditionTypePresetComponent : GH_ValueList
    {
        /// <summary>
        /// Keys are what the user sees, and values are passed on unchanged as the enum names, so a
        /// typo in a value reaches the request as-is.
        /// </summary>
        private static readonly Dictionary<string, string> Items =
            new Dictionary<string, string>
            {
                { "Number Greater",  "NUMBER_GREATER" },
                { "Number Less",     "NUMBER_LESS" },
                { "Number Between",  "NUMBER_BETWEEN" },
                { "Text Contains",   "TEXT_CONTAINS" },
                { "Text Equals",     "TEXT_EQ" },
                { "One Of List",     "ONE_OF_LIST" },
                { "Date After",      "DATE_AFTER" },
                { "Not Blank",       "NOT_BLANK" },
            };

        public ConditionTypePresetComponent()
        {
            this.Category = PluginUtilities.TabName;
            this.SubCategory = PluginUtilities.CategoryZYPresets;
            this.Name = "Condition Type";
            this.NickName = "ConditionType";
            this.Description = "Condition type for Add Conditional Format Rule / Set Data Validation.";

            // Cleared before filling so only these eight entries remain in the list.
            this.ListItems.Clear();
            foreach (var kv in Items)
                this.ListItems.Add(new GH_ValueListItem(kv.Key, "\"" + kv.Value + "\""));
        }

        protected override Bitmap Icon => Resources.GS_ConditionTypePreset;

        /// <summary>
        /// Must not change, or saved files lose track of this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("e43f4950-010e-48d5-aee7-d21235671c31"); }
        }
    }
}
