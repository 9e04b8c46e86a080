using System;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    /// <summary>
    /// Helpers shared by Format-style components that can reuse the ranges of an upstream Request
    /// JSON block instead of their own range inputs.
    /// </summary>
    internal static class RangeChaining
    {
        public const string InputName = "Request JSON";
        public const string InputNickname = "RQ";
        public const string InputDescription =
            "Optional. Wire another Format component's (or Write Cell Grid's) "
            + "Request JSON in to apply this property to the same range(s) instead "
            + "of typing the range again. Sheet ID / Start Row / End Row / Start "
            + "Column / End Column are ignored while this is connected. The incoming "
            + "requests pass through ahead of this one, so chain as many as you like "
            + "before Combine Changes.";

        /// <summary>
        /// A block counts as connected only if at least one entry is non-blank; null, empty or
        /// all-whitespace lists return false.
        /// </summary>
        public static bool HasBlock(IList<string> blockJson)
        {
            if (blockJson == null) return false;
            foreach (string block in blockJson)
                if (!String.IsNullOrWhiteSpace(block)) return true;
            return false;
        }

        // Extracted ranges for a connected block. `handled` is false when nothing is
        // connected (caller builds the single-range request itself). `ranges` may be
        // empty even when handled - block had range-less requests only.
        public static bool TryGetRanges(
            GH_Component component, IList<string> blockJson, int rangeInputStart,
            out List<ChainBuilders.Range> ranges)
        {
            ranges = null;
            if (!HasBlock(blockJson)) return false;

            // Ranges are pulled from every request in the block, so several upstream requests can
            // yield several ranges.
            ranges = ChainBuilders.ExtractRanges(blockJson);
            if (ranges.Count == 0)
            {
                component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "The incoming Request JSON addresses no cell range, so there is "
                    + "nothing to format. Chaining works on requests that target a "
                    + "range (Format components, Write Cell Grid, Merge Cells, Name a "
                    + "Range…) — sheet, row/column and append requests have no range "
                    + "to reuse.");
                // Returns true with an empty list so the caller treats the block as handled and
                // emits no request of its own.
                return true;
            }

            // Sheet ID + range inputs are ignored while a block is connected - note
            // it if any of them are wired.
            for (int i = rangeInputStart;
                 i < rangeInputStart + 5 && i < component.Params.Input.Count; i++)
            {
                // The five inputs from rangeInputStart are Sheet ID, Start Row, End Row, Start
                // Column, End Column; the loop bound stops early if the component has fewer
                // inputs.
                if (component.Params.Input[i].SourceCount > 0)
                {
                    // A remark only informs; the first wired range input is enough, so the loop
                    // breaks after one message.
                    component.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                        "Range inputs are ignored while Request JSON is connected — the "
                        + "range(s) come from the incoming requests.");
                    break;
                }
            }
            return true;
        }
    }
}
