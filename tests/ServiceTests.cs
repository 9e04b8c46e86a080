/*
 * Runs the network components against a SheetsApiServer started in this process, so requests and
 * replies stay local. The fixture picks a free loopback port, starts the server there and points
 * the SHEETS_CONNECT_API_ROOT environment variable at its root. Helpers build request bodies with
 * the offline components and pass their output text into the network ones, so each test goes from
 * building a body, to sending it, to reading the reply. Each test creates its own spreadsheet
 * before working on it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Grasshopper.Kernel;
using Newtonsoft.Json.Linq;
using SheetsApi;
using Xunit;

namespace SheetsConnect.Tests
{
    /// <summary>The service stand-in, started in-process on a free port, with the plug-in's
    /// setting pointed at it.</summary>
    public sealed class ServiceFixture : IDisposable
    {
        public ServiceFixture()
        {
            // Binding port 0 lets the OS choose a free port; the listener is then stopped so the
            // server can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new SheetsApiServer(port);
            Server.Start();
            // The variable is set for the whole process, so every component run here talks to this
            // server while the fixture lives.
            Environment.SetEnvironmentVariable("SHEETS_CONNECT_API_ROOT", Server.Root);
        }

        public SheetsApiServer Server { get; }

        public void Dispose() => Server.Dispose();
    }

    /// <summary>
    /// Tying the fixture to this collection means one server is started for all tests in it and
    /// disposed after the last one.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }

    /// <summary>The network jobs, through the components as the host runs them.</summary>
    [Collection("service")]
    public class ServiceTests
    {
        private const string Token = "test-token";
        private readonly ServiceFixture _service;

        public ServiceTests(ServiceFixture service) { _service = service; }

        /// <summary>
        /// Builds the create body with SpreadsheetJsonComponent, presses the create button through
        /// Host.Run and returns the new spreadsheet id.
        /// </summary>
        private static string Create(params string[] sheets)
        {
            var setup = Host.Run(new SpreadsheetJsonComponent(), ("Ti", "Plan"), ("SN", sheets));
            var create = Host.Run(new CreateSpreadsheetComponent(), ("T", Token), ("SJ", Host.One(setup, "SJ")));
            return Host.One(create, "ID");
        }

        /// <summary>
        /// All requests go as one RQS list into a single batch update, in the given order.
        /// </summary>
        private static GH_Component Apply(string id, params string[] requests)
            => Host.Run(new BatchUpdateSpreadsheetComponent(), ("T", Token), ("ID", id), ("RQS", requests));

        private static GH_Component Values(string id, string range, string major = "ROWS", string render = "FORMATTED_VALUE")
            => Host.Run(new GetValuesComponent(), ("T", Token), ("ID", id), ("Rg", range), ("MD", major), ("RO", render));

        /// <summary>
        /// Each tuple is a branch key such as V{1} with that row's values; the result is the single
        /// grid request as text.
        /// </summary>
        private static string Grid(params (string branch, string[] values)[] rows)
            => Host.One(Host.Run(new WriteCellGridComponent(), rows.Select(r => (r.branch, (object)r.values)).ToArray()), "RQ");

        /// <summary>
        /// A connected run returns the spreadsheet body as R. A missing token, a missing id and an
        /// unknown id each give their own status, and for the unknown id R carries the HTTP code
        /// and the service message.
        /// </summary>
        [Fact]
        public void ConnectReportsConnectedOrWhyNot()
        {
            string id = Create("Data");
            var connected = Host.Run(new SheetsConnectAuthComponent(), ("T", Token), ("ID", id));
            Assert.Equal("Connected", Host.One(connected, "S"));
            Assert.Equal("Plan", (string)Host.Json(connected, "R")["properties"]["title"]);

            Assert.Equal("No token", Host.One(Host.Run(new SheetsConnectAuthComponent(), ("ID", id)), "S"));
            Assert.Equal("No Spreadsheet ID", Host.One(Host.Run(new SheetsConnectAuthComponent(), ("T", Token)), "S"));
            var unknown = Host.Run(new SheetsConnectAuthComponent(), ("T", Token), ("ID", "no-such-id"));
            Assert.Equal("Failed", Host.One(unknown, "S"));
            Assert.Contains("HTTP 404", Host.One(unknown, "R"));
            Assert.Contains("Requested entity was not found.", Host.One(unknown, "R"));
        }

        /// <summary>
        /// Solving without a press sends nothing, so S stays empty. The click creates the
        /// spreadsheet, and the reply holds a Sheet1 tab even though the body named no sheets.
        /// </summary>
        [Fact]
        public void CreateSpreadsheetCallsOutOnlyOnAPress()
        {
            var create = new CreateSpreadsheetComponent();
            Host.Feed(create, ("T", Token), ("SJ", "{\"properties\":{\"title\":\"Once\"}}"));
            create.ExpireSolution(true);
            Assert.Empty(Host.Out(create, "S"));

            Assert.True(Host.Click(create));
            Assert.Equal("Created", Host.One(create, "S"));
            Assert.Equal(Host.One(create, "ID"), (string)Host.Json(create, "R")["spreadsheetId"]);
            Assert.Equal("Sheet1", (string)Host.Json(create, "R")["sheets"][0]["properties"]["title"]);
        }

        /// <summary>
        /// Names and ids come out in the same order; the first sheet has id 0 and the two ids
        /// differ.
        /// </summary>
        [Fact]
        public void GetSpreadsheetInfoGivesAlignedSheetNamesAndIds()
        {
            var info = Host.Run(new GetSpreadsheetComponent(), ("T", Token), ("ID", Create("Data", "Notes")));
            Assert.Equal(new[] { "Data", "Notes" }, Host.Out(info, "SN"));
            var ids = Host.Out(info, "SHID");
            Assert.Equal("0", ids[0]);
            Assert.Equal(2, ids.Distinct().Count());
        }

        /// <summary>
        /// The three requests run in order, and each gets a reply in the same position; the update
        /// reply is the empty object. Deleting sheet 0 removes Data, and Totals lists first because
        /// IX moved it to index 0.
        /// </summary>
        [Fact]
        public void ApplyChangesRunsSheetRequestsInOrderAndRepliesToEach()
        {
            string id = Create("Data");
            var apply = Apply(id,
                Host.One(Host.Run(new AddSheetJsonComponent(), ("Ti", "Summary"), ("SHID", 77), ("TC", "#FF0000")), "RQ"),
                Host.One(Host.Run(new DuplicateSheetJsonComponent(), ("NSN", "Data copy")), "RQ"),
                Host.One(Host.Run(new UpdateSheetPropertiesJsonComponent(), ("SHID", 77), ("Ti", "Totals"), ("IX", 0)), "RQ"));
            Assert.Equal("Updated", Host.One(apply, "S"));
            var replies = Host.Out(apply, "RP");
            Assert.Equal(77, (int)JObject.Parse(replies[0])["addSheet"]["properties"]["sheetId"]);
            Assert.Equal("Data copy", (string)JObject.Parse(replies[1])["duplicateSheet"]["properties"]["title"]);
            Assert.Equal("{}", replies[2]);

            Apply(id, Host.One(Host.Run(new DeleteSheetJsonComponent(), ("SHID", 0)), "RQ"));
            var info = Host.Run(new GetSpreadsheetComponent(), ("T", Token), ("ID", id));
            Assert.Equal(new[] { "Totals", "Data copy" }, Host.Out(info, "SN"));
        }

        /// <summary>
        /// The second request names a sheet that does not exist, so the whole batch fails. The
        /// message points at requests[1], no replies come out and the added sheet Extra is not
        /// kept.
        /// </summary>
        [Fact]
        public void ApplyChangesIsAllOrNoneAndReportsTheRefusal()
        {
            string id = Create("Data");
            var refused = Apply(id,
                Host.One(Host.Run(new AddSheetJsonComponent(), ("Ti", "Extra")), "RQ"),
                Host.One(Host.Run(new DeleteSheetJsonComponent(), ("SHID", 424242)), "RQ"));
            Assert.Equal("Failed", Host.One(refused, "S"));
            Assert.Contains("Invalid requests[1].deleteSheet", Host.One(refused, "R"));
            Assert.Empty(Host.Out(refused, "RP"));
            Assert.Equal(new[] { "Data" }, Host.Out(Host.Run(new GetSpreadsheetComponent(), ("T", Token), ("ID", id)), "SN"));

            var noToken = Host.Run(new BatchUpdateSpreadsheetComponent(), ("ID", id), ("RQS", "{}"));
            Assert.Equal("No token", Host.One(noToken, "S"));
        }

        /// <summary>
        /// The trailing empty cell of the third row is not returned, and with ROWS each row of the
        /// range becomes its own branch {0}, {1}, {2}. Reading column B by COLUMNS gives one
        /// branch, and an unknown sheet name gives HTTP 400 in R.
        /// </summary>
        [Fact]
        public void GetSheetValuesReadsByRowsOrColumns()
        {
            string id = Create("My Data");
            Apply(id, Grid(("V{0}", new[] { "Item", "Qty" }), ("V{1}", new[] { "Bolt", "12" }), ("V{2}", new[] { "=B2*2", "" })));

            var rows = Values(id, "'My Data'!A1:C3");
            Assert.Equal(new[] { "Item", "Qty", "Bolt", "12", "=B2*2" }, Host.Out(rows, "V"));
            Assert.Equal(new[] { "{0}", "{1}", "{2}" }, rows.Params.Output[0].VolatileData.Paths.Select(p => p.ToString()));

            var columns = Values(id, "'My Data'!B1:B", "COLUMNS", "UNFORMATTED_VALUE");
            Assert.Equal(new[] { "Qty", "12" }, Host.Out(columns, "V"));
            Assert.Single(columns.Params.Output[0].VolatileData.Paths);

            var bad = Values(id, "Nowhere!A1");
            Assert.Contains("HTTP 400", Host.One(bad, "R"));
        }

        /// <summary>
        /// Only the first row is cleared, so reading the whole sheet returns just the second row, c
        /// and d.
        /// </summary>
        [Fact]
        public void ClearSheetValuesBlanksTheRangeOnAPress()
        {
            string id = Create("Data");
            Apply(id, Grid(("V{0}", new[] { "a", "b" }), ("V{1}", new[] { "c", "d" })));
            var clear = Host.Run(new ClearValuesComponent(), ("T", Token), ("ID", id), ("Rg", "Data!A1:B1"));
            Assert.Equal("Cleared", Host.One(clear, "S"));
            Assert.Equal("Data!A1:B1", (string)Host.Json(clear, "R")["clearedRange"]);
            Assert.Equal(new[] { "c", "d" }, Host.Out(Values(id, "Data"), "V"));
        }

        /// <summary>
        /// Starting from 1, 2, 3, 4 in column A, inserting a row at index 1 gives 1, blank, 2, 3,
        /// 4, and deleting index 3 then gives 1, blank, 2, 4. Moving index 0 to destination 3 gives
        /// blank, 2, 1, 4. The size and hide request changes no values.
        /// </summary>
        [Fact]
        public void StructureRequestsShiftTheCells()
        {
            string id = Create("Data");
            Apply(id, Grid(("V{0}", new[] { "1" }), ("V{1}", new[] { "2" }), ("V{2}", new[] { "3" }), ("V{3}", new[] { "4" })));
            var apply = Apply(id,
                Host.One(Host.Run(new InsertAppendDimensionComponent(), ("SI", 1), ("EI", 2)), "RQ"),
                Host.One(Host.Run(new DeleteDimensionJsonComponent(), ("SI", 3), ("EI", 4)), "RQ"),
                Host.One(Host.Run(new MoveDimensionJsonComponent(), ("SI", 0), ("EI", 1), ("DI", 3)), "RQ"),
                Host.One(Host.Run(new UpdateDimensionPropertiesJsonComponent(), ("PS", 30), ("HD", true)), "RQ"));
            Assert.Equal("Updated", Host.One(apply, "S"));
            Assert.Equal(new[] { "", "2", "1", "4" }, Host.Out(Values(id, "Data!A1:A10", "COLUMNS"), "V"));
        }

        /// <summary>
        /// A bitmap is uploaded only on a press, and the stored file is a PNG shared with anyone. A
        /// .JPG extension in upper case still gives image/jpeg. Once that file is deleted, the same
        /// path gives one error, and a URL in U passes through unchanged even when FP points at
        /// nothing.
        /// </summary>
        [Fact]
        public void GetImageUrlUploadsABitmapOrFileAndPassesAUrlThrough()
        {
            using (var bitmap = new Bitmap(8, 8))
            {
                var upload = new GetImageUrlComponent();
                Host.Feed(upload, ("T", Token), ("BM", bitmap));
                upload.ExpireSolution(true);
                Assert.Empty(Host.Out(upload, "IU"));

                Assert.True(Host.Click(upload));
                string url = Host.One(upload, "IU");
                Assert.StartsWith("https://drive.google.com/uc?id=", url);
                // The file id is the text after the first = in the returned URL.
                var file = _service.Server.GetFile(url.Substring(url.IndexOf('=') + 1));
                Assert.Equal("image/png", (string)file["mimeType"]);
                Assert.Equal("anyone", (string)file["permissions"][0]["type"]);
            }

            string path = Path.Combine(Path.GetTempPath(), "sc-upload-" + Guid.NewGuid().ToString("N") + ".JPG");
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            var fromFile = Host.Run(new GetImageUrlComponent(), ("T", Token), ("FP", path));
            string fileUrl = Host.One(fromFile, "IU");
            Assert.Equal("image/jpeg", (string)_service.Server.GetFile(fileUrl.Substring(fileUrl.IndexOf('=') + 1))["mimeType"]);
            File.Delete(path);

            var missing = Host.Run(new GetImageUrlComponent(), ("T", Token), ("FP", path));
            Assert.Single(Host.Messages(missing, GH_RuntimeMessageLevel.Error));

            var passthrough = Host.Run(new GetImageUrlComponent(), ("T", Token), ("U", "http://x/a.png"), ("FP", "/none"));
            Assert.Equal("http://x/a.png", Host.One(passthrough, "IU"));
        }
    }
}
