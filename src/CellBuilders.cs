/*
 * Turns jagged grids of cell text and per-cell styling into Sheets batchUpdate JSON for writing
 * cells, and builds merge and unmerge requests for one range or for many. BuildWriteCellGrid reads
 * each [row][col] position through At and hands the inputs to FullCellData. FullCellData joins
 * CellValue with only the formatting fragments that are present. BuildWriteCellGrid then builds a
 * field mask from which styling grids hold any input at all. The list builders walk parallel index
 * lists up to the longest one, fill gaps through SharedBatchBuilders and collect the request
 * strings of the single builders. The class has no fields, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SheetsConnect
{
    /// <summary>
    /// Pure builders for cell-level Sheets v4 batchUpdate requests: updateCells /
    /// appendCells (with userEnteredFormat), mergeCells and unmergeCells.
    ///
    /// Grid inputs are jagged IList&lt;IList&lt;T&gt;&gt; indexed [row][column] with zero-based
    /// indices. Jagged rows may have different lengths — every read is bounds-checked
    /// through At() rather than assuming rows[i][j] is valid.
    /// </summary>
    public static class CellBuilders
    {
        // The `fields` mask lists full userEnteredFormat paths, one per styling aspect
        // that has any input: backgroundColor, textFormat.<path>, horizontalAlignment
        // and borders.

        private static T At<T>(IList<IList<T>> grid, int row, int col)
        {
            // A missing grid, a too-short row list or a null or too-short row yields default(T),
            // which is null for strings and nullable inputs. So a format grid smaller than the
            // values grid leaves the extra cells unformatted: a one-row backgroundColors with a
            // three-row values grid gives rows 1 and 2 no fill.
            if (grid == null || row >= grid.Count) return default(T);
            var line = grid[row];
            if (line == null || col >= line.Count) return default(T);
            return line[col];
        }

        /// <summary>Cell value JSON: "=…" → formulaValue; numeric text → numberValue; else stringValue.</summary>
        private static JObject CellValue(string value)
        {
            // Null becomes empty so StartsWith and TryParse always get a string; an empty or null
            // cell therefore ends up as stringValue "".
            string v = value ?? "";
            // A leading '=' is checked before number parsing, so "=1+2" is sent as a formula
            // rather than as text.
            if (v.StartsWith("="))
                return new JObject { ["userEnteredValue"] = new JObject { ["formulaValue"] = v } };
            double d;
            // Invariant culture with Float and AllowThousands makes "1,234.5" parse to 1234.5 and
            // "-2e3" to -2000 whatever the machine locale, and surrounding spaces are allowed;
            // text such as "12 kg" fails and stays a string.
            if (double.TryParse(v, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d))
                return new JObject { ["userEnteredValue"] = new JObject { ["numberValue"] = d } };
            return new JObject { ["userEnteredValue"] = new JObject { ["stringValue"] = v } };
        }

        /// <summary>
        /// Full cell data: value plus the conditioned userEnteredFormat object.
        /// Only non-blank inputs are included; empty or null formatting fragments
        /// do not create empty userEnteredFormat members.
        /// </summary>
        private static JObject FullCellData(string value,
                                            string backgroundColor,
                                            string textColor,
                                            bool? bold,
                                            int? fontSize,
                                            string fontType,
                                            string horizontalAlignment,
                                            string borderStyle,
                                            string borderColor)
        {
            var cell = CellValue(value);
            var format = new JObject();
            // any records whether at least one format fragment was added, so a cell with only a
            // value carries no userEnteredFormat member.
            bool any = false;

            // Background / cell fill.
            var background = SharedBatchBuilders.OptColor(backgroundColor);
            if (background != null)
            {
                format["backgroundColor"] = background;
                any = true;
            }

            // Text styling.
            var textFormat = new JObject();
            // The same rule applies one level down: textFormat is attached only when at least one
            // of its four parts was set.
            bool anyText = false;
            var foreground = SharedBatchBuilders.OptColor(textColor);
            if (foreground != null) { textFormat["foregroundColor"] = foreground; anyText = true; }
            // An explicit false counts as input and is written, unlike null, so bold can be
            // switched off.
            if (bold.HasValue) { textFormat["bold"] = bold.Value; anyText = true; }
            // Zero or negative sizes are treated as absent.
            if (fontSize.HasValue && fontSize.Value > 0) { textFormat["fontSize"] = fontSize.Value; anyText = true; }
            if (!string.IsNullOrWhiteSpace(fontType)) { textFormat["fontFamily"] = fontType; anyText = true; }
            if (anyText) { format["textFormat"] = textFormat; any = true; }

            // Alignment and borders.
            if (!string.IsNullOrWhiteSpace(horizontalAlignment))
            {
                format["horizontalAlignment"] = horizontalAlignment;
                any = true;
            }
            // Either border input puts borders on all four sides; a color given without a style
            // uses SOLID.
            if (!string.IsNullOrWhiteSpace(borderStyle) || !string.IsNullOrWhiteSpace(borderColor))
            {
                string bStyle = string.IsNullOrWhiteSpace(borderStyle) ? "SOLID" : borderStyle;
                var bColor = SharedBatchBuilders.ParseColor(borderColor);
                // Each side gets its own deep copy of the parsed color, so the four sides hold
                // separate tokens.
                JObject Side() => new JObject { ["style"] = bStyle, ["color"] = bColor.DeepClone() };
                format["borders"] = new JObject
                {
                    ["top"] = Side(), ["bottom"] = Side(), ["left"] = Side(), ["right"] = Side()
                };
                any = true;
            }

            if (any) cell["userEnteredFormat"] = format;
            return cell;
        }

        private static bool AnyNonBlank(IList<IList<string>> grid)
        {
            if (grid == null) return false;
            foreach (var line in grid)
                if (line != null)
                    foreach (string s in line)
                        if (!string.IsNullOrWhiteSpace(s)) return true;
            return false;
        }

        private static bool AnySet<T>(IList<IList<T?>> grid) where T : struct
        {
            if (grid == null) return false;
            foreach (var line in grid)
                if (line != null)
                    foreach (T? s in line)
                        if (s.HasValue) return true;
            return false;
        }

        /// <summary>
        /// Writes a grid of cell data. append == true targets newly appended rows
        /// (appendCells — sheetId + rows + fields, no range); otherwise updates the
        /// range anchored at (startRow, startColumn) (updateCells — range + rows + fields).
        /// </summary>
        public static string BuildWriteCellGrid(int sheetId, bool append,
                                                int startRow, int startColumn,
                                                IList<IList<string>> values,
                                                IList<IList<string>> backgroundColors,
                                                IList<IList<string>> textColors,
                                                IList<IList<bool?>> bold,
                                                IList<IList<int?>> fontSizes,
                                                IList<IList<string>> fontTypes,
                                                IList<IList<string>> horizontalAligns,
                                                IList<IList<string>> borderStyles,
                                                IList<IList<string>> borderColors)
        {
            // The width is the longest values row, and shorter rows are padded. With values rows
            // of lengths 2 and 3, colCount is 3 and the third cell of row 0 is written as
            // stringValue "". A null values grid gives zero rows and an empty rows array.
            int rowCount = values != null ? values.Count : 0;
            int colCount = 0;
            for (int r = 0; r < rowCount; r++)
                colCount = Math.Max(colCount, values[r] == null ? 0 : values[r].Count);

            var rows = new JArray();
            for (int r = 0; r < rowCount; r++)
            {
                var line = new JArray();
                // Only values sets the grid size, so formatting entries beyond its rows or columns
                // are never read.
                for (int c = 0; c < colCount; c++)
                {
                    line.Add(FullCellData(
                        At(values, r, c),
                        At(backgroundColors, r, c),
                        At(textColors, r, c),
                        At(bold, r, c),
                        At(fontSizes, r, c),
                        At(fontTypes, r, c),
                        At(horizontalAligns, r, c),
                        At(borderStyles, r, c),
                        At(borderColors, r, c)));
                }
                rows.Add(new JObject { ["values"] = line });
            }

            // userEnteredValue is always in the mask, and a format path is added when any cell in
            // its grid has input for it. By the Sheets field-mask rule, cells in the written area
            // that lack a listed field have it cleared. So one colored cell means every other
            // cell's backgroundColor is written as empty too.
            var fieldList = new List<string> { "userEnteredValue" };
            if (AnyNonBlank(backgroundColors)) fieldList.Add("userEnteredFormat.backgroundColor");
            if (AnyNonBlank(textColors)) fieldList.Add("userEnteredFormat.textFormat.foregroundColor");
            if (AnySet(bold)) fieldList.Add("userEnteredFormat.textFormat.bold");
            if (AnySet(fontSizes)) fieldList.Add("userEnteredFormat.textFormat.fontSize");
            if (AnyNonBlank(fontTypes)) fieldList.Add("userEnteredFormat.textFormat.fontFamily");
            if (AnyNonBlank(horizontalAligns)) fieldList.Add("userEnteredFormat.horizontalAlignment");
            // borders is a single mask entry covering all four sides, matching FullCellData, which
            // writes all sides together.
            if (AnyNonBlank(borderStyles) || AnyNonBlank(borderColors))
                fieldList.Add("userEnteredFormat.borders");
            string fields = SharedBatchBuilders.JoinFields(fieldList);

            // In append mode startRow and startColumn are not used; the API places the rows after
            // the sheet's last row that holds data.
            if (append)
            {
                // appendCells is anchored on the target sheet, NOT a range.
                var body = new JObject
                {
                    ["sheetId"] = sheetId,
                    ["rows"] = rows,
                    ["fields"] = fields
                };
                return SharedBatchBuilders.Wrap("appendCells", body);
            }

            // End indices are exclusive. startRow 4 with 2 rows and startColumn 1 with 3 columns
            // gives rows 4 to 6 and columns 1 to 4, exactly the written block.
            var update = new JObject
            {
                ["range"] = SharedBatchBuilders.GridRange(sheetId, startRow, startRow + rowCount, startColumn, startColumn + colCount),
                ["rows"] = rows,
                ["fields"] = fields
            };
            return SharedBatchBuilders.Wrap("updateCells", update);
        }

        public static string BuildMergeCells(int sheetId, int startRow, int endRow, int startColumn, int endColumn, string mergeType)
        {
            // A blank or null mergeType falls back to MERGE_ALL; any other text is passed through
            // as given.
            var body = new JObject
            {
                ["range"] = SharedBatchBuilders.GridRange(sheetId, startRow, endRow, startColumn, endColumn),
                ["mergeType"] = string.IsNullOrWhiteSpace(mergeType) ? "MERGE_ALL" : mergeType
            };
            return SharedBatchBuilders.Wrap("mergeCells", body);
        }

        /// <summary>Builds one mergeCells request per item, up to the longest index list.</summary>
        public static List<string> BuildMergeCellsList(IList<int> sheetIds, IList<int> startRows, IList<int> endRows,
                                                       IList<int> startColumns, IList<int> endColumns, IList<string> mergeTypes)
        {
            // mergeTypes does not count toward the length. A shorter list reuses its last entry; a
            // missing list gives sheet 0, start 0, end start + 1, MERGE_ALL. So a single list of
            // three start rows gives three one-cell merges.
            int count = MaxCount(sheetIds?.Count,
                                 startRows?.Count,
                                 endRows?.Count,
                                 startColumns?.Count,
                                 endColumns?.Count);
            var json = new List<string>();
            // Every list is read at the same position i, so the i-th entries of all lists describe
            // the i-th merge.
            for (int i = 0; i < count; i++)
                json.Add(BuildMergeCells(
                    SharedBatchBuilders.At(sheetIds, i, 0),
                    SharedBatchBuilders.At(startRows, i, 0),
                    SharedBatchBuilders.EndAt(endRows, startRows, i),
                    SharedBatchBuilders.At(startColumns, i, 0),
                    SharedBatchBuilders.EndAt(endColumns, startColumns, i),
                    SharedBatchBuilders.At(mergeTypes, i, "MERGE_ALL")));
            return json;
        }

        public static string BuildUnmergeCells(int sheetId, int startRow, int endRow, int startColumn, int endColumn)
        {
            var body = new JObject
            {
                ["range"] = SharedBatchBuilders.GridRange(sheetId, startRow, endRow, startColumn, endColumn)
            };
            return SharedBatchBuilders.Wrap("unmergeCells", body);
        }

        /// <summary>Builds one unmergeCells request per item, up to the longest index list.</summary>
        public static List<string> BuildUnmergeCellsList(IList<int> sheetIds, IList<int> startRows, IList<int> endRows,
                                                         IList<int> startColumns, IList<int> endColumns)
        {
            // The same length rule as BuildMergeCellsList applies: the longest of the five lists
            // sets the count, and the same SharedBatchBuilders fallbacks fill shorter or missing
            // lists.
            int count = MaxCount(sheetIds?.Count,
                                 startRows?.Count,
                                 endRows?.Count,
                                 startColumns?.Count,
                                 endColumns?.Count);
            var json = new List<string>();
            for (int i = 0; i < count; i++)
                json.Add(BuildUnmergeCells(
                    SharedBatchBuilders.At(sheetIds, i, 0),
                    SharedBatchBuilders.At(startRows, i, 0),
                    SharedBatchBuilders.EndAt(endRows, startRows, i),
                    SharedBatchBuilders.At(startColumns, i, 0),
                    SharedBatchBuilders.EndAt(endColumns, startColumns, i)));
            return json;
        }

        /// <summary>
        /// A null count, which comes from a missing list through ?.Count, is treated as 0. For
        /// example, (null, 3, 1, null, null) gives 3, and all null gives 0, which means no
        /// requests.
        /// </summary>
        private static int MaxCount(params int?[] counts)
        {
            int max = 0;
            foreach (var c in counts) max = Math.Max(max, c ?? 0);
            return max;
        }
    }
}
