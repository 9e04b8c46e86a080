/*
 * Builds addNamedRange request strings, one for each name, and deleteNamedRange request strings,
 * one for each id. Each result is a list of compact JSON requests. All index lists are read
 * through the shared parallel-list rule.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SheetsConnect
{
    /// <summary>Named range requests: addNamedRange and deleteNamedRange.</summary>
    public static class RangeBuilders
    {
        /// <summary>One addNamedRange per name; the range lists follow the parallel-list rule.
        /// The range is a full GridRange, so a later component can chain from it.</summary>
        public static List<string> BuildAddNamedRanges(IList<string> names, IList<int> sheetIds,
                                                       IList<int> startRows, IList<int> endRows,
                                                       IList<int> startColumns, IList<int> endColumns)
        {
            var requests = new List<string>();
            // The name list sets the count. A null name list gives no requests.
            if (names == null) return requests;
            for (int i = 0; i < names.Count; i++)
            {
                // A null name becomes an empty name. With startRows [2] and no end rows, item 1
                // reuses start 2 and gets end 3, so it covers one row.
                var namedRange = new JObject
                {
                    ["name"] = names[i] ?? "",
                    ["range"] = SharedBatchBuilders.GridRange(
                        SharedBatchBuilders.At(sheetIds, i, 0),
                        SharedBatchBuilders.At(startRows, i, 0), SharedBatchBuilders.EndAt(endRows, startRows, i),
                        SharedBatchBuilders.At(startColumns, i, 0), SharedBatchBuilders.EndAt(endColumns, startColumns, i))
                };
                requests.Add(SharedBatchBuilders.Wrap("addNamedRange", new JObject { ["namedRange"] = namedRange }));
            }
            return requests;
        }

        public static List<string> BuildDeleteNamedRanges(IList<string> namedRangeIds)
        {
            var requests = new List<string>();
            if (namedRangeIds == null) return requests;
            foreach (string id in namedRangeIds)
                requests.Add(SharedBatchBuilders.Wrap("deleteNamedRange", new JObject { ["namedRangeId"] = id ?? "" }));
            return requests;
        }
    }
}
