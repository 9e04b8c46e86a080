/*
 * Turns formatting settings into Google Sheets batchUpdate requests, each returned as a string.
 * Single-range builders such as BuildBold assemble a JObject spec and pass it to Wrap from
 * SharedBatchBuilders under a request name: repeatCell, updateBorders or addBanding. GridRange
 * builds the range, and ParseColor or OptColor build the colors. Each List variant walks parallel
 * lists by index, taking the length from MaxCount over their counts and reading elements through
 * At and EndAt, then calls its single-range builder once per index. The class has no fields of its
 * own.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static SheetsConnect.SharedBatchBuilders;

namespace SheetsConnect
{
    public static class FormatBuilders
    {
        // ═══════════════════════════════════════════════════════════════════
        //  helpers
        // ═══════════════════════════════════════════════════════════════════

        /// <summary>Build a repeatCell request for a single field on a grid range.</summary>
        private static string RepeatCellField(
            int sheetId, int startRow, int endRow, int startColumn, int endColumn,
            string fieldPath, JObject format)
        {
            // The format object is nested under userEnteredFormat, so its shape must mirror
            // fieldPath: for fieldPath textFormat.bold the caller passes {textFormat:{bold:…}},
            // which TextFormat produces.
            var cellObj = new JObject { ["userEnteredFormat"] = format };

            // The fields mask limits the write to one path, e.g.
            // userEnteredFormat.backgroundColor, so the Sheets API leaves the range's other
            // formatting, such as bold or font size, as it was.
            var spec = new JObject
            {
                ["range"] = GridRange(sheetId, startRow, endRow, startColumn, endColumn),
                ["cell"] = cellObj,
                ["fields"] = "userEnteredFormat." + fieldPath
            };

            // Wrap receives the request name and the spec, and its string goes back unchanged to
            // the calling builder.
            return Wrap("repeatCell", spec);
        }

        /// <summary>JObject wrapper for textFormat with one inner key/value.</summary>
        private static JObject TextFormat(string innerKey, JToken value)
        {
            // Gives the one-key nesting that repeatCell text fields need: TextFormat("fontSize",
            // 12) yields {textFormat:{fontSize:12}}, matching the mask textFormat.fontSize.
            return new JObject
            {
                ["textFormat"] = new JObject { [innerKey] = value }
            };
        }

        // ═══════════════════════════════════════════════════════════════════
        //  BuildBackgroundColor
        // ═══════════════════════════════════════════════════════════════════

        public static string BuildBackgroundColor(
            int sheetId, int startRow, int endRow,
            int startColumn, int endColumn,
            string hex)
        {
            JObject color = ParseColor(hex);
            // Background color sits directly in userEnteredFormat, not under textFormat, so the
            // mask here is just backgroundColor.
            JObject format = new JObject { ["backgroundColor"] = color };

            return RepeatCellField(sheetId, startRow, endRow, startColumn, endColumn,
                                   "backgroundColor", format);
        }

        public static List<string> BuildBackgroundColorList(
            IList<int> sheetIds, IList<int> startRows, IList<int> endRows,
            IList<int> startColumns, IList<int> endColumns, IList<string> colors)
        {
            // n is the longest of the six counts, and a null list counts as 0. With sheetIds of 3
            // items, startRows of 1 and colors null, n is 3. If all lists are null or empty, n is
            // 0 and the result is an empty list.
            int n = MaxCount(sheetIds?.Count, startRows?.Count, endRows?.Count,
                             startColumns?.Count, endColumns?.Count, colors?.Count);
            var result = new List<string>();
            // End row and end column go through EndAt, which is given the matching start list as
            // well as the end list, rather than through At with a fixed literal.
            for (int i = 0; i < n; i++)
                result.Add(BuildBackgroundColor(
                    At(sheetIds, i, 0), At(startRows, i, 0), EndAt(endRows, startRows, i),
                    At(startColumns, i, 0), EndAt(endColumns, startColumns, i), At(colors, i, "")));
            return result;
        }

        // ═══════════════════════════════════════════════════════════════════
        //  BuildTextColor
        // ═══════════════════════════════════════════════════════════════════

        public static string BuildTextColor(
            int sheetId, int startRow, int endRow,
            int startColumn, int endColumn,
            string hex)
        {
            JObject color = ParseColor(hex);
            // Text color is foregroundColor inside textFormat, so both the nesting and the mask go
            // two levels deep.
            JObject textFmt = TextFormat("foregroundColor", color);

            return RepeatCellField(sheetId, startRow, endRow, startColumn, endColumn,
                                   "textFormat.foregroundColor", textFmt);
        }

        public static List<string> BuildTextColorList(
            IList<int> sheetIds, IList<int> startRows, IList<int> endRows,
            IList<int> startColumns, IList<int> endColumns, IList<string> colors)
        {
            int n = MaxCount(sheetIds?.Count, startRows?.Count, endRows?.Count,
                             startColumns?.Count, endColumns?.Count, colors?.Count);
            var result = new List<string>();
            for (int i = 0; i < n; i++)
                result.Add(BuildTextColor(
                    At(sheetIds, i, 0), At(startRows, i, 0), EndAt(endRows, startRows, i),
                    At(startColumns, i, 0), EndAt(endColumns, startColumns, i), At(colors, i, "")));
            return result;
        }

        // ═══════════════════════════════════════════════════════════════════
        //  BuildBold
        // ═══════════════════════════════════════════════════════════════════

        public static string BuildBold(
            int sheetId, int startRow, int endRow,
            int startColumn, int endColumn,
            bool bold)
        {
            // The bool converts implicitly to a JToken, so false is written explicitly and, with
            // the mask set, turns bold off on the range rather than being skipped.
            JObject textFmt = TextFormat("bold", bold);

            return RepeatCellField(sheetId, startRow, endRow, startColumn, endColumn,
                                   "textFormat.bold", textFmt);
        }

        public static List<string> BuildBoldList(
            IList<int> sheetIds, IList<int> startRows, IList<int> endRows,
            IList<int> startColumns, IList<int> endColumns, IList<bool> boldValues)
        {
            int n = MaxCount(sheetIds?.Count, startRows?.Count, endRows?.Count,
                             startColumns?.Count, endColumns?.Count, boldValues?.Count);
            var result = new List<string>();
            for (int i = 0; i < n; i++)
                result.Add(BuildBold(
                    At(sheetIds, i, 0), At(startRows, i, 0), EndAt(endRows, startRows, i),
                    At(startColumns, i, 0), EndAt(endColumns, startColumns, i), At(boldValues, i, true)));
            return result;
        }

        // ═══════════════════════════════════════════════════════════════════
        //  BuildFontSize
        // ═══════════════════════════════════════════════════════════════════

        public static string BuildFontSize(
            int sheetId, int startRow, int endRow,
            int startColumn, int endColumn,
            int fontSize)
        {
            // fontSize is sent as given with no range check, so 0 or negative values reach the
            // request unchanged.
            JObject textFmt = TextFormat("fontSize", fontSize);

            return RepeatCellField(sheetId, startRow, endRow, startColumn, endColumn,
                                   "textFormat.fontSize", textFmt);
        }

        public static List<string> BuildFontSizeList(
            IList<int> sheetIds, IList<int> startRows, IList<int> endRows,
            IList<int> startColumns, IList<int> endColumns, IList<int> fontSizes)
        {
            int n = MaxCount(sheetIds?.Count, startRows?.Count, endRows?.Count,
                             startColumns?.Count, endColumns?.Count, fontSizes?.Count);
            var result = new List<string>();
            for (int i = 0; i < n; i++)
                result.Add(BuildFontSize(
                    At(sheetIds, i, 0), At(startRows, i, 0), EndAt(endRows, startRows, i),
                    At(startColumns, i, 0), EndAt(endColumns, startColumns, i), At(fontSizes, i, 10)));
            return result;
        }

        // ═══════════════════════════════════════════════════════════════════
        //  BuildFontType
        // ═══════════════════════════════════════════════════════════════════

        public static string BuildFontType(
            int sheetId, int startRow, int endRow,
            int startColumn, int endColumn,
            string fontFamily)
        {
            // Null, empty or whitespace-only names become Arial. Any other string, including one
            // with spaces around it, is passed through untrimmed.
            string family = string.IsNullOrWhiteSpace(fontFamily) ? "Arial" : fontFamily;
            JObject textFmt = TextFormat("fontFamily", family);

            return RepeatCellField(sheetId, startRow, endRow, startColumn, endColumn,
                                   "textFormat.fontFamily", textFmt);
        }

        public static List<string> BuildFontTypeList(
            IList<int> sheetIds, IList<int> startRows, IList<int> endRows,
            IList<int> startColumns, IList<int> endColumns, IList<string> fontFamilies)
        {
            int n = MaxCount(sheetIds?.Count, startRows?.Count, endRows?.Count,
                             startColumns?.Count, endColumns?.Count, fontFamilies?.Count);
            var result = new List<string>();
            for (int i = 0; i < n; i++)
                result.Add(BuildFontType(
                    At(sheetIds, i, 0), At(startRows, i, 0), EndAt(endRows, startRows, i),
                    At(startColumns, i, 0), EndAt(endColumns, startColumns, i), At(fontFamilies, i, "Arial")));
            return result;
        }

        // ═══════════════════════════════════════════════════════════════════
        //  BuildHorizontalAlignment
        // ═══════════════════════════════════════════════════════════════════

        public static string BuildHorizontalAlignment(
            int sheetId, int startRow, int endRow,
            int startColumn, int endColumn,
            string alignment)
        {
            // Same blank-to-default rule as the font family, with LEFT as the default. The value
            // is not upper-cased or checked, so "center" goes through as is.
            string align = string.IsNullOrWhiteSpace(alignment) ? "LEFT" : alignment;
            // horizontalAlignment is a direct field of userEnteredFormat, so the mask has no
            // textFormat prefix.
            JObject format = new JObject { ["horizontalAlignment"] = align };

            return RepeatCellField(sheetId, startRow, endRow, startColumn, endColumn,
                                   "horizontalAlignment", format);
        }

        public static List<string> BuildHorizontalAlignmentList(
            IList<int> sheetIds, IList<int> startRows, IList<int> endRows,
            IList<int> startColumns, IList<int> endColumns, IList<string> alignments)
        {
            int n = MaxCount(sheetIds?.Count, startRows?.Count, endRows?.Count,
                             startColumns?.Count, endColumns?.Count, alignments?.Count);
            var result = new List<string>();
            for (int i = 0; i < n; i++)
                result.Add(BuildHorizontalAlignment(
                    At(sheetIds, i, 0), At(startRows, i, 0), EndAt(endRows, startRows, i),
                    At(startColumns, i, 0), EndAt(endColumns, startColumns, i), At(alignments, i, "LEFT")));
            return result;
        }

        // ═══════════════════════════════════════════════════════════════════
        //  BuildBorders
        // ═══════════════════════════════════════════════════════════════════

        public static string BuildBorders(
            int sheetId, int startRow, int endRow,
            int startColumn, int endColumn,
            string borderStyle,
            string colorHex)
        {
            // A blank style defaults to SOLID, but colorHex gets no default here, so ParseColor
            // receives it exactly as passed.
            string style = string.IsNullOrWhiteSpace(borderStyle) ? "SOLID" : borderStyle;
            JObject color = ParseColor(colorHex);

            // Side is a local function, so each of the four sides gets a fresh JObject. DeepClone
            // gives each side its own copy of the color, since a Json.NET token can have only one
            // parent.
            JObject Side() => new JObject
            {
                ["style"] = style,
                ["color"] = color.DeepClone()
            };

            // updateBorders sets only the four outer edges named here. With no innerHorizontal or
            // innerVertical keys, borders between cells inside the range are left as they are.
            var spec = new JObject
            {
                ["range"] = GridRange(sheetId, startRow, endRow, startColumn, endColumn),
                ["top"] = Side(),
                ["bottom"] = Side(),
                ["left"] = Side(),
                ["right"] = Side()
            };

            return Wrap("updateBorders", spec);
        }

        public static List<string> BuildBordersList(
            IList<int> sheetIds, IList<int> startRows, IList<int> endRows,
            IList<int> startColumns, IList<int> endColumns,
            IList<string> borderStyles, IList<string> colors)
        {
            // Here n covers seven lists, including both borderStyles and colors.
            int n = MaxCount(sheetIds?.Count, startRows?.Count, endRows?.Count,
                             startColumns?.Count, endColumns?.Count,
                             borderStyles?.Count, colors?.Count);
            var result = new List<string>();
            for (int i = 0; i < n; i++)
                result.Add(BuildBorders(
                    At(sheetIds, i, 0), At(startRows, i, 0), EndAt(endRows, startRows, i),
                    At(startColumns, i, 0), EndAt(endColumns, startColumns, i),
                    At(borderStyles, i, "SOLID"), At(colors, i, "#000000")));
            return result;
        }

        // ═══════════════════════════════════════════════════════════════════
        //  BuildBanding  (alternating row colours)
        // ═══════════════════════════════════════════════════════════════════

        public static string BuildBanding(
            int sheetId, int startRow, int endRow,
            int startColumn, int endColumn,
            string firstBandColorHex,
            string secondBandColorHex,
            string headerColorHex)
        {
            // Both band colors always go through ParseColor, so unlike the header color they
            // appear in every banding request.
            var rowProps = new JObject
            {
                ["firstBandColor"] = ParseColor(firstBandColorHex),
                ["secondBandColor"] = ParseColor(secondBandColorHex)
            };

            // headerColor is added only when OptColor returns a non-null object, so such a request
            // has no headerColor key at all rather than a null one.
            var headerClr = OptColor(headerColorHex);
            if (headerClr != null)
                rowProps["headerColor"] = headerClr;

            // Only rowProperties is set, so the bands alternate by row and no columnProperties are
            // sent.
            var bandedRange = new JObject
            {
                ["range"] = GridRange(sheetId, startRow, endRow, startColumn, endColumn),
                ["rowProperties"] = rowProps
            };

            // addBanding takes its range nested one level deeper, inside bandedRange, than
            // repeatCell or updateBorders take theirs.
            var spec = new JObject { ["bandedRange"] = bandedRange };
            return Wrap("addBanding", spec);
        }

        public static List<string> BuildBandingList(
            IList<int> sheetIds, IList<int> startRows, IList<int> endRows,
            IList<int> startColumns, IList<int> endColumns,
            IList<string> firstBandColors, IList<string> secondBandColors,
            IList<string> headerColors)
        {
            // n comes from seven counts that leave out headerColors, so headerColors never
            // lengthens the result and is read only at indices below n.
            int n = MaxCount(sheetIds?.Count, startRows?.Count, endRows?.Count,
                             startColumns?.Count, endColumns?.Count,
                             firstBandColors?.Count, secondBandColors?.Count);
            var result = new List<string>();
            for (int i = 0; i < n; i++)
                result.Add(BuildBanding(
                    At(sheetIds, i, 0), At(startRows, i, 0), EndAt(endRows, startRows, i),
                    At(startColumns, i, 0), EndAt(endColumns, startColumns, i),
                    At(firstBandColors, i, "#F3F3F3"),
                    At(secondBandColors, i, "#FFFFFF"),
                    At(headerColors, i, "")));
            return result;
        }

        // ═══════════════════════════════════════════════════════════════════
        //  private utility
        // ═══════════════════════════════════════════════════════════════════

        /// <summary>Returns the largest value among the supplied nullable counts (0 if none supplied).</summary>
        private static int MaxCount(params int?[] counts)
        {
            // Starting at 0 makes an all-null or empty argument set return 0, and the List
            // builders then return an empty list.
            int max = 0;
            // GetValueOrDefault maps a null count, which comes from a null list through ?.Count,
            // to 0. For example, (3, null, 2) gives 3.
            foreach (int? c in counts)
                max = Math.Max(max, c.GetValueOrDefault());
            return max;
        }
    }
}
