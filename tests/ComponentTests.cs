/*
 * Runs each offline component through the Host helper and checks the JSON requests, formula text
 * or status it outputs, with no network involved. Each test feeds inputs by nickname and lets Host
 * click or solve once. It then reads outputs back as strings, parsing them with JObject where they
 * hold request bodies. Theories reuse one check across several component types and create each one
 * through Activator, so every type listed there needs a public parameterless constructor. The
 * first test scans the whole assembly, so adding or removing a canvas object changes its expected
 * count.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Newtonsoft.Json.Linq;
using SheetsConnect.Presets;
using Xunit;

namespace SheetsConnect.Tests
{
    /// <summary>One test per job that the plug-in computes by itself, through the component.</summary>
    public class ComponentTests
    {
        /// <summary>
        /// Checks the plug-in info and every exported concrete canvas object. Each object must
        /// construct without arguments, sit on the plug-in's tab in one of the known subcategories,
        /// have a 24 by 24 icon and carry a GUID that no other object shares.
        /// </summary>
        [Fact]
        public void HostLoadsAssemblyInfoAndEveryComponentWithItsIcon()
        {
            var info = new SheetsConnectInfo();
            Assert.False(string.IsNullOrEmpty(info.Name + info.Description));
            Assert.Equal(24, info.Icon.Width);

            // Collects the values of every PluginUtilities field whose name starts with Category,
            // ordered by field name. The next assertion requires that order to equal the ordinal
            // order of the values, so a new category must sort into the same place by both its
            // field name and its text.
            var groups = typeof(PluginUtilities).GetFields().Where(f => f.Name.StartsWith("Category"))
                .OrderBy(f => f.Name).Select(f => (string)f.GetValue(null)).ToList();
            Assert.Equal(groups.OrderBy(g => g, StringComparer.Ordinal), groups);

            var objects = typeof(SheetsConnectInfo).Assembly.GetExportedTypes()
                .Where(t => !t.IsAbstract && typeof(GH_DocumentObject).IsAssignableFrom(t))
                .Select(t => (GH_DocumentObject)Activator.CreateInstance(t)).ToList();
            // Exact count of canvas objects in the assembly; adding or removing any component or
            // preset changes it.
            Assert.Equal(47, objects.Count);
            foreach (var o in objects)
            {
                Assert.Equal(PluginUtilities.TabName, o.Category);
                Assert.Contains(o.SubCategory, groups);
                Assert.False(string.IsNullOrEmpty(o.Name + o.NickName));
                Assert.Equal(new Size(24, 24), o.Icon_24x24.Size);
            }
            Assert.Equal(objects.Count, objects.Select(o => o.ComponentGuid).Distinct().Count());
        }

        /// <summary>
        /// The blank sheet name " " is dropped, so only Data and Notes reach the sheets array, in
        /// input order.
        /// </summary>
        [Fact]
        public void SpreadsheetSetupBuildsTheCreateBody()
        {
            var c = Host.Run(new SpreadsheetJsonComponent(), ("Ti", "Plan"), ("SN", new[] { "Data", " ", "Notes" }));
            Assert.Equal("{\"properties\":{\"title\":\"Plan\"},\"sheets\":[{\"properties\":{\"title\":\"Data\"}},{\"properties\":{\"title\":\"Notes\"}}]}",
                Host.One(c, "SJ"));
        }

        /// <summary>
        /// Only the wired inputs appear in the field mask, so title stays out of both the fields
        /// text and the properties object.
        /// </summary>
        [Fact]
        public void SpreadsheetSettingsMasksOnlyTheGivenProperties()
        {
            var c = Host.Run(new UpdateSpreadsheetPropertiesJsonComponent(), ("LC", "de_DE"), ("TZ", "Europe/Berlin"));
            var body = Host.Json(c, "RQ")["updateSpreadsheetProperties"];
            Assert.Equal("locale,timeZone", (string)body["fields"]);
            Assert.Null(body["properties"]["title"]);
            Assert.Equal("Europe/Berlin", (string)body["properties"]["timeZone"]);
        }

        /// <summary>
        /// The array item is spread into its elements and the empty string is skipped, giving three
        /// requests in input order.
        /// </summary>
        [Fact]
        public void CombineChangesFlattensArraysAndSkipsBlanks()
        {
            var c = Host.Run(new RequestsAggregatorComponent(), ("RQ", new[] { "{\"a\":{}}", "", "[{\"b\":{}},{\"c\":{}}]" }));
            Assert.Equal("[{\"a\":{}},{\"b\":{}},{\"c\":{}}]", Host.One(c, "RQS"));
        }

        /// <summary>
        /// Covers a success body, an API error body whose message is passed through, text that is
        /// not JSON and an empty response.
        /// </summary>
        [Theory]
        [InlineData("{\"spreadsheetId\":\"x\",\"clearedRange\":\"Sheet1!A1:B2\"}", "True", "Cleared Sheet1!A1:B2")]
        [InlineData("{\"error\":{\"code\":400,\"message\":\"bad range\"}}", "False", "bad range")]
        [InlineData("not json", "False", "Unparseable response")]
        [InlineData("", "False", "No response")]
        public void CheckResultReadsSuccessAndMessage(string response, string success, string message)
        {
            var c = Host.Run(new WriteStatusComponent(), ("R", response));
            Assert.Equal(success, Host.One(c, "OK"));
            Assert.Equal(message, Host.One(c, "M"));
        }

        /// <summary>
        /// Two start/end pairs give two insertDimension requests, each keeping its own pair. With
        /// App true the indices are not needed, and one appendDimension of length 3 is built.
        /// </summary>
        [Fact]
        public void AddRowsOrColumnsInsertsPerIndexPairOrAppendsOnce()
        {
            var insert = Host.Run(new InsertAppendDimensionComponent(), ("DM", "COLUMNS"), ("SI", new[] { 2, 5 }), ("EI", new[] { 4, 7 }));
            var ranges = Host.Out(insert, "RQ").Select(j => JObject.Parse(j)["insertDimension"]["range"]).ToList();
            Assert.Equal(new[] { 2, 5 }, ranges.Select(r => (int)r["startIndex"]));
            Assert.Equal(new[] { 4, 7 }, ranges.Select(r => (int)r["endIndex"]));
            Assert.Equal("COLUMNS", (string)ranges[1]["dimension"]);

            var append = Host.Run(new InsertAppendDimensionComponent(), ("App", true), ("LN", 3));
            Assert.Equal(3, (int)Host.Json(append, "RQ")["appendDimension"]["length"]);
        }

        /// <summary>
        /// The field mask names only what was wired: PS alone gives pixelSize, and HD alone gives
        /// hiddenByUser even when its value is false.
        /// </summary>
        [Fact]
        public void ResizeOrHideSendsHiddenOnlyWhenWired()
        {
            var size = Host.Run(new UpdateDimensionPropertiesJsonComponent(), ("PS", 40));
            Assert.Equal("pixelSize", (string)Host.Json(size, "RQ")["updateDimensionProperties"]["fields"]);

            var hide = Host.Run(new UpdateDimensionPropertiesJsonComponent(), ("HD", false));
            var body = Host.Json(hide, "RQ")["updateDimensionProperties"];
            Assert.Equal("hiddenByUser", (string)body["fields"]);
            Assert.False((bool)body["properties"]["hiddenByUser"]);
        }

        /// <summary>
        /// Each row pairs a style component with its input and value, the expected field mask and a
        /// token path under userEnteredFormat. For example, #00FF00 gives green 1 and 255,0,0 gives
        /// red 1, on the 0 to 1 scale.
        /// </summary>
        [Theory]
        [InlineData(typeof(BackgroundColorStyleComponent), "BG", "#00FF00", "userEnteredFormat.backgroundColor", "backgroundColor.green", "1")]
        [InlineData(typeof(TextColorStyleComponent), "TC", "255,0,0", "userEnteredFormat.textFormat.foregroundColor", "textFormat.foregroundColor.red", "1")]
        [InlineData(typeof(BoldStyleComponent), "BD", false, "userEnteredFormat.textFormat.bold", "textFormat.bold", "False")]
        [InlineData(typeof(FontSizeStyleComponent), "FS", 14, "userEnteredFormat.textFormat.fontSize", "textFormat.fontSize", "14")]
        [InlineData(typeof(FontTypeStyleComponent), "FT", "Georgia", "userEnteredFormat.textFormat.fontFamily", "textFormat.fontFamily", "Georgia")]
        [InlineData(typeof(HorizontalAlignmentStyleComponent), "HA", "CENTER", "userEnteredFormat.horizontalAlignment", "horizontalAlignment", "CENTER")]
        public void FormatComponentsBuildOneRepeatCellPerRange(Type type, string input, object value, string fields, string path, string expected)
        {
            // Two start rows and two end rows give two repeatCell requests, one per index pair.
            var c = Host.Run((GH_Component)Activator.CreateInstance(type), ("SR", new[] { 1, 4 }), ("ER", new[] { 2, 6 }), (input, value));
            var requests = Host.Out(c, "RQ").Select(j => JObject.Parse(j)["repeatCell"]).ToList();
            Assert.Equal(2, requests.Count);
            Assert.Equal(new[] { 1, 4 }, requests.Select(r => (int)r["range"]["startRowIndex"]));
            Assert.All(requests, r => Assert.Equal(fields, (string)r["fields"]));
            Assert.All(requests, r => Assert.Equal(expected, r["cell"]["userEnteredFormat"].SelectToken(path).ToString()));
        }

        /// <summary>
        /// One updateBorders request sets the same style and colour on the top, bottom, left and
        /// right sides; #0000FF parses to blue 1.0.
        /// </summary>
        [Fact]
        public void BordersSetAllFourSides()
        {
            var c = Host.Run(new BordersStyleComponent(), ("BS", "DASHED"), ("BC", "#0000FF"));
            var body = Host.Json(c, "RQ")["updateBorders"];
            foreach (string side in new[] { "top", "bottom", "left", "right" })
            {
                Assert.Equal("DASHED", (string)body[side]["style"]);
                Assert.Equal(1.0, (double)body[side]["color"]["blue"]);
            }
        }

        /// <summary>
        /// The header colour is left out unless HC is wired. #333 expands to #333333, and 0x33 /
        /// 255 gives red 0.2, which is compared to three decimals.
        /// </summary>
        [Fact]
        public void AlternateBandingAddsHeaderColorOnlyWhenGiven()
        {
            var plain = Host.Run(new BandingStyleComponent());
            var rows = Host.Json(plain, "RQ")["addBanding"]["bandedRange"]["rowProperties"];
            Assert.Null(rows["headerColor"]);
            Assert.NotNull(rows["firstBandColor"]);

            var header = Host.Run(new BandingStyleComponent(), ("HC", "#333"));
            Assert.Equal(0.2, (double)Host.Json(header, "RQ")["addBanding"]["bandedRange"]["rowProperties"]["headerColor"]["red"], 3);
        }

        /// <summary>
        /// N, SC and EC are parallel lists, so the second named range takes the name Inputs and
        /// start column 3. Each id given to the delete component yields its own deleteNamedRange
        /// request.
        /// </summary>
        [Fact]
        public void NameRangeAndRemoveNamedRangeBuildOneRequestPerItem()
        {
            var add = Host.Run(new AddNamedRangeJsonComponent(), ("N", new[] { "Totals", "Inputs" }), ("SC", new[] { 0, 3 }), ("EC", new[] { 2, 5 }));
            var named = Host.Out(add, "RQ").Select(j => JObject.Parse(j)["addNamedRange"]["namedRange"]).ToList();
            Assert.Equal(new[] { "Totals", "Inputs" }, named.Select(n => (string)n["name"]));
            Assert.Equal(3, (int)named[1]["range"]["startColumnIndex"]);

            var remove = Host.Run(new DeleteNamedRangeJsonComponent(), ("NRID", new[] { "11", "12" }));
            Assert.Equal("{\"deleteNamedRange\":{\"namedRangeId\":\"12\"}}", Host.Out(remove, "RQ")[1]);
        }

        /// <summary>
        /// Branches 0 and 1 become two rows starting at row 2, column 1, so the range spans rows 2
        /// to 4 and columns 1 to 3 with exclusive ends. A leading = makes a formulaValue, and
        /// 1,234.5 is read as the number 1234.5 with its comma dropped. The empty BG entry leaves
        /// the first cell with no format, while the mask still includes backgroundColor because one
        /// cell sets it.
        /// </summary>
        [Fact]
        public void WriteCellGridBuildsUpdateCellsOrAppendCells()
        {
            var c = Host.Run(new WriteCellGridComponent(), ("SR", 2), ("SC", 1),
                ("V{0}", new[] { "Item", "Qty" }), ("V{1}", new[] { "=SUM(A1)", "1,234.5" }), ("BG{1}", new[] { "", "#FF0000" }));
            var update = Host.Json(c, "RQ")["updateCells"];
            Assert.Equal(new[] { 2, 4, 1, 3 }, new[] { "startRowIndex", "endRowIndex", "startColumnIndex", "endColumnIndex" }.Select(k => (int)update["range"][k]));
            Assert.Equal("userEnteredValue,userEnteredFormat.backgroundColor", (string)update["fields"]);
            var second = update["rows"][1]["values"];
            Assert.Equal("=SUM(A1)", (string)second[0]["userEnteredValue"]["formulaValue"]);
            Assert.Equal(1234.5, (double)second[1]["userEnteredValue"]["numberValue"]);
            Assert.Null(second[0]["userEnteredFormat"]);

            // With App true the grid is sent as appendCells, and with no sheet id given it targets
            // sheet 0.
            var append = Host.Run(new WriteCellGridComponent(), ("App", true), ("V{0}", "x"));
            Assert.Equal(0, (int)Host.Json(append, "RQ")["appendCells"]["sheetId"]);
        }

        /// <summary>
        /// Each end row gives its own mergeCells request, and all of them carry the one merge type
        /// given.
        /// </summary>
        [Fact]
        public void MergeAndUnmergeCellsBuildOneRequestPerRange()
        {
            var merge = Host.Run(new MergeCellsJsonComponent(), ("ER", new[] { 2, 3 }), ("MT", "MERGE_ROWS"));
            var bodies = Host.Out(merge, "RQ").Select(j => JObject.Parse(j)["mergeCells"]).ToList();
            Assert.Equal(new[] { 2, 3 }, bodies.Select(b => (int)b["range"]["endRowIndex"]));
            Assert.All(bodies, b => Assert.Equal("MERGE_ROWS", (string)b["mergeType"]));

            var unmerge = Host.Run(new UnmergeCellsJsonComponent(), ("EC", 4));
            Assert.Equal(4, (int)Host.Json(unmerge, "RQ")["unmergeCells"]["range"]["endColumnIndex"]);

            // With no end lists, each start gives a one-cell merge.
            var oneCell = CellBuilders.BuildMergeCellsList(null, new[] { 0, 3 }, null, null, null, null);
            Assert.Equal(4, (int)JObject.Parse(oneCell[1])["mergeCells"]["range"]["endRowIndex"]);
        }

        /// <summary>
        /// Request 0 writes the chart's data with updateCells and request 1 adds the chart over it.
        /// Only two headers are given for three columns, so the third header cell is filled with
        /// Series 2. Two value branches give two series, and the single colour given is applied to
        /// the first series only.
        /// </summary>
        [Fact]
        public void CreateChartWritesBackingDataThenAddsChartOverIt()
        {
            var c = Host.Run(new AddChartJsonComponent(), ("V1", new[] { "a", "b" }), ("V2{0}", new[] { "1", "2" }), ("V2{1}", new[] { "3", "4" }),
                ("HD", new[] { "Label", "First" }), ("CT", "LINE"), ("CL", new[] { "#FF0000" }));
            var data = Host.Json(c, "RQ", 0)["updateCells"];
            Assert.Equal("Series 2", (string)data["rows"][0]["values"][2]["userEnteredValue"]["stringValue"]);
            var chart = Host.Json(c, "RQ", 1)["addChart"]["chart"]["spec"]["basicChart"];
            Assert.Equal("LINE", (string)chart["chartType"]);
            Assert.Equal(1, (int)chart["headerCount"]);
            Assert.Equal(2, ((JArray)chart["series"]).Count);
            Assert.Equal(22, (int)chart["series"][1]["series"]["sourceRange"]["sources"][0]["startColumnIndex"]);
            Assert.NotNull(chart["series"][0]["color"]);
            Assert.Null(chart["series"][1]["color"]);

            // LG LEFT is written as LEFT_LEGEND on the pieChart spec that is used when CT is PIE.
            var pie = Host.Run(new AddChartJsonComponent(), ("V1", new[] { "a" }), ("V2{0}", new[] { "1" }), ("CT", "PIE"), ("LG", "LEFT"));
            Assert.Equal("LEFT_LEGEND", (string)Host.Json(pie, "RQ", 1)["addChart"]["chart"]["spec"]["pieChart"]["legendPosition"]);
        }

        /// <summary>
        /// An empty CDV leaves out the values array for a condition such as NOT_BLANK. For data
        /// validation, each CDV item becomes one userEnteredValue, strict follows ST and
        /// showCustomUi is set to true.
        /// </summary>
        [Fact]
        public void ConditionalFormattingAndDataValidationBuildTheirRules()
        {
            var rule = Host.Run(new AddConditionalFormatRuleJsonComponent(), ("CDT", "NOT_BLANK"), ("CDV", ""));
            var condition = Host.Json(rule, "RQ")["addConditionalFormatRule"]["rule"]["booleanRule"]["condition"];
            Assert.Equal("NOT_BLANK", (string)condition["type"]);
            Assert.Null(condition["values"]);

            var valid = Host.Run(new SetDataValidationJsonComponent(), ("CDV", new[] { "Yes", "No" }), ("ST", false));
            var settings = Host.Json(valid, "RQ")["setDataValidation"]["rule"];
            Assert.Equal(new[] { "Yes", "No" }, settings["condition"]["values"].Select(v => (string)v["userEnteredValue"]));
            Assert.False((bool)settings["strict"]);
            Assert.True((bool)settings["showCustomUi"]);
        }

        /// <summary>
        /// The function name is trimmed, and the arguments are joined with commas inside one pair
        /// of brackets after =.
        /// </summary>
        [Fact]
        public void InsertFormulaJoinsItsArguments()
        {
            var c = Host.Run(new FormulaComponent(), ("F", " IF "), ("Args", new[] { "A1>0", "\"yes\"", "\"no\"" }));
            Assert.Equal("=IF(A1>0,\"yes\",\"no\")", Host.One(c, "V"));
        }

        /// <summary>
        /// Each URL is wrapped in double quotes, with any inner quotes doubled. Mode custom gives
        /// mode 4 followed by height 40 and width 60, while no mode gives mode 1 with no size. A
        /// link with no label uses its URL as the label.
        /// </summary>
        [Fact]
        public void InsertImageAndLinkQuoteTheUrl()
        {
            var image = Host.Run(new InsertImageComponent(), ("IU", new[] { "http://x/a.png", "http://x/\"b\".png" }), ("M", "custom"), ("H", 40), ("Wd", 60));
            Assert.Equal(new[] { "=IMAGE(\"http://x/a.png\", 4, 40, 60)", "=IMAGE(\"http://x/\"\"b\"\".png\", 4, 40, 60)" }, Host.Out(image, "V"));
            var fit = Host.Run(new InsertImageComponent(), ("IU", "http://x/a.png"));
            Assert.Equal("=IMAGE(\"http://x/a.png\", 1)", Host.One(fit, "V"));

            var link = Host.Run(new InsertLinkComponent(), ("U", new[] { "http://x" }));
            Assert.Equal("=HYPERLINK(\"http://x\",\"http://x\")", Host.One(link, "V"));
            var labelled = Host.Run(new InsertLinkComponent(), ("U", "http://x"), ("Lb", "Site"));
            Assert.Equal("=HYPERLINK(\"http://x\",\"Site\")", Host.One(labelled, "V"));
        }

        /// <summary>
        /// Rows 3 and 7 pair with the single column 2, so the second request covers only rows 7 to
        /// 8 and columns 2 to 3. Its mask of note writes nothing else.
        /// </summary>
        [Fact]
        public void InsertNoteWritesOnlyTheNoteOfOneCell()
        {
            var c = Host.Run(new InsertNoteComponent(), ("R", new[] { 3, 7 }), ("C", 2), ("N", new[] { "check", "done" }));
            var body = Host.Json(c, "RQ", 1)["updateCells"];
            Assert.Equal("note", (string)body["fields"]);
            Assert.Equal("done", (string)body["rows"][0]["values"][0]["note"]);
            Assert.Equal(new[] { 7, 8, 2, 3 }, new[] { "startRowIndex", "endRowIndex", "startColumnIndex", "endColumnIndex" }.Select(k => (int)body["range"][k]));
        }

        /// <summary>
        /// A solution without a press writes no file. A click saves a 50 by 30 PNG to FP and
        /// outputs that path, and an unknown view name gives an error message.
        /// </summary>
        [Fact]
        public void CaptureRhinoViewSavesAPngOnlyWhenPressed()
        {
            string path = Path.Combine(Path.GetTempPath(), "sc-capture-" + Guid.NewGuid().ToString("N") + ".png");
            var c = new CaptureRhinoViewComponent();
            Host.Feed(c, ("VN", "top"), ("FP", path), ("W", 50), ("H", 30));
            c.ExpireSolution(true);
            Assert.False(File.Exists(path));

            Assert.True(Host.Click(c));
            Assert.Equal(path, Host.One(c, "FP"));
            using (var saved = new Bitmap(path)) Assert.Equal(new Size(50, 30), saved.Size);
            File.Delete(path);

            var missing = Host.Run(new CaptureRhinoViewComponent(), ("VN", "Side"));
            Assert.Contains("No viewport named \"Side\" found.", Host.Messages(missing, GH_RuntimeMessageLevel.Error));
        }

        /// <summary>
        /// Each preset must offer the named item with the given value text, and must have no item
        /// named One.
        /// </summary>
        [Theory]
        [InlineData(typeof(BorderStylePresetComponent), "Solid Thick", "SOLID_THICK")]
        [InlineData(typeof(ChartTypePresetComponent), "Pie", "PIE")]
        [InlineData(typeof(ConditionTypePresetComponent), "Text Equals", "TEXT_EQ")]
        [InlineData(typeof(HorizontalAlignPresetComponent), "Center", "CENTER")]
        [InlineData(typeof(ImageDisplayModePresetComponent), "Original Size", "ORIGINAL")]
        [InlineData(typeof(MajorDimensionPresetComponent), "Rows", "ROWS")]
        [InlineData(typeof(ValueRenderOptionPresetComponent), "Formula", "FORMULA")]
        public void PresetsOfferTheirItemsAndGiveTheValueText(Type type, string name, string value)
        {
            var list = (GH_ValueList)Activator.CreateInstance(type);
            Assert.DoesNotContain(list.ListItems, i => i.Name == "One");
            Assert.Equal(value, list.ListItems.Single(i => i.Name == name).Value.ToString());
        }
    }
}
