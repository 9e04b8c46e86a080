using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SheetsConnect
{
    // batchUpdate JSON composition. A batchUpdate body is a requests array;
    // each builder emits a single request json or an array of them, so the
    // composite flattens them into one array.
    public static class ComposeBuilders
    {
        /// <summary>
        /// Assembles a list of request JSON strings into one JSON array string
        /// in input order. A json that is itself an array (a formatRow group)
        /// contributes its elements; null / blank entries are skipped. Returns
        /// "[]" when nothing remains.
        /// </summary>
        public static string AssembleRequestsArray(IList<string> requestJsons)
        {
            var requests = new JArray();
            if (requestJsons != null)
            {
                foreach (var s in requestJsons)
                {
                    // Blank entries are skipped here, so builders may pass null or empty strings
                    // for unused slots.
                    if (string.IsNullOrWhiteSpace(s)) continue;
                    // A request json is one object; a formatRow group is an array.
                    JToken parsed = JToken.Parse(s);
                    // Arrays are flattened one level only; an array nested inside a group is added
                    // as a single element.
                    if (parsed is JArray arr)
                    {
                        foreach (var child in arr) requests.Add(child);
                    }
                    else
                    {
                        requests.Add(parsed);
                    }
                }
            }
            // The output is compact JSON with no whitespace; an empty or all-blank input gives
            // "[]".
            return requests.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
