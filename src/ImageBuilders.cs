using System.Collections.Generic;

namespace SheetsConnect
{
    /// <summary>Cell formulas for images and links, one per URL.</summary>
    public static class ImageBuilders
    {
        /// <summary>
        /// =IMAGE("url", mode) with mode 1 FIT (also for a blank or unknown mode), 2 FILL,
        /// 3 ORIGINAL, and 4 CUSTOM, which adds height and width in pixels.
        /// </summary>
        public static List<string> BuildImageFormulas(IList<string> urls, string mode, int height, int width)
        {
            string tail;
            switch ((mode ?? "").Trim().ToUpperInvariant())
            {
                case "FILL": tail = ", 2"; break;
                case "ORIGINAL": tail = ", 3"; break;
                case "CUSTOM": tail = ", 4, " + height + ", " + width; break;
                default: tail = ", 1"; break;
            }
            var formulas = new List<string>();
            if (urls != null)
                foreach (string url in urls)
                    formulas.Add("=IMAGE(" + Quote(url) + tail + ")");
            return formulas;
        }

        /// <summary>=HYPERLINK("url","label"); a blank label shows the URL itself.</summary>
        public static List<string> BuildLinkFormulas(IList<string> urls, string label)
        {
            var formulas = new List<string>();
            if (urls != null)
                foreach (string url in urls)
                    formulas.Add("=HYPERLINK(" + Quote(url) + "," + Quote(string.IsNullOrWhiteSpace(label) ? url : label) + ")");
            return formulas;
        }

        /// <summary>A formula string literal: quotes inside are doubled.</summary>
        private static string Quote(string text)
        {
            return "\"" + (text ?? "").Replace("\"", "\"\"") + "\"";
        }
    }
}
