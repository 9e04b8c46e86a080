using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SheetsConnect
{
    // Chart + conditional-formatting + data-validation request JSON builders
    // for the Sheets API batchUpdate: addChart, addConditionalFormatRule,
    // setDataValidation. All output uses lowercase camelCase field names per
    // the Sheets API spec.
    public static class ChartRuleBuilders
    {
        // ----- option holder + legend normalization ---------------------

        /// <summary>Optional cosmetics for BuildAddChart / BuildChartFromValues.
        /// XAxisLabel / YAxisLabel: axis titles (a bare basicChart renders none).
        /// LegendPosition: NONE, LEFT, RIGHT, TOP, BOTTOM (aliases with or
        /// without the _LEGEND suffix).</summary>
        public sealed class ChartOptions
        {
            public string XAxisLabel;
            public string YAxisLabel;
            public string LegendPosition;
            public IList<string> SeriesColors;
        }

        // Maps a legend position onto the API's vocabulary: values already
        // ending in _LEGEND pass through, NONE becomes NO_LEGEND, anything
        // else gets the _LEGEND suffix.
        private static string NormalizeLegend(string legend)
        {
            if (string.IsNullOrWhiteSpace(legend)) return null;
            string v = legend.Trim().ToUpperInvariant();
            if (v.EndsWith("_LEGEND")) return v;
            return v == "NONE" ? "NO_LEGEND" : v + "_LEGEND";
        }

        // ----- addChart --------------------------------------------------

        /// <summary>Builds an addChart request embedding the chart spec the
        /// chart type needs:
        /// BAR / COLUMN / LINE / AREA / SCATTER -> basicChart (data range
        ///   shape: first column the domain, the rest one series each);
        /// PIE -> pieChart (domain/series axes).
        /// startColumn / endColumn bound the contiguous data
        /// columns; headerRow tells the chart the first row holds series
        /// names. Position is the overlay anchored at rowIndex / columnIndex
        /// on the sheet given by sheetId.</summary>
        public static string BuildAddChart(int sheetId, string chartType, int dataSheetId,
                                           int startRow, int endRow, int startColumn, int endColumn,
                                           string title, int x, int y)
        {
            return BuildAddChart(sheetId, chartType, dataSheetId, startRow, endRow,
                                 startColumn, endColumn, title, x, y, false);
        }

        /// <summary>Same as above, with the headerRow switch.</summary>
        public static string BuildAddChart(int sheetId, string chartType, int dataSheetId,
                                           int startRow, int endRow, int startColumn, int endColumn,
                                           string title, int x, int y, bool headerRow)
        {
            return BuildAddChart(sheetId, chartType, dataSheetId, startRow, endRow,
                                 startColumn, endColumn, title, x, y, headerRow, (ChartOptions)null);
        }

        /// <summary>Same as above, with per-series hex colors for the plotted
        /// columns (absent entry = Sheets color).</summary>
        public static string BuildAddChart(int sheetId, string chartType, int dataSheetId,
                                           int startRow, int endRow, int startColumn, int endColumn,
                                           string title, int x, int y, bool headerRow,
                                           IList<string> seriesColors)
        {
            return BuildAddChart(sheetId, chartType, dataSheetId, startRow, endRow,
                                 startColumn, endColumn, title, x, y, headerRow,
                                 new ChartOptions { SeriesColors = seriesColors });
        }

        /// <summary>Adds axis titles, legend position and per-series colors to
        /// the embedded chart; unset options emit nothing. XAxis titles the
        /// category axis, YAxis the value axis. The spec goes into the
        /// addChart envelope with an overlay position anchored at (X, Y).</summary>
        public static string BuildAddChart(int sheetId, string chartType, int dataSheetId,
                                           int startRow, int endRow, int startColumn, int endColumn,
                                           string title, int x, int y, bool headerRow,
                                           ChartOptions options)
        {
            options = options ?? new ChartOptions();
            IList<string> seriesColors = options.SeriesColors;
            string legend = NormalizeLegend(options.LegendPosition);
            JObject spec = new JObject();
            if (!string.IsNullOrWhiteSpace(title))
                spec["title"] = title;
            if (string.Equals(chartType, "PIE", System.StringComparison.OrdinalIgnoreCase))
            {
                // With a header row the pie ranges start one row lower, so the series name is not
                // counted as a slice or category; basic charts keep the row and use headerCount
                // instead.
                int rowStart = headerRow ? startRow + 1 : startRow;
                // The pie reads only two columns: startColumn holds the slice names and the next
                // column the values; endColumn is ignored here, so extra columns are never
                // plotted.
                JObject domain = SharedBatchBuilders.GridRange(dataSheetId, rowStart, endRow,
                                                               startColumn, startColumn + 1);
                JObject slices = SharedBatchBuilders.GridRange(dataSheetId, rowStart, endRow,
                                                               startColumn + 1, startColumn + 2);
                spec["pieChart"] = new JObject
                {
                    ["legendPosition"] = legend ?? "RIGHT_LEGEND",
                    ["domain"] = new JObject
                    {
                        ["sourceRange"] = new JObject { ["sources"] = new JArray(domain) }
                    },
                    ["series"] = new JObject
                    {
                        ["sourceRange"] = new JObject { ["sources"] = new JArray(slices) }
                    }
                };
            }
            else
            {
                JObject labels = SharedBatchBuilders.GridRange(dataSheetId, startRow, endRow,
                                                               startColumn, startColumn + 1);
                JArray seriesArr = new JArray();
                // Every column after the domain column becomes one series, up to but not including
                // endColumn; with endColumn at or below startColumn + 1 the series array stays
                // empty.
                for (int c = startColumn + 1; c < endColumn; c++)
                {
                    JObject seriesSource = SharedBatchBuilders.GridRange(dataSheetId, startRow, endRow,
                                                                        c, c + 1);
                    JObject seriesEntry = new JObject
                    {
                        ["series"] = new JObject
                        {
                            ["sourceRange"] = new JObject { ["sources"] = new JArray(seriesSource) }
                        }
                    };
                    // Colors are matched by position among the plotted columns, so seriesColors[0]
                    // colors the column right after the domain; e.g. with startColumn 2 and c 4
                    // the index is 1.
                    int seriesIndex = c - (startColumn + 1);
                    // A missing, short or null colors list simply leaves later series uncolored;
                    // OptColor may also return null, and then no color key is written.
                    JObject seriesColor = seriesColors != null && seriesIndex < seriesColors.Count
                        ? SharedBatchBuilders.OptColor(seriesColors[seriesIndex]) : null;
                    if (seriesColor != null) seriesEntry["color"] = seriesColor;
                    seriesArr.Add(seriesEntry);
                }
                // A blank chart type falls back to COLUMN; any other value is trimmed and
                // uppercased and passed on unchecked, so an unknown type reaches the API as given.
                string basicChartType = string.IsNullOrWhiteSpace(chartType) ? "COLUMN" : chartType.Trim().ToUpperInvariant();
                JObject basicChart = new JObject
                {
                    ["chartType"] = basicChartType,
                    ["legendPosition"] = legend ?? "BOTTOM_LEGEND",
                    ["domains"] = new JArray(new JObject
                    {
                        ["domain"] = new JObject
                        {
                            ["sourceRange"] = new JObject { ["sources"] = new JArray(labels) }
                        }
                    }),
                    ["series"] = seriesArr
                };
                // headerCount keeps the first row of the shared range out of the plotted data; it
                // is only written when headerRow is set.
                if (headerRow) basicChart["headerCount"] = 1;
                // Axis titles are axes entries; BAR charts swap the axes (the
                // category list runs up the left, so the XAxisLabel names the
                // left axis).
                bool bar = basicChartType == "BAR";
                // For BAR the category labels sit on the left axis, so the X label goes to
                // LEFT_AXIS and the Y label to BOTTOM_AXIS; every other basic type maps them the
                // other way round.
                string bottomTitle = bar ? options.YAxisLabel : options.XAxisLabel;
                string leftTitle = bar ? options.XAxisLabel : options.YAxisLabel;
                JArray axes = new JArray();
                if (!string.IsNullOrWhiteSpace(bottomTitle))
                    axes.Add(new JObject { ["position"] = "BOTTOM_AXIS", ["title"] = bottomTitle });
                if (!string.IsNullOrWhiteSpace(leftTitle))
                    axes.Add(new JObject { ["position"] = "LEFT_AXIS", ["title"] = leftTitle });
                // Without any axis title the axis key is left out entirely instead of being sent
                // as an empty array.
                if (axes.Count > 0) basicChart["axis"] = axes;
                spec["basicChart"] = basicChart;
            }
            var chart = new JObject
            {
                ["chart"] = new JObject
                {
                    ["spec"] = spec,
                    ["position"] = new JObject
                    {
                        ["overlayPosition"] = new JObject
                        {
                            ["anchorCell"] = new JObject
                            {
                                ["sheetId"] = sheetId,
                                ["rowIndex"] = y,
                                ["columnIndex"] = x
                            }
                        }
                    }
                }
            };
            return SharedBatchBuilders.Wrap("addChart", chart);
        }

        // ----- addChart from labels/numbers ------------------------------

        /// <summary>Composes a two-request group (writeCell data block +
        /// addChart over it on the same sheet) from caller-supplied numbers:
        /// labels[] become the category / pie column, series[] each become a
        /// column beside the label column. headers[] optional first-row series
        /// names. The data lands at (dataColumn, dataRow); the chart anchors
        /// at (x, y).</summary>
        public static List<string> BuildChartFromValues(int sheetId, string chartType,
                                                         IList<string> labels,
                                                         IList<IList<string>> series,
                                                         IList<string> headers,
                                                         string title, int x, int y,
                                                         int dataColumn, int dataRow)
        {
            return BuildChartFromValues(sheetId, chartType, labels, series, headers,
                                        title, x, y, dataColumn, dataRow, (ChartOptions)null);
        }

        /// <summary>As above, with per-series colors for the plotted columns
        /// (passed through to BuildAddChart).</summary>
        public static List<string> BuildChartFromValues(int sheetId, string chartType,
                                                         IList<string> labels,
                                                         IList<IList<string>> series,
                                                         IList<string> headers,
                                                         string title, int x, int y,
                                                         int dataColumn, int dataRow,
                                                         IList<string> seriesColors)
        {
            return BuildChartFromValues(sheetId, chartType, labels, series, headers,
                                        title, x, y, dataColumn, dataRow,
                                        new ChartOptions { SeriesColors = seriesColors });
        }

        /// <summary>Rolls up labels / numbers / series / chart options into two
        /// request jsons: a writeCell data block (headers row + one row per
        /// label) and an addChart over it. AxisLabels and per-series colors
        /// ride in the ChartOptions bag.</summary>
        public static List<string> BuildChartFromValues(int sheetId, string chartType,
                                                         IList<string> labels,
                                                         IList<IList<string>> series,
                                                         IList<string> headers,
                                                         string title, int x, int y,
                                                         int dataColumn, int dataRow,
                                                         ChartOptions options)
        {
            // Null labels or series count as empty, so the output is still a write request and a
            // chart request, both over the rows the grid actually has.
            labels = labels ?? new List<string>();
            series = series ?? new List<IList<string>>();

            int seriesCount = series.Count;
            int columnCount = 1 + seriesCount;
            // The row count is the longest of the labels and all series, e.g. 3 labels and series
            // of 5 and 2 values give 5 rows; shorter lists are padded with "" below.
            int rowCount = labels.Count;
            foreach (var s in series)
                if (s != null && s.Count > rowCount) rowCount = s.Count;

            // An empty headers list counts the same as null: no header row is written and the
            // chart gets headerRow false.
            bool hasHeaders = headers != null && headers.Count > 0;
            var grid = new List<IList<string>>();
            if (hasHeaders)
            {
                var headerRow = new List<string>();
                for (int c = 0; c < columnCount; c++)
                {
                    // Missing or empty header cells are filled: the label column gets "" and
                    // series column c gets "Series c", so the third column reads "Series 2".
                    if (c < headers.Count && !string.IsNullOrEmpty(headers[c]))
                        headerRow.Add(headers[c]);
                    else
                        headerRow.Add(c == 0 ? "" : "Series " + c);
                }
                grid.Add(headerRow);
            }
            for (int r = 0; r < rowCount; r++)
            {
                var row = new List<string> { r < labels.Count ? labels[r] ?? "" : "" };
                foreach (var s in series)
                    row.Add(s != null && r < s.Count ? s[r] ?? "" : "");
                grid.Add(row);
            }

            string writeJson = CellBuilders.BuildWriteCellGrid(
                sheetId, false, dataRow, dataColumn, grid,
                null, null, null, null, null, null, null, null);

            // The end values are exclusive: e.g. dataRow 10 with a header and 4 rows gives
            // grid.Count 5 and endRow 15; dataColumn 1 with 2 series gives endColumn 4.
            int endRow = dataRow + grid.Count;
            int endColumn = dataColumn + columnCount;
            // The data block and the chart share one sheet, so sheetId is passed both as the
            // chart's sheet and as the data sheet.
            string chartJson = BuildAddChart(sheetId, chartType, sheetId, dataRow, endRow,
                dataColumn, endColumn, title, x, y, hasHeaders, options);

            // The write comes first so that, sent in order, the chart's ranges already hold the
            // values.
            return new List<string> { writeJson, chartJson };
        }

        // ----- addConditionalFormatRule ----------------------------------

        /// <summary>Builds an addConditionalFormatRule request attaching a
        /// boolean rule over the 0-based exclusive range to every cell; the
        /// style is the background color in #RGB / #RRGGBB form. conditionType
        /// is a BooleanCondition enum (NUMBER_GREATER, TEXT_CONTAINS,
        /// NOT_BLANK, ...); conditionValue, when non-empty, rides in a single
        /// userEnteredValue.</summary>
        public static string BuildAddConditionalFormatRule(int sheetId, int startRow, int endRow,
                                                            int startColumn, int endColumn,
                                                            string conditionType,
                                                            string conditionValue,
                                                            string backgroundColorHex)
        {
            // conditionType is passed on unchecked; an unknown enum value only fails at the API.
            var condition = new JObject { ["type"] = conditionType };
            // A blank or whitespace conditionValue leaves the values key out, which suits
            // conditions that take no value.
            if (!string.IsNullOrWhiteSpace(conditionValue))
            {
                // NOT_BLANK takes no values; the rest accept exactly one.
                condition["values"] = new JArray(new JObject
                {
                    ["userEnteredValue"] = conditionValue
                });
            }
            var format = new JObject
            {
                ["backgroundColor"] = SharedBatchBuilders.ParseColor(backgroundColorHex)
            };
            var rule = new JObject
            {
                ["rule"] = new JObject
                {
                    ["ranges"] = new JArray(SharedBatchBuilders.GridRange(sheetId, startRow, endRow,
                                                                         startColumn, endColumn)),
                    ["booleanRule"] = new JObject
                    {
                        ["condition"] = condition,
                        ["format"] = format
                    }
                }
            };
            return SharedBatchBuilders.Wrap("addConditionalFormatRule", rule);
        }

        // ----- setDataValidation -----------------------------------------

        /// <summary>Builds a setDataValidation request over the 0-based
        /// exclusive range. conditionType is a ConditionType enum
        /// (ONE_OF_LIST, ONE_OF_RANGE, NUMBER_BETWEEN, DATE_BEFORE, ...);
        /// conditionValues ride one userEnteredValue per slot. Strict rejects
        /// invalid data; showDropdown sets showCustomUi.</summary>
        public static string BuildSetDataValidation(int sheetId, int startRow, int endRow,
                                                     int startColumn, int endColumn,
                                                     string conditionType,
                                                     IList<string> conditionValues,
                                                     bool? strict, bool? showDropdown)
        {
            var values = new JArray();
            if (conditionValues != null)
            {
                // Every entry, including null, keeps its slot as "", so the API sees as many
                // values as the caller gave.
                foreach (var v in conditionValues)
                    values.Add(new JObject { ["userEnteredValue"] = v ?? "" });
            }
            var settings = new JObject
            {
                ["condition"] = new JObject
                {
                    ["type"] = conditionType,
                    ["values"] = values
                }
            };
            // Null strict or showDropdown leaves the key out, so the API default applies.
            if (strict.HasValue) settings["strict"] = strict.Value;
            if (showDropdown.HasValue) settings["showCustomUi"] = showDropdown.Value;
            var dv = new JObject
            {
                ["range"] = SharedBatchBuilders.GridRange(sheetId, startRow, endRow, startColumn, endColumn),
                ["rule"] = settings
            };
            return SharedBatchBuilders.Wrap("setDataValidation", dv);
        }
    }
}
