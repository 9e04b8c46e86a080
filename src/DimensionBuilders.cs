using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SheetsConnect
{
    // Row / column / dimension request builders for the Sheets API batchUpdate:
    // insertDimension, deleteDimension, moveDimension, appendDimension,
    // updateDimensionProperties. All output uses lowercase camelCase field
    // names per the Sheets API spec.
    public static class DimensionBuilders
    {
        // ----- insertDimension -------------------------------------------

        /// <summary>Builds an insertDimension request for one (DimensionType,
        /// index-range) pair. InheritFromBefore, when given, sets whether the
        /// inserted rows / columns take their formatting from the row above
        /// (ROWS) or the column to the left (COLUMNS).</summary>
        public static string BuildInsertDimension(int sheetId, string dimension,
                                                   int startIndex, int endIndex,
                                                   bool? inheritFromBefore)
        {
            var payload = new JObject
            {
                ["range"] = SharedBatchBuilders.DimensionRange(sheetId, dimension, startIndex, endIndex)
            };
            if (inheritFromBefore.HasValue) payload["inheritFromBefore"] = inheritFromBefore.Value;
            return SharedBatchBuilders.Wrap("insertDimension", payload);
        }

        /// <summary>
        /// Batch form of <see cref="BuildInsertDimension"/>: emits one
        /// insertDimension per (start, end) index pair. Empty when both lists
        /// are null / empty.
        /// </summary>
        public static List<string> BuildInsertDimensions(int sheetId, string dimension,
                                                          IList<int> startIndices, IList<int> endIndices,
                                                          bool? inheritFromBefore)
        {
            var reqs = new List<string>();
            // The longer of the two lists sets the count, so one request is made for each slot of
            // either list.
            int n = Math.Max(startIndices?.Count ?? 0, endIndices?.Count ?? 0);
            for (int i = 0; i < n; i++)
            {
                // A missing start becomes 0 and a missing end becomes start + 1, so a start with
                // no end inserts exactly one row or column.
                int start = SharedBatchBuilders.At<int>(startIndices, i, 0);
                int end = SharedBatchBuilders.At<int>(endIndices, i, start + 1);
                reqs.Add(BuildInsertDimension(sheetId, dimension, start, end, inheritFromBefore));
            }
            return reqs;
        }

        /// <summary>
        /// Insert-or-append switch: with append set, emits a single
        /// appendDimension of the given length; otherwise the insertDimension
        /// list of <see cref="BuildInsertDimensions"/>.
        /// </summary>
        public static List<string> BuildInsertOrAppendDimension(int sheetId, string dimension,
                                                                 bool append,
                                                                 IList<int> startIndices, IList<int> endIndices,
                                                                 int length, bool? inheritFromBefore)
        {
            // With append set, the index lists and inheritFromBefore are ignored and only length
            // is used.
            if (append)
                return new List<string> { BuildAppendDimension(sheetId, dimension, length) };
            return BuildInsertDimensions(sheetId, dimension, startIndices, endIndices, inheritFromBefore);
        }

        // ----- deleteDimension -------------------------------------------

        /// <summary>Builds a deleteDimension request removing [StartIndex, EndIndex)
        /// along the chosen axis. Rows above / below shift to fill the gap.</summary>
        public static string BuildDeleteDimension(int sheetId, string dimension,
                                                   int startIndex, int endIndex)
        {
            var payload = new JObject
            {
                ["range"] = SharedBatchBuilders.DimensionRange(sheetId, dimension, startIndex, endIndex)
            };
            return SharedBatchBuilders.Wrap("deleteDimension", payload);
        }

        // ----- moveDimension ---------------------------------------------

        /// <summary>Builds a moveDimension request relocating [StartIndex,
        /// EndIndex) to DestinationIndex (0-based).</summary>
        public static string BuildMoveDimension(int sheetId, string dimension,
                                                 int startIndex, int endIndex,
                                                 int destinationIndex)
        {
            var payload = new JObject
            {
                ["source"] = SharedBatchBuilders.DimensionRange(sheetId, dimension, startIndex, endIndex),
                ["destinationIndex"] = destinationIndex
            };
            return SharedBatchBuilders.Wrap("moveDimension", payload);
        }

        // ----- appendDimension -------------------------------------------

        /// <summary>Builds an appendDimension request growing the grid by Length
        /// rows or columns beyond the existing trailing edge (ROWS when no
        /// dimension is given). Unlike insertDimension, this does not push
        /// existing content; it extends the bounds.</summary>
        public static string BuildAppendDimension(int sheetId, string dimension, int length)
        {
            var payload = new JObject
            {
                ["sheetId"] = sheetId,
                ["dimension"] = string.IsNullOrWhiteSpace(dimension) ? "ROWS" : dimension,
                ["length"] = length
            };
            return SharedBatchBuilders.Wrap("appendDimension", payload);
        }

        // ----- updateDimensionProperties ---------------------------------

        /// <summary>
        /// Builds an updateDimensionProperties request adjusting pixel size, visibility,
        /// or both for [StartIndex, EndIndex). A negative PixelSize or a null Hidden
        /// leaves that field out of the request. The fields mask is derived from the
        /// supplied inputs.
        /// </summary>
        public static string BuildUpdateDimensionProperties(int sheetId, string dimension,
                                                             int startIndex, int endIndex,
                                                             int pixelSize, bool? hidden)
        {
            var props = new JObject();
            var fieldParts = new List<string>();
            // A pixelSize of 0 is still sent; only negative values leave it out.
            if (pixelSize >= 0) { props["pixelSize"] = pixelSize; fieldParts.Add("pixelSize"); }
            if (hidden.HasValue) { props["hiddenByUser"] = hidden.Value; fieldParts.Add("hiddenByUser"); }

            var payload = new JObject
            {
                ["range"] = SharedBatchBuilders.DimensionRange(sheetId, dimension, startIndex, endIndex),
                ["properties"] = props,
                ["fields"] = SharedBatchBuilders.JoinFields(fieldParts)
            };
            return SharedBatchBuilders.Wrap("updateDimensionProperties", payload);
        }
    }
}
