using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SheetsConnect
{
    /// <summary>
    /// Pieces every request builder shares: grid and dimension ranges, the one-request wrapper,
    /// the parallel-list rule, fields masks and colours.
    /// </summary>
    public static class SharedBatchBuilders
    {
        /// <summary>
        /// A Sheets GridRange (zero-based, exclusive ends). All five keys are written, zeros
        /// included, so ChainBuilders can read every index back.
        /// </summary>
        public static JObject GridRange(int sheetId, int startRow, int endRow, int startColumn, int endColumn)
        {
            return new JObject
            {
                ["sheetId"] = sheetId,
                ["startRowIndex"] = startRow,
                ["endRowIndex"] = endRow,
                ["startColumnIndex"] = startColumn,
                ["endColumnIndex"] = endColumn
            };
        }

        /// <summary>A Sheets DimensionRange: ROWS or COLUMNS from startIndex up to endIndex.</summary>
        public static JObject DimensionRange(int sheetId, string dimension, int startIndex, int endIndex)
        {
            return new JObject
            {
                ["sheetId"] = sheetId,
                ["dimension"] = dimension,
                ["startIndex"] = startIndex,
                ["endIndex"] = endIndex
            };
        }

        /// <summary>One batchUpdate request, {"kind": body}, as compact JSON.</summary>
        public static string Wrap(string kind, JObject body)
        {
            return new JObject { [kind] = body }.ToString(Formatting.None);
        }

        /// <summary>
        /// The parallel-list rule: the item at index when present; the last item when the list is
        /// shorter; the fallback only for a null or empty list.
        /// </summary>
        public static T At<T>(IList<T> list, int index, T fallback)
        {
            if (list == null || list.Count == 0) return fallback;
            return index < list.Count ? list[index] : list[list.Count - 1];
        }

        /// <summary>An exclusive end index by the parallel-list rule; with no end list, the start at
        /// that index + 1, so each start alone makes a one-row or one-column range.</summary>
        public static int EndAt(IList<int> ends, IList<int> starts, int index)
        {
            return At(ends, index, At(starts, index, 0) + 1);
        }

        /// <summary>A fields mask: the field paths joined by commas.</summary>
        public static string JoinFields(IEnumerable<string> fields)
        {
            return string.Join(",", fields);
        }

        /// <summary>
        /// A Sheets colour (red, green, blue from 0 to 1) from "#RRGGBB", "#RGB" or "R,G,B"
        /// (0 to 255 each). Blank or unreadable text gives black; the result is never null.
        /// </summary>
        public static JObject ParseColor(string text)
        {
            int r = 0, g = 0, b = 0;
            string s = (text ?? "").Trim();
            if (s.Contains(","))
            {
                string[] parts = s.Split(',');
                if (parts.Length != 3
                    || !int.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out r)
                    || !int.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out g)
                    || !int.TryParse(parts[2].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out b))
                    r = g = b = 0;
            }
            else
            {
                string hex = s.TrimStart('#');
                if (hex.Length == 3)
                    hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
                int rgb;
                if (hex.Length == 6 && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
                {
                    r = (rgb >> 16) & 0xFF;
                    g = (rgb >> 8) & 0xFF;
                    b = rgb & 0xFF;
                }
            }
            return new JObject
            {
                ["red"] = Channel(r),
                ["green"] = Channel(g),
                ["blue"] = Channel(b)
            };
        }

        /// <summary>Null for blank text, else ParseColor.</summary>
        public static JObject OptColor(string text)
        {
            return string.IsNullOrWhiteSpace(text) ? null : ParseColor(text);
        }

        private static double Channel(int value)
        {
            return Math.Max(0, Math.Min(255, value)) / 255.0;
        }
    }
}
