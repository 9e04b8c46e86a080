using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SheetsConnect
{
    /// <summary>
    /// Helpers for chaining Sheets v4 batchUpdate requests across Grasshopper
    /// components. Chain() places a component's "Incoming Requests" ahead of its
    /// own requests, so each output carries the whole upstream list forward.
    ///
    /// ExtractRanges scans request JSON for the grid ranges it references.
    /// </summary>
    public static class ChainBuilders
    {
        /// <summary>Every request type whose payload carries a Sheets GridRange.</summary>
        private static readonly string[][] RangePaths =
        {
            new[] { "repeatCell", "range" },
            new[] { "updateCells", "range" },
            new[] { "updateBorders", "range" },
            new[] { "mergeCells", "range" },
            new[] { "unmergeCells", "range" },
            new[] { "setDataValidation", "range" },
            new[] { "addBanding", "bandedRange", "range" },
            new[] { "addNamedRange", "namedRange", "range" }
        };

        /// <summary>Parsed grid range (zero-based, exclusive end).</summary>
        public sealed class Range
        {
            public int SheetId;
            public int StartRow;
            public int EndRow;
            public int StartColumn;
            public int EndColumn;
        }

        /// <summary>
        /// Walks each request item and collects every grid range whose four indices are
        /// all specified; ranges with a missing index are skipped rather than defaulted
        /// to 0. When an item omits sheetId (or it is not an integer), the range carries 0.
        ///
        /// Items that are not parseable JSON are skipped; each string may also hold a
        /// JSON array of requests.
        /// </summary>
        public static List<Range> ExtractRanges(IList<string> requestJsons)
        {
            var ranges = new List<Range>();
            if (requestJsons == null) return ranges;
            foreach (string json in requestJsons)
            {
                if (string.IsNullOrWhiteSpace(json)) continue;
                JToken parsed;
                // Malformed JSON is skipped on purpose, so one bad upstream item does not fail the
                // whole extraction.
                try { parsed = JToken.Parse(json); }
                catch { continue; }

                // One string may hold a single request or an array of them; array entries that are
                // not objects are ignored.
                var array = parsed as JArray;
                if (array != null)
                    foreach (JToken item in array)
                        CollectFromRequest(item as JObject, ranges);
                else
                    CollectFromRequest(parsed as JObject, ranges);
            }
            return ranges;
        }

        private static void CollectFromRequest(JObject request, List<Range> ranges)
        {
            if (request == null) return;

            foreach (var path in RangePaths)
            {
                JToken node = request;
                foreach (string key in path)
                {
                    // Stops at the first missing key; a path that ends on a non-object yields no
                    // range.
                    node = node?[key];
                    if (node == null) break;
                }
                var gr = node as JObject;
                if (gr != null) AddDistinct(ranges, ToRange(gr));
            }

            // addConditionalFormatRule carries a `ranges` array.
            var rule = request["addConditionalFormatRule"]?["rule"]?["ranges"] as JArray;
            if (rule != null)
                foreach (JToken t in rule)
                {
                    var gr = t as JObject;
                    if (gr != null) AddDistinct(ranges, ToRange(gr));
                }
        }

        private static Range ToRange(JObject gr)
        {
            var startRow = gr["startRowIndex"];
            var endRow = gr["endRowIndex"];
            var startCol = gr["startColumnIndex"];
            var endCol = gr["endColumnIndex"];
            // Sheets leaves out unbounded indices; treating them as 0 would produce empty or wrong
            // ranges, so those ranges are dropped.
            if (startRow == null || endRow == null || startCol == null || endCol == null)
                return null;                       // missing index — skip, never default to 0
            return new Range
            {
                SheetId = gr["sheetId"] != null && gr["sheetId"].Type == JTokenType.Integer ? (int)gr["sheetId"] : 0,
                StartRow = (int)startRow,
                EndRow = (int)endRow,
                StartColumn = (int)startCol,
                EndColumn = (int)endCol
            };
        }

        private static void AddDistinct(List<Range> ranges, Range r)
        {
            if (r == null) return;
            // Duplicates are compared field by field, keeping first-seen order. This is quadratic
            // in the number of ranges, which is fine for request-sized lists.
            foreach (var x in ranges)
                if (x.SheetId == r.SheetId && x.StartRow == r.StartRow && x.EndRow == r.EndRow &&
                    x.StartColumn == r.StartColumn && x.EndColumn == r.EndColumn)
                    return;
            ranges.Add(r);
        }

        /// <summary>
        /// Incoming request JSONs first, then appended ones — the canonical
        /// "Incoming Requests" + own-JSON order every chainable component outputs.
        /// Blank strings and nulls among the incoming requests are skipped.
        /// </summary>
        public static List<string> Chain(IList<string> incoming, IList<string> appended)
        {
            var list = new List<string>();
            if (incoming != null)
                foreach (string r in incoming)
                    if (!string.IsNullOrWhiteSpace(r)) list.Add(r);
            if (appended != null)
                list.AddRange(appended);
            return list;
        }

        /// <summary>Splits ranges into five parallel integer lists (zero-based, exclusive end).</summary>
        public static void Split(IList<Range> ranges,
                                 out List<int> sheetIds, out List<int> startRows, out List<int> endRows,
                                 out List<int> startColumns, out List<int> endColumns)
        {
            // The lists are always created before the null check, so callers get empty lists
            // rather than null.
            sheetIds = new List<int>();
            startRows = new List<int>();
            endRows = new List<int>();
            startColumns = new List<int>();
            endColumns = new List<int>();
            if (ranges == null) return;
            foreach (var r in ranges)
            {
                sheetIds.Add(r.SheetId);
                startRows.Add(r.StartRow);
                endRows.Add(r.EndRow);
                startColumns.Add(r.StartColumn);
                endColumns.Add(r.EndColumn);
            }
        }
    }
}
