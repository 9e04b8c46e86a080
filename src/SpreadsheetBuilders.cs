using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SheetsConnect
{
    /// <summary>
    /// The create-spreadsheet body, and readers of the spreadsheet and values responses.
    /// </summary>
    public static class SpreadsheetBuilders
    {
        /// <summary>{"properties":{"title"},"sheets":[{"properties":{"title"}}…]}; a blank title
        /// and an empty name list are left out, so the service picks its defaults.</summary>
        public static string BuildSpreadsheetBody(string title, IList<string> sheetNames)
        {
            var body = new JObject();
            if (!string.IsNullOrWhiteSpace(title))
                body["properties"] = new JObject { ["title"] = title };
            if (sheetNames != null && sheetNames.Count > 0)
            {
                var sheets = new JArray();
                foreach (string name in sheetNames)
                    sheets.Add(new JObject { ["properties"] = new JObject { ["title"] = name } });
                body["sheets"] = sheets;
            }
            return body.ToString(Formatting.None);
        }

        public static string ParseSpreadsheetId(string json)
        {
            return (string)JObject.Parse(json)["spreadsheetId"] ?? "";
        }

        /// <summary>The title of each sheet, in order; index n matches ParseSheetIds' index n.</summary>
        public static List<string> ParseSheetNames(string json)
        {
            var names = new List<string>();
            foreach (JObject properties in SheetProperties(json))
                names.Add((string)properties["title"] ?? "");
            return names;
        }

        public static List<int> ParseSheetIds(string json)
        {
            var ids = new List<int>();
            foreach (JObject properties in SheetProperties(json))
                ids.Add((int?)properties["sheetId"] ?? 0);
            return ids;
        }

        /// <summary>values[][] as text (numbers and booleans in invariant form); empty when the
        /// response has no values, as for an empty range.</summary>
        public static List<List<string>> ParseValues(string json)
        {
            var rows = new List<List<string>>();
            if (!(JObject.Parse(json)["values"] is JArray values)) return rows;
            foreach (JToken line in values)
            {
                var row = new List<string>();
                if (line is JArray cells)
                    foreach (JToken cell in cells)
                        row.Add(cell is JValue value ? value.ToString(CultureInfo.InvariantCulture) : cell.ToString(Formatting.None));
                rows.Add(row);
            }
            return rows;
        }

        private static IEnumerable<JObject> SheetProperties(string json)
        {
            if (!(JObject.Parse(json)["sheets"] is JArray sheets)) yield break;
            foreach (JToken sheet in sheets)
                yield return sheet["properties"] as JObject ?? new JObject();
        }
    }
}
