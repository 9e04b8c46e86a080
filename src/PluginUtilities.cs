namespace SheetsConnect
{
    /// <summary>
    /// Toolbar tab and group names. The canvas sorts groups by name, and a leading space sorts
    /// first, so the groups keep the order of the letters in their constant names while the spaces
    /// stay invisible on the toolbar.
    /// </summary>
    public static class PluginUtilities
    {
        public const string TabName = "Sheets Connect";

        public const string CategoryAAAuth = "        Auth";
        public const string CategoryABSpreadsheet = "       Spreadsheet";
        public const string CategoryACSheet = "      Sheet";
        public const string CategoryAEStructure = "     Structure";
        public const string CategoryAFFormat = "    Format";
        public const string CategoryAGCells = "   Cells";
        public const string CategoryAICompose = "  Compose";
        public const string CategoryAJInsert = " Insert";
        public const string CategoryZYPresets = "Presets";
    }
}
