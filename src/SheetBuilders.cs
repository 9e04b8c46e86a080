/*
 * Builds request strings for adding, deleting and duplicating sheets and for changing sheet or
 * spreadsheet properties. Each optional value is written only when it is given. Index lists fall
 * back to -1 when they are missing, and a negative value means the key is left out. The two update
 * methods list in fields exactly the properties they wrote.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SheetsConnect
{
    /// <summary>
    /// Sheet and spreadsheet property requests: addSheet, deleteSheet, duplicateSheet,
    /// updateSheetProperties and updateSpreadsheetProperties. A property left blank, at -1 or null
    /// is left out, so the service assigns it or leaves it as it is.
    /// </summary>
    public static class SheetBuilders
    {
        /// <summary>One addSheet per title; the other lists follow the parallel-list rule.</summary>
        public static List<string> BuildAddSheets(IList<string> titles, IList<int> sheetIds,
                                                  IList<int> indexes, IList<string> tabColors)
        {
            var requests = new List<string>();
            // The title list sets the count. A null title list gives no requests.
            if (titles == null) return requests;
            for (int i = 0; i < titles.Count; i++)
            {
                var properties = new JObject { ["title"] = titles[i] ?? "" };
                // The fallback -1 is what keeps sheetId and index out of the request when their
                // lists are null or empty. A value of 0 is still written.
                int sheetId = SharedBatchBuilders.At(sheetIds, i, -1);
                int index = SharedBatchBuilders.At(indexes, i, -1);
                // A blank colour leaves tabColor out. Text like #F00 becomes red 1, green 0, blue
                // 0.
                JObject tabColor = SharedBatchBuilders.OptColor(SharedBatchBuilders.At(tabColors, i, ""));
                if (sheetId >= 0) properties["sheetId"] = sheetId;
                if (index >= 0) properties["index"] = index;
                if (tabColor != null) properties["tabColor"] = tabColor;
                requests.Add(SharedBatchBuilders.Wrap("addSheet", new JObject { ["properties"] = properties }));
            }
            return requests;
        }

        public static string BuildDeleteSheet(int sheetId)
        {
            return SharedBatchBuilders.Wrap("deleteSheet", new JObject { ["sheetId"] = sheetId });
        }

        /// <summary>One duplicateSheet of the source per new name (a blank name lets the service
        /// name it); index and new id follow the parallel-list rule.</summary>
        public static List<string> BuildDuplicateSheets(int sourceSheetId, IList<string> newNames,
                                                        IList<int> insertIndexes, IList<int> newSheetIds)
        {
            var requests = new List<string>();
            if (newNames == null) return requests;
            for (int i = 0; i < newNames.Count; i++)
            {
                // The same source id is used in every request. Only the placement, the new id and
                // the name vary by position.
                var body = new JObject { ["sourceSheetId"] = sourceSheetId };
                int index = SharedBatchBuilders.At(insertIndexes, i, -1);
                int newSheetId = SharedBatchBuilders.At(newSheetIds, i, -1);
                if (index >= 0) body["insertSheetIndex"] = index;
                if (newSheetId >= 0) body["newSheetId"] = newSheetId;
                // A blank name leaves newSheetName out. Non-blank names are written unchanged,
                // without trimming.
                if (!string.IsNullOrWhiteSpace(newNames[i])) body["newSheetName"] = newNames[i];
                requests.Add(SharedBatchBuilders.Wrap("duplicateSheet", body));
            }
            return requests;
        }

        /// <summary>
        /// An index below 0, a null hidden or a blank title or colour leaves that property
        /// unchanged.
        /// </summary>
        public static string BuildUpdateSheetProperties(int sheetId, string title, int index,
                                                        bool? hidden, string tabColor)
        {
            // sheetId is written to select the sheet, but it is never added to fields.
            var properties = new JObject { ["sheetId"] = sheetId };
            var fields = new List<string>();
            if (!string.IsNullOrWhiteSpace(title)) { properties["title"] = title; fields.Add("title"); }
            if (index >= 0) { properties["index"] = index; fields.Add("index"); }
            // hidden false is still sent, because only a null value is skipped.
            if (hidden.HasValue) { properties["hidden"] = hidden.Value; fields.Add("hidden"); }
            JObject color = SharedBatchBuilders.OptColor(tabColor);
            if (color != null) { properties["tabColor"] = color; fields.Add("tabColor"); }
            // For example, title "Data" with hidden false gives fields "title,hidden". With
            // nothing given, fields is an empty string.
            return SharedBatchBuilders.Wrap("updateSheetProperties", new JObject
            {
                ["properties"] = properties,
                ["fields"] = SharedBatchBuilders.JoinFields(fields)
            });
        }

        public static string BuildUpdateSpreadsheetProperties(string title, string locale, string timeZone)
        {
            // No sheet id is needed here, because these properties belong to the whole
            // spreadsheet.
            var properties = new JObject();
            var fields = new List<string>();
            if (!string.IsNullOrWhiteSpace(title)) { properties["title"] = title; fields.Add("title"); }
            if (!string.IsNullOrWhiteSpace(locale)) { properties["locale"] = locale; fields.Add("locale"); }
            if (!string.IsNullOrWhiteSpace(timeZone)) { properties["timeZone"] = timeZone; fields.Add("timeZone"); }
            // Fields are joined in the order title, locale, timeZone, and only the non-blank ones
            // are included.
            return SharedBatchBuilders.Wrap("updateSpreadsheetProperties", new JObject
            {
                ["properties"] = properties,
                ["fields"] = SharedBatchBuilders.JoinFields(fields)
            });
        }
    }
}
