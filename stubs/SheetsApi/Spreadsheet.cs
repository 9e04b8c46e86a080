// Stand-in for the Google Sheets v4 service: the spreadsheets it keeps in memory, A1 ranges and the
// values endpoints. Formulas are not evaluated (a formula engine would outgrow every caller): every
// render option gives a formula cell's text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace SheetsApi
{
    public class Sheet
    {
        public JObject Properties;
        public JArray Merges = new JArray(), Charts = new JArray(), BandedRanges = new JArray(), ConditionalFormats = new JArray();
        /// <summary>Cell data by [row][column]; null is an empty cell.</summary>
        public List<List<JObject>> Cells = new List<List<JObject>>();
        public List<JObject> RowMeta = new List<JObject>(), ColumnMeta = new List<JObject>();

        public int Id => (int)Properties["sheetId"];
        public string Title => (string)Properties["title"];
        public int RowCount => RowMeta.Count;
        public int ColumnCount => ColumnMeta.Count;

        public Sheet(JObject properties, int rows, int columns)
        {
            Properties = properties;
            for (int c = 0; c < columns; c++) ColumnMeta.Add(new JObject());
            for (int r = 0; r < rows; r++) AddRow(r);
            SyncGrid();
        }

        private Sheet() { }

        public void AddRow(int at)
        {
            RowMeta.Insert(at, new JObject());
            Cells.Insert(at, Enumerable.Repeat((JObject)null, ColumnCount).ToList());
        }

        /// <summary>The stored cell, created when absent.</summary>
        public JObject Cell(int row, int column)
        {
            return Cells[row][column] ?? (Cells[row][column] = new JObject());
        }

        public void SyncGrid()
        {
            Properties["gridProperties"] = new JObject { ["rowCount"] = RowCount, ["columnCount"] = ColumnCount };
        }

        public JObject Resource()
        {
            var resource = new JObject { ["properties"] = Properties.DeepClone() };
            if (Merges.Count > 0) resource["merges"] = Merges.DeepClone();
            if (ConditionalFormats.Count > 0) resource["conditionalFormats"] = ConditionalFormats.DeepClone();
            if (Charts.Count > 0) resource["charts"] = Charts.DeepClone();
            if (BandedRanges.Count > 0) resource["bandedRanges"] = BandedRanges.DeepClone();
            return resource;
        }

        public Sheet Clone()
        {
            return new Sheet
            {
                Properties = (JObject)Properties.DeepClone(),
                Merges = (JArray)Merges.DeepClone(),
                Charts = (JArray)Charts.DeepClone(),
                BandedRanges = (JArray)BandedRanges.DeepClone(),
                ConditionalFormats = (JArray)ConditionalFormats.DeepClone(),
                Cells = Cells.Select(row => row.Select(c => (JObject)c?.DeepClone()).ToList()).ToList(),
                RowMeta = RowMeta.Select(m => (JObject)m.DeepClone()).ToList(),
                ColumnMeta = ColumnMeta.Select(m => (JObject)m.DeepClone()).ToList()
            };
        }
    }

    public class Spreadsheet
    {
        private static readonly Random Ids = new Random();

        public string Id;
        public JObject Properties;
        public List<Sheet> Sheets = new List<Sheet>();
        public JArray NamedRanges = new JArray();

        /// <summary>A new spreadsheet from a create body: its title and sheets, or one Sheet1.</summary>
        public Spreadsheet(JObject body)
        {
            Id = Guid.NewGuid().ToString("N") + Ids.Next(100000, 999999);
            Properties = new JObject
            {
                ["title"] = "Untitled spreadsheet",
                ["locale"] = "en_US",
                ["autoRecalc"] = "ON_CHANGE",
                ["timeZone"] = "Etc/GMT"
            };
            if (body["properties"] is JObject given) Properties.Merge(given);
            var sheets = body["sheets"] as JArray;
            if (sheets == null || sheets.Count == 0) sheets = new JArray(new JObject());
            foreach (JToken sheet in sheets)
                Requests.AddSheet(this, sheet["properties"] as JObject ?? new JObject(), Sheets.Count == 0 ? 0 : -1);
        }

        private Spreadsheet() { }

        public Spreadsheet Clone()
        {
            return new Spreadsheet
            {
                Id = Id,
                Properties = (JObject)Properties.DeepClone(),
                Sheets = Sheets.Select(s => s.Clone()).ToList(),
                NamedRanges = (JArray)NamedRanges.DeepClone()
            };
        }

        public JObject Resource()
        {
            var resource = new JObject
            {
                ["spreadsheetId"] = Id,
                ["properties"] = Properties.DeepClone(),
                ["sheets"] = new JArray(Sheets.Select(s => s.Resource()))
            };
            if (NamedRanges.Count > 0) resource["namedRanges"] = NamedRanges.DeepClone();
            return resource;
        }

        /// <summary>A positive id not yet used by any sheet, named range, chart or banding.</summary>
        public int NewId()
        {
            string known = Resource().ToString();
            while (true)
            {
                int id = Ids.Next(1, int.MaxValue);
                if (!known.Contains(id.ToString(CultureInfo.InvariantCulture))) return id;
            }
        }

        public Sheet SheetById(int id)
        {
            return Sheets.FirstOrDefault(s => s.Id == id) ?? throw ApiException.BadRequest("No grid with id: " + id);
        }

        public void Reindex()
        {
            for (int i = 0; i < Sheets.Count; i++) Sheets[i].Properties["index"] = i;
        }

        // ----- A1 ranges ---------------------------------------------------

        private static readonly Regex Endpoint = new Regex(@"^([A-Za-z]*)([0-9]*)$");

        /// <summary>
        /// "Sheet1!A1:C3", "'My Sheet'!B2:D", "Sheet1" (the whole sheet) or a bare "A1:B2" (the
        /// first sheet), as zero-based rows and columns with exclusive ends.
        /// </summary>
        public (Sheet sheet, int r0, int r1, int c0, int c1) ParseA1(string text)
        {
            string sheetPart = null, cells = text;
            int bang = text.LastIndexOf('!');
            if (bang >= 0)
            {
                sheetPart = text.Substring(0, bang);
                cells = text.Substring(bang + 1);
                if (sheetPart.Length >= 2 && sheetPart.StartsWith("'") && sheetPart.EndsWith("'"))
                    sheetPart = sheetPart.Substring(1, sheetPart.Length - 2).Replace("''", "'");
            }
            else if (Sheets.Any(s => s.Title == text))
            {
                sheetPart = text;
                cells = "";
            }

            // A text with no '!' that is no sheet title is parsed as cells, so a named range's
            // name is never looked up in NamedRanges here, whereas the Sheets API accepts a named
            // range wherever it takes an A1 range.
            Sheet sheet = sheetPart == null ? Sheets[0] : Sheets.FirstOrDefault(s => s.Title == sheetPart);
            if (sheet == null) throw ApiException.BadRequest("Unable to parse range: " + text);
            int r0 = 0, r1 = sheet.RowCount, c0 = 0, c1 = sheet.ColumnCount;
            if (cells.Length > 0)
            {
                string[] ends = cells.Split(':');
                var from = Endpoint.Match(ends[0]);
                var to = Endpoint.Match(ends[ends.Length - 1]);
                if (ends.Length > 2 || !from.Success || !to.Success || ends[0].Length == 0 || ends[ends.Length - 1].Length == 0)
                    throw ApiException.BadRequest("Unable to parse range: " + text);
                if (from.Groups[1].Length > 0) c0 = ColumnIndex(from.Groups[1].Value);
                if (from.Groups[2].Length > 0) r0 = int.Parse(from.Groups[2].Value) - 1;
                if (to.Groups[1].Length > 0) c1 = ColumnIndex(to.Groups[1].Value) + 1;
                if (to.Groups[2].Length > 0) r1 = int.Parse(to.Groups[2].Value);
                if (r0 < 0 || r1 <= r0 || c1 <= c0)
                    throw ApiException.BadRequest("Unable to parse range: " + text);
            }
            if (r1 > sheet.RowCount || c1 > sheet.ColumnCount)
                throw ApiException.BadRequest("Range (" + A1(sheet, r0, r1, c0, c1) + ") exceeds grid limits. Max rows: "
                    + sheet.RowCount + ", max columns: " + sheet.ColumnCount);
            return (sheet, r0, r1, c0, c1);
        }

        private static int ColumnIndex(string letters)
        {
            int index = 0;
            foreach (char ch in letters.ToUpperInvariant()) index = index * 26 + (ch - 'A' + 1);
            return index - 1;
        }

        private static string ColumnName(int index)
        {
            string name = "";
            for (index++; index > 0; index = (index - 1) / 26) name = (char)('A' + (index - 1) % 26) + name;
            return name;
        }

        public static string A1(Sheet sheet, int r0, int r1, int c0, int c1)
        {
            string title = Regex.IsMatch(sheet.Title, "^[A-Za-z0-9_]+$") ? sheet.Title : "'" + sheet.Title.Replace("'", "''") + "'";
            return title + "!" + ColumnName(c0) + (r0 + 1) + ":" + ColumnName(c1 - 1) + r1;
        }

        // ----- values --------------------------------------------------------

        /// <summary>A cell's value as the render option shows it; null for an empty cell.</summary>
        private static JToken Render(JObject cell, string option)
        {
            var value = cell?["userEnteredValue"] as JObject;
            if (value == null) return null;
            if (value["formulaValue"] != null) return (string)value["formulaValue"];
            if (value["numberValue"] != null)
                return option == "FORMATTED_VALUE" ? ((double)value["numberValue"]).ToString(CultureInfo.InvariantCulture) : value["numberValue"].DeepClone();
            if (value["boolValue"] != null)
                return option == "FORMATTED_VALUE" ? ((bool)value["boolValue"] ? "TRUE" : "FALSE") : value["boolValue"].DeepClone();
            string text = (string)value["stringValue"];
            return string.IsNullOrEmpty(text) ? null : (JToken)text;
        }

        public JObject GetValues(string range, string majorDimension, string renderOption)
        {
            majorDimension = majorDimension ?? "ROWS";
            renderOption = renderOption ?? "FORMATTED_VALUE";
            if (majorDimension != "ROWS" && majorDimension != "COLUMNS")
                throw ApiException.BadRequest("Invalid value at 'major_dimension': " + majorDimension);
            if (renderOption != "FORMATTED_VALUE" && renderOption != "UNFORMATTED_VALUE" && renderOption != "FORMULA")
                throw ApiException.BadRequest("Invalid value at 'value_render_option': " + renderOption);

            var (sheet, r0, r1, c0, c1) = ParseA1(range);
            bool rows = majorDimension == "ROWS";
            var lines = new List<List<JToken>>();
            for (int i = 0; i < (rows ? r1 - r0 : c1 - c0); i++)
            {
                var line = new List<JToken>();
                for (int j = 0; j < (rows ? c1 - c0 : r1 - r0); j++)
                    line.Add(rows ? Render(sheet.Cells[r0 + i][c0 + j], renderOption) : Render(sheet.Cells[r0 + j][c0 + i], renderOption));
                // Trailing empty cells, and then trailing empty lines, are left out.
                while (line.Count > 0 && line[line.Count - 1] == null) line.RemoveAt(line.Count - 1);
                lines.Add(line);
            }
            while (lines.Count > 0 && lines[lines.Count - 1].Count == 0) lines.RemoveAt(lines.Count - 1);

            var result = new JObject { ["range"] = A1(sheet, r0, r1, c0, c1), ["majorDimension"] = majorDimension };
            if (lines.Count > 0)
                result["values"] = new JArray(lines.Select(l => new JArray(l.Select(v => v ?? ""))));
            return result;
        }

        /// <summary>Blanks the values in the range; formats, notes and validation stay.</summary>
        public JObject ClearValues(string range)
        {
            var (sheet, r0, r1, c0, c1) = ParseA1(range);
            for (int r = r0; r < r1; r++)
                for (int c = c0; c < c1; c++)
                    sheet.Cells[r][c]?.Remove("userEnteredValue");
            return new JObject { ["spreadsheetId"] = Id, ["clearedRange"] = A1(sheet, r0, r1, c0, c1) };
        }
    }

    /// <summary>Field masks: comma-separated dotted paths through objects and arrays.</summary>
    public static class FieldMask
    {
        private static IEnumerable<string[]> Paths(string fields)
        {
            return fields.Split(',').Select(f => f.Trim()).Where(f => f.Length > 0).Select(f => f.Split('.'));
        }

        /// <summary>Only the masked parts of the resource; all of it for a blank mask.</summary>
        public static JObject Trim(JObject resource, string fields)
        {
            // Masks are only split on commas and dots, so the parenthesized sub-selections the
            // Google APIs accept, such as sheets(properties(title)), match no key and give an
            // empty object, and an unknown field is skipped where the real service answers 400.
            if (string.IsNullOrWhiteSpace(fields) || fields.Trim() == "*") return resource;
            JToken result = new JObject();
            foreach (string[] path in Paths(fields)) result = Pick(resource, path, 0, result);
            return (JObject)result;
        }

        private static JToken Pick(JToken source, string[] path, int at, JToken picked)
        {
            if (at == path.Length) return source.DeepClone();
            if (source is JArray array)
            {
                var result = picked as JArray ?? new JArray();
                for (int i = 0; i < array.Count; i++)
                {
                    JToken item = Pick(array[i], path, at, i < result.Count ? result[i] : null);
                    if (i < result.Count) result[i] = item; else result.Add(item);
                }
                return result;
            }
            if (source is JObject obj)
            {
                var result = picked as JObject ?? new JObject();
                if (obj[path[at]] != null) result[path[at]] = Pick(obj[path[at]], path, at + 1, result[path[at]]);
                return result;
            }
            return picked ?? new JObject();
        }

        /// <summary>Copies each masked path from the source onto the target; a path the source
        /// lacks is removed from the target. "*" replaces everything.</summary>
        public static void Apply(JObject target, JObject source, string fields)
        {
            foreach (string[] path in Paths(fields ?? ""))
            {
                if (path.Length == 1 && path[0] == "*")
                {
                    target.RemoveAll();
                    foreach (var property in source.Properties()) target[property.Name] = property.Value.DeepClone();
                    continue;
                }
                JToken from = source;
                foreach (string key in path) from = (from as JObject)?[key];
                JObject to = target;
                for (int i = 0; i < path.Length - 1; i++)
                {
                    if (!(to[path[i]] is JObject next))
                    {
                        if (from == null) { to = null; break; }
                        to[path[i]] = next = new JObject();
                    }
                    to = next;
                }
                if (to == null) continue;
                if (from == null) to.Remove(path[path.Length - 1]);
                else to[path[path.Length - 1]] = from.DeepClone();
            }
        }
    }
}
