/*
 * Builds "=" + trimmed name + comma-joined arguments; " SUM " with [A1, null, B2] gives
 * =SUM(A1,,B2).
 */
using System.Collections.Generic;
using System.Linq;

namespace SheetsConnect
{
    public static class FormulaBuilders
    {
        public static string BuildFormula(string function, IList<string> arguments)
        {
            string fn = (function ?? "").Trim();
            string args = arguments != null
                ? string.Join(",", arguments.Select(arg => arg ?? ""))
                : "";
            return "=" + fn + "(" + args + ")";
        }
    }
}
