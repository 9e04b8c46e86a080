// Stand-in for the Google Sheets v4 service: the batchUpdate request kinds the plug-in builds,
// applied to the spreadsheets kept in memory. Any other kind is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SheetsApi
{
    public static class Requests
    {
        private const int DefaultRows = 1000, DefaultColumns = 26;

        /// <summary>Applies one request and gives its reply ({} for kinds that reply nothing).</summary>
        public static JObject Apply(Spreadsheet book, string kind, JObject body)
        {
            switch (kind)
            {
                case "addSheet":
                    return Reply(kind, "properties", AddSheet(book, body["properties"] as JObject ?? new JObject(), -1).Properties);
                case "deleteSheet":
                {
                    Sheet sheet = book.SheetById(Int(body, "sheetId"));
                    if (book.Sheets.Count == 1) throw ApiException.BadRequest("You can't remove all the sheets in a document.");
                    book.Sheets.Remove(sheet);
                    book.Reindex();
                    return new JObject();
                }
                case "duplicateSheet":
                    return Reply(kind, "properties", DuplicateSheet(book, body).Properties);
                case "updateSheetProperties":
                {
                    var properties = Required<JObject>(body, "properties");
                    Sheet sheet = book.SheetById(Int(properties, "sheetId"));
                    book.Sheets.Remove(sheet);
                    EnsureFree(book, null, (string)properties["title"]);
                    FieldMask.Apply(sheet.Properties, properties, (string)body["fields"]);
                    sheet.Properties["sheetId"] = sheet.Id;
                    Place(book, sheet, (int?)sheet.Properties["index"] ?? 0);
                    return new JObject();
                }
                case "updateSpreadsheetProperties":
                    FieldMask.Apply(book.Properties, Required<JObject>(body, "properties"), (string)body["fields"]);
                    return new JObject();
                case "insertDimension":
                {
                    var (sheet, rows, start, end) = Dimension(book, Required<JObject>(body, "range"), true);
                    bool before = (bool?)body["inheritFromBefore"] ?? false;
                    if (before && start == 0) throw ApiException.BadRequest("Cannot inherit from before the first row or column.");
                    var meta = rows ? sheet.RowMeta : sheet.ColumnMeta;
                    JObject inherited = before ? meta[start - 1] : start < meta.Count ? meta[start] : new JObject();
                    // No cap on a sheet's total cells is kept here. The Sheets service refuses
                    // growth past its cell limit.
                    for (int i = start; i < end; i++) Insert(sheet, rows, i);
                    for (int i = start; i < end; i++) meta[i] = (JObject)inherited.DeepClone();
                    sheet.SyncGrid();
                    return new JObject();
                }
                case "appendDimension":
                {
                    Sheet sheet = book.SheetById(Int(body, "sheetId"));
                    bool rows = Rows((string)body["dimension"]);
                    int length = Int(body, "length");
                    if (length <= 0) throw ApiException.BadRequest("length must be greater than 0.");
                    for (int i = 0; i < length; i++) Insert(sheet, rows, rows ? sheet.RowCount : sheet.ColumnCount);
                    sheet.SyncGrid();
                    return new JObject();
                }
                case "deleteDimension":
                {
                    var (sheet, rows, start, end) = Dimension(book, Required<JObject>(body, "range"), false);
                    if (rows ? end - start == sheet.RowCount : end - start == sheet.ColumnCount)
                        throw ApiException.BadRequest("You can't delete all the " + (rows ? "rows" : "columns") + " on the sheet.");
                    for (int i = end - 1; i >= start; i--) Remove(sheet, rows, i);
                    sheet.SyncGrid();
                    return new JObject();
                }
                case "moveDimension":
                {
                    var (sheet, rows, start, end) = Dimension(book, Required<JObject>(body, "source"), false);
                    int destination = Int(body, "destinationIndex");
                    if (destination < 0 || destination > (rows ? sheet.RowCount : sheet.ColumnCount) || (destination > start && destination < end))
                        throw ApiException.BadRequest("destinationIndex must be outside the source range and within the grid.");
                    // The destination counts in the grid before the move.
                    int at = destination > start ? destination - (end - start) : destination;
                    if (rows) Move(sheet.Cells, start, end, at);
                    else foreach (var row in sheet.Cells) Move(row, start, end, at);
                    Move(rows ? sheet.RowMeta : sheet.ColumnMeta, start, end, at);
                    return new JObject();
                }
                case "updateDimensionProperties":
                {
                    var (sheet, rows, start, end) = Dimension(book, Required<JObject>(body, "range"), false);
                    var properties = Required<JObject>(body, "properties");
                    for (int i = start; i < end; i++)
                        FieldMask.Apply(rows ? sheet.RowMeta[i] : sheet.ColumnMeta[i], properties, (string)body["fields"]);
                    return new JObject();
                }
                case "repeatCell":
                {
                    var (sheet, r0, r1, c0, c1) = Grid(book, body["range"] as JObject);
                    var cell = Required<JObject>(body, "cell");
                    ForEach(r0, r1, c0, c1, (r, c) => FieldMask.Apply(sheet.Cell(r, c), cell, (string)body["fields"]));
                    return new JObject();
                }
                case "updateBorders":
                {
                    var (sheet, r0, r1, c0, c1) = Grid(book, body["range"] as JObject);
                    ForEach(r0, r1, c0, c1, (r, c) =>
                    {
                        SetBorder(sheet, r, c, "top", body[r == r0 ? "top" : "innerHorizontal"]);
                        SetBorder(sheet, r, c, "bottom", body[r == r1 - 1 ? "bottom" : "innerHorizontal"]);
                        SetBorder(sheet, r, c, "left", body[c == c0 ? "left" : "innerVertical"]);
                        SetBorder(sheet, r, c, "right", body[c == c1 - 1 ? "right" : "innerVertical"]);
                    });
                    return new JObject();
                }
                case "addBanding":
                {
                    var banded = (JObject)Required<JObject>(body, "bandedRange").DeepClone();
                    var (sheet, r0, r1, c0, c1) = Grid(book, banded["range"] as JObject);
                    foreach (JObject other in sheet.BandedRanges)
                        if (Overlaps(other["range"] as JObject, r0, r1, c0, c1))
                            throw ApiException.BadRequest("You cannot add alternating colors to a range that already has alternating colors.");
                    banded["bandedRangeId"] = book.NewId();
                    sheet.BandedRanges.Add(banded);
                    return Reply(kind, "bandedRange", banded);
                }
                case "addNamedRange":
                {
                    var named = (JObject)Required<JObject>(body, "namedRange").DeepClone();
                    string name = (string)named["name"] ?? "";
                    // A name shaped like a cell reference, such as A1 or R1C1, passes this
                    // pattern, though the Sheets service refuses such names.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(name, @"^[A-Za-z_][A-Za-z0-9_.]*$"))
                        throw ApiException.BadRequest("The name \"" + name + "\" is not a valid range name.");
                    if (book.NamedRanges.Any(n => string.Equals((string)n["name"], name, StringComparison.OrdinalIgnoreCase)))
                        throw ApiException.BadRequest("Named range with name \"" + name + "\" already exists.");
                    Grid(book, named["range"] as JObject);
                    if (named["namedRangeId"] == null) named["namedRangeId"] = book.NewId().ToString();
                    book.NamedRanges.Add(named);
                    return Reply(kind, "namedRange", named);
                }
                case "deleteNamedRange":
                {
                    var named = book.NamedRanges.FirstOrDefault(n => (string)n["namedRangeId"] == (string)body["namedRangeId"]);
                    if (named == null) throw ApiException.BadRequest("No named range with id: " + body["namedRangeId"]);
                    named.Remove();
                    return new JObject();
                }
                case "updateCells":
                {
                    var (sheet, r0, r1, c0, c1) = Grid(book, body["range"] as JObject);
                    var rows = body["rows"] as JArray ?? new JArray();
                    ForEach(r0, r1, c0, c1, (r, c) =>
                        FieldMask.Apply(sheet.Cell(r, c), RowCell(rows, r - r0, c - c0), (string)body["fields"]));
                    return new JObject();
                }
                case "appendCells":
                {
                    Sheet sheet = book.SheetById(Int(body, "sheetId"));
                    var rows = body["rows"] as JArray ?? new JArray();
                    int first = sheet.RowCount;
                    while (first > 0 && sheet.Cells[first - 1].All(c => c == null || !c.HasValues)) first--;
                    int width = rows.Select(r => (r["values"] as JArray)?.Count ?? 0).DefaultIfEmpty(0).Max();
                    if (width > sheet.ColumnCount)
                        throw ApiException.BadRequest("The appended rows are wider than the sheet's " + sheet.ColumnCount + " columns.");
                    while (sheet.RowCount < first + rows.Count) sheet.AddRow(sheet.RowCount);
                    sheet.SyncGrid();
                    ForEach(first, first + rows.Count, 0, width, (r, c) =>
                        FieldMask.Apply(sheet.Cell(r, c), RowCell(rows, r - first, c), (string)body["fields"]));
                    return new JObject();
                }
                case "mergeCells":
                {
                    var range = body["range"] as JObject;
                    var (sheet, r0, r1, c0, c1) = Grid(book, range);
                    foreach (JObject merge in sheet.Merges)
                        if (Overlaps(merge, r0, r1, c0, c1))
                            throw ApiException.BadRequest("You can't merge cells that overlap an existing merge.");
                    string type = (string)body["mergeType"] ?? "MERGE_ALL";
                    if (type == "MERGE_ALL") sheet.Merges.Add(GridRange(sheet, r0, r1, c0, c1));
                    else if (type == "MERGE_COLUMNS") for (int c = c0; c < c1; c++) sheet.Merges.Add(GridRange(sheet, r0, r1, c, c + 1));
                    else if (type == "MERGE_ROWS") for (int r = r0; r < r1; r++) sheet.Merges.Add(GridRange(sheet, r, r + 1, c0, c1));
                    else throw ApiException.BadRequest("Invalid value at 'merge_type': " + type);
                    return new JObject();
                }
                case "unmergeCells":
                {
                    var (sheet, r0, r1, c0, c1) = Grid(book, body["range"] as JObject);
                    foreach (JObject merge in sheet.Merges.ToList())
                    {
                        if (!Overlaps(merge, r0, r1, c0, c1)) continue;
                        if ((int)merge["startRowIndex"] < r0 || (int)merge["endRowIndex"] > r1
                            || (int)merge["startColumnIndex"] < c0 || (int)merge["endColumnIndex"] > c1)
                            throw ApiException.BadRequest("The range must contain whole merged cells to unmerge them.");
                        merge.Remove();
                    }
                    return new JObject();
                }
                case "addChart":
                {
                    var chart = (JObject)Required<JObject>(body, "chart").DeepClone();
                    // A chart placed on a new sheet of its own through position.newSheet, or
                    // anchored only by a sheetId, is refused here. The Sheets service accepts both
                    // of these positions.
                    var anchor = chart.SelectToken("position.overlayPosition.anchorCell") as JObject
                                 ?? throw ApiException.BadRequest("The chart needs an overlay position.");
                    Sheet sheet = book.SheetById((int?)anchor["sheetId"] ?? 0);
                    foreach (JToken source in chart.SelectTokens("spec..sources[*]")) Grid(book, source as JObject);
                    chart["chartId"] = book.NewId();
                    sheet.Charts.Add(chart);
                    return Reply(kind, "chart", chart);
                }
                case "addConditionalFormatRule":
                {
                    var rule = (JObject)Required<JObject>(body, "rule").DeepClone();
                    var ranges = rule["ranges"] as JArray;
                    if (ranges == null || ranges.Count == 0) throw ApiException.BadRequest("The rule needs at least one range.");
                    Sheet sheet = null;
                    foreach (JToken range in ranges) sheet = Grid(book, range as JObject).sheet;
                    if (rule["booleanRule"] == null && rule["gradientRule"] == null)
                        throw ApiException.BadRequest("The rule needs a booleanRule or a gradientRule.");
                    int index = (int?)body["index"] ?? 0;
                    sheet.ConditionalFormats.Insert(Math.Max(0, Math.Min(index, sheet.ConditionalFormats.Count)), rule);
                    return new JObject();
                }
                case "setDataValidation":
                {
                    var (sheet, r0, r1, c0, c1) = Grid(book, body["range"] as JObject);
                    var rule = body["rule"] as JObject;
                    if (rule != null && rule.SelectToken("condition.type") == null)
                        throw ApiException.BadRequest("The validation rule needs a condition type.");
                    ForEach(r0, r1, c0, c1, (r, c) =>
                    {
                        if (rule == null) sheet.Cells[r][c]?.Remove("dataValidation");
                        else sheet.Cell(r, c)["dataValidation"] = rule.DeepClone();
                    });
                    return new JObject();
                }
                default:
                    // Request kinds that the Sheets service accepts but this stub does not model,
                    // such as findReplace, sortRange or addFilterView, end here as a bad request.
                    throw ApiException.BadRequest("Unknown or unsupported request kind: " + kind);
            }
        }

        /// <summary>Adds a sheet from its properties (title, sheetId, index, gridProperties…); a
        /// fixedId of 0 or more is used when the properties name none.</summary>
        public static Sheet AddSheet(Spreadsheet book, JObject given, int fixedId)
        {
            var properties = (JObject)given.DeepClone();
            int id = (int?)properties["sheetId"] ?? (fixedId >= 0 ? fixedId : book.NewId());
            string title = (string)properties["title"];
            for (int n = book.Sheets.Count + 1; title == null; n++)
                if (book.Sheets.All(s => s.Title != "Sheet" + n)) title = "Sheet" + n;
            EnsureFree(book, id, title);
            properties["sheetId"] = id;
            properties["title"] = title;
            properties["sheetType"] = "GRID";
            int rows = (int?)properties.SelectToken("gridProperties.rowCount") ?? DefaultRows;
            int columns = (int?)properties.SelectToken("gridProperties.columnCount") ?? DefaultColumns;
            var sheet = new Sheet(properties, rows, columns);
            Place(book, sheet, (int?)properties["index"] ?? book.Sheets.Count);
            return sheet;
        }

        private static Sheet DuplicateSheet(Spreadsheet book, JObject body)
        {
            Sheet source = book.SheetById(Int(body, "sourceSheetId"));
            Sheet copy = source.Clone();
            int id = (int?)body["newSheetId"] ?? book.NewId();
            string title = (string)body["newSheetName"];
            for (int n = 1; title == null; n++)
            {
                string candidate = "Copy of " + source.Title + (n > 1 ? " " + n : "");
                if (book.Sheets.All(s => s.Title != candidate)) title = candidate;
            }
            EnsureFree(book, id, title);
            copy.Properties["sheetId"] = id;
            copy.Properties["title"] = title;
            foreach (JToken range in copy.Merges) range["sheetId"] = id;
            foreach (JToken item in copy.Charts.Concat(copy.BandedRanges).Concat(copy.ConditionalFormats).ToList())
                foreach (JProperty p in item.SelectTokens("$..sheetId").Select(t => t.Parent).OfType<JProperty>().ToList())
                    if ((int)p.Value == source.Id) p.Value = id;
            foreach (JObject chart in copy.Charts) chart["chartId"] = book.NewId();
            foreach (JObject banded in copy.BandedRanges) banded["bandedRangeId"] = book.NewId();
            Place(book, copy, (int?)body["insertSheetIndex"] ?? book.Sheets.IndexOf(source) + 1);
            return copy;
        }

        // ----- helpers ---------------------------------------------------------

        /// <summary>Refuses a sheet id or title that another sheet of the spreadsheet has.</summary>
        private static void EnsureFree(Spreadsheet book, int? id, string title)
        {
            if (id != null && book.Sheets.Any(s => s.Id == id))
                throw ApiException.BadRequest("A sheet with the id " + id + " already exists.");
            if (title != null && book.Sheets.Any(s => s.Title == title))
                throw ApiException.BadRequest("A sheet with the name \"" + title + "\" already exists. Please enter another name.");
        }

        /// <summary>Puts the sheet at the index (kept within the tabs) and renumbers every tab.</summary>
        private static void Place(Spreadsheet book, Sheet sheet, int index)
        {
            book.Sheets.Insert(Math.Max(0, Math.Min(index, book.Sheets.Count)), sheet);
            book.Reindex();
        }

        private static JObject Reply(string kind, string key, JToken value)
        {
            return new JObject { [kind] = new JObject { [key] = value.DeepClone() } };
        }

        private static T Required<T>(JObject body, string key) where T : JToken
        {
            return body[key] as T ?? throw ApiException.BadRequest("Missing or invalid '" + key + "'.");
        }

        private static int Int(JObject body, string key)
        {
            var token = body[key];
            if (token == null || token.Type != JTokenType.Integer) throw ApiException.BadRequest("Missing or invalid '" + key + "'.");
            return (int)token;
        }

        private static bool Rows(string dimension)
        {
            if (dimension == "ROWS") return true;
            if (dimension == "COLUMNS") return false;
            throw ApiException.BadRequest("Invalid value at 'dimension': " + dimension);
        }

        /// <summary>A GridRange checked against its sheet's grid; a missing bound is the grid's edge.</summary>
        private static (Sheet sheet, int r0, int r1, int c0, int c1) Grid(Spreadsheet book, JObject range)
        {
            if (range == null) throw ApiException.BadRequest("Missing or invalid 'range'.");
            Sheet sheet = book.SheetById((int?)range["sheetId"] ?? 0);
            int r0 = (int?)range["startRowIndex"] ?? 0, r1 = (int?)range["endRowIndex"] ?? sheet.RowCount;
            int c0 = (int?)range["startColumnIndex"] ?? 0, c1 = (int?)range["endColumnIndex"] ?? sheet.ColumnCount;
            if (r0 < 0 || c0 < 0 || r1 < r0 || c1 < c0)
                throw ApiException.BadRequest("Invalid range: a start index must be at least 0 and not after its end index.");
            if (r1 > sheet.RowCount || c1 > sheet.ColumnCount)
                throw ApiException.BadRequest("Range (" + Spreadsheet.A1(sheet, r0, Math.Max(r1, r0 + 1), c0, Math.Max(c1, c0 + 1))
                    + ") exceeds grid limits. Max rows: " + sheet.RowCount + ", max columns: " + sheet.ColumnCount);
            return (sheet, r0, r1, c0, c1);
        }

        /// <summary>A DimensionRange checked against its sheet; an insert may start at the end.</summary>
        private static (Sheet sheet, bool rows, int start, int end) Dimension(Spreadsheet book, JObject range, bool insert)
        {
            Sheet sheet = book.SheetById(Int(range, "sheetId"));
            bool rows = Rows((string)range["dimension"]);
            int count = rows ? sheet.RowCount : sheet.ColumnCount;
            int start = (int?)range["startIndex"] ?? 0, end = (int?)range["endIndex"] ?? count;
            if (start < 0 || end <= start || (insert ? start > count : end > count))
                throw ApiException.BadRequest("Invalid dimension range " + start + ".." + end + " on a sheet with " + count
                    + (rows ? " rows." : " columns."));
            return (sheet, rows, start, end);
        }

        private static JObject GridRange(Sheet sheet, int r0, int r1, int c0, int c1)
        {
            return new JObject
            {
                ["sheetId"] = sheet.Id,
                ["startRowIndex"] = r0,
                ["endRowIndex"] = r1,
                ["startColumnIndex"] = c0,
                ["endColumnIndex"] = c1
            };
        }

        private static bool Overlaps(JObject range, int r0, int r1, int c0, int c1)
        {
            if (range == null) return false;
            return (int)range["startRowIndex"] < r1 && r0 < (int)range["endRowIndex"]
                && (int)range["startColumnIndex"] < c1 && c0 < (int)range["endColumnIndex"];
        }

        private static void ForEach(int r0, int r1, int c0, int c1, Action<int, int> action)
        {
            for (int r = r0; r < r1; r++)
                for (int c = c0; c < c1; c++)
                    action(r, c);
        }

        private static JObject RowCell(JArray rows, int r, int c)
        {
            var values = r < rows.Count ? rows[r]["values"] as JArray : null;
            return values != null && c < values.Count ? values[c] as JObject ?? new JObject() : new JObject();
        }

        private static void SetBorder(Sheet sheet, int r, int c, string side, JToken border)
        {
            if (border == null) return;
            FieldMask.Apply(sheet.Cell(r, c), new JObject { ["userEnteredFormat"] = new JObject { ["borders"] = new JObject { [side] = border } } },
                "userEnteredFormat.borders." + side);
        }

        private static void Insert(Sheet sheet, bool rows, int at)
        {
            if (rows)
            {
                sheet.AddRow(at);
                return;
            }
            sheet.ColumnMeta.Insert(at, new JObject());
            foreach (var row in sheet.Cells) row.Insert(at, null);
        }

        private static void Remove(Sheet sheet, bool rows, int at)
        {
            if (rows)
            {
                sheet.RowMeta.RemoveAt(at);
                sheet.Cells.RemoveAt(at);
                return;
            }
            sheet.ColumnMeta.RemoveAt(at);
            foreach (var row in sheet.Cells) row.RemoveAt(at);
        }

        private static void Move<T>(List<T> items, int start, int end, int at)
        {
            var moved = items.GetRange(start, end - start);
            items.RemoveRange(start, end - start);
            items.InsertRange(at, moved);
        }
    }
}
