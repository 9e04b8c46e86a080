// Stand-in for the Google Sheets v4 and Drive v3 REST services: a small working server on
// 127.0.0.1 with only the endpoints the plug-in's client calls, keeping its spreadsheets and files
// in memory. Sign-in is not rebuilt: any non-empty Bearer token is accepted. Formulas are stored
// and read back as their text; they are not evaluated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SheetsApi
{
    /// <summary>A failed call: the HTTP status, the service's status word and its message.</summary>
    public class ApiException : Exception
    {
        public ApiException(int code, string status, string message) : base(message)
        {
            Code = code;
            Status = status;
        }

        public int Code { get; }
        public string Status { get; }

        public static ApiException BadRequest(string message) => new ApiException(400, "INVALID_ARGUMENT", message);
        public static ApiException NotFound() => new ApiException(404, "NOT_FOUND", "Requested entity was not found.");
    }

    public sealed class SheetsApiServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Spreadsheet> _spreadsheets = new Dictionary<string, Spreadsheet>();
        private readonly Dictionary<string, JObject> _files = new Dictionary<string, JObject>();
        private Thread _thread;

        public SheetsApiServer(int port)
        {
            Root = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Root);
        }

        /// <summary>The address the plug-in's SHEETS_CONNECT_API_ROOT points at.</summary>
        public string Root { get; }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int code = 200;
            JToken answer;
            try
            {
                answer = Route(context.Request);
            }
            catch (ApiException ex)
            {
                code = ex.Code;
                answer = Error(ex.Code, ex.Status, ex.Message);
            }
            catch (JsonException ex)
            {
                code = 400;
                answer = Error(400, "INVALID_ARGUMENT", "Invalid JSON payload received. " + ex.Message);
            }
            catch (Exception ex)
            {
                code = 500;
                answer = Error(500, "INTERNAL", ex.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.Indented));
            context.Response.StatusCode = code;
            context.Response.ContentType = "application/json; charset=UTF-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static JObject Error(int code, string status, string message)
        {
            return new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message, ["status"] = status } };
        }

        private JToken Route(HttpListenerRequest request)
        {
            string auth = request.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || auth.Substring(7).Trim().Length == 0)
                throw new ApiException(401, "UNAUTHENTICATED",
                    "Request is missing required authentication credential. Expected OAuth 2 access token.");

            // Segments stay escaped until split, so an escaped ':' or '/' in an id or a range is
            // never taken for a separator.
            string raw = request.RawUrl;
            int q = raw.IndexOf('?');
            string path = q < 0 ? raw : raw.Substring(0, q);
            string[] parts = path.Trim('/').Split('/');
            string method = request.HttpMethod;
            lock (_spreadsheets)
            {
                if (method == "POST" && path == "/v4/spreadsheets")
                    return Create(ReadJson(request));
                if (parts.Length >= 3 && parts[0] == "v4" && parts[1] == "spreadsheets")
                {
                    string[] idAndVerb = parts[2].Split(':');
                    Spreadsheet book = Find(Uri.UnescapeDataString(idAndVerb[0]));
                    // Only the fields query parameter is read on this call; the includeGridData
                    // and ranges parameters, which the Sheets API honours here, are ignored, so no
                    // cell data ever comes back in the resource.
                    if (parts.Length == 3 && method == "GET" && idAndVerb.Length == 1)
                        return FieldMask.Trim(book.Resource(), request.QueryString["fields"]);
                    if (parts.Length == 3 && method == "POST" && idAndVerb.Length == 2 && idAndVerb[1] == "batchUpdate")
                        return BatchUpdate(book, ReadJson(request));
                    if (parts.Length == 5 && parts[3] == "values")
                    {
                        string[] rangeAndVerb = parts[4].Split(':');
                        string range = Uri.UnescapeDataString(rangeAndVerb[0]);
                        if (method == "GET" && rangeAndVerb.Length == 1)
                            return book.GetValues(range, request.QueryString["majorDimension"], request.QueryString["valueRenderOption"]);
                        if (method == "POST" && rangeAndVerb.Length == 2 && rangeAndVerb[1] == "clear")
                            return book.ClearValues(range);
                    }
                }
                if (method == "POST" && path == "/upload/drive/v3/files")
                    return FieldMask.Trim(Upload(request), request.QueryString["fields"]);
                if (method == "POST" && parts.Length == 5 && parts[0] == "drive" && parts[2] == "files" && parts[4] == "permissions")
                    return Permit(Uri.UnescapeDataString(parts[3]), request);
            }
            throw ApiException.NotFound();
        }

        private static JObject ReadJson(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return JObject.Parse(reader.ReadToEnd());
        }

        private Spreadsheet Find(string id)
        {
            if (!_spreadsheets.TryGetValue(id, out var book)) throw ApiException.NotFound();
            return book;
        }

        private JObject Create(JObject body)
        {
            var book = new Spreadsheet(body);
            _spreadsheets[book.Id] = book;
            return book.Resource();
        }

        /// <summary>All or none: the requests are applied in order to a copy, which replaces the
        /// stored spreadsheet only when every request succeeded.</summary>
        private JObject BatchUpdate(Spreadsheet book, JObject body)
        {
            // Only requests is read from the body; includeSpreadsheetInResponse and the related
            // options the Sheets API accepts are ignored, so the replies never carry the updated
            // spreadsheet.
            var requests = body["requests"] as JArray ?? throw ApiException.BadRequest("Invalid JSON payload: 'requests' must be an array.");
            Spreadsheet copy = book.Clone();
            var replies = new JArray();
            for (int i = 0; i < requests.Count; i++)
            {
                var request = requests[i] as JObject;
                var kind = request?.Properties().FirstOrDefault();
                try
                {
                    if (kind == null || request.Count != 1 || !(kind.Value is JObject))
                        throw ApiException.BadRequest("Must specify exactly one kind of request.");
                    replies.Add(Requests.Apply(copy, kind.Name, (JObject)kind.Value));
                }
                catch (Exception ex) when (!(ex is ApiException api) || api.Code == 400)
                {
                    throw ApiException.BadRequest("Invalid requests[" + i + "]" + (kind == null ? "" : "." + kind.Name) + ": " + ex.Message);
                }
            }
            _spreadsheets[book.Id] = copy;
            return new JObject { ["spreadsheetId"] = book.Id, ["replies"] = replies };
        }

        /// <summary>A multipart/related upload: the JSON metadata part, then the file's bytes.</summary>
        private JObject Upload(HttpListenerRequest request)
        {
            if (request.QueryString["uploadType"] != "multipart")
                throw ApiException.BadRequest("Only uploadType=multipart is served here.");
            string contentType = request.ContentType ?? "";
            int b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (!contentType.StartsWith("multipart/related") || b < 0)
                throw ApiException.BadRequest("Expected a multipart/related body with a boundary.");
            string boundary = contentType.Substring(b + 9).Split(';')[0].Trim().Trim('"');

            byte[] body;
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            var parts = Multipart.Split(body, boundary);
            if (parts.Count != 2)
                throw ApiException.BadRequest("Expected two parts: the metadata, then the media.");
            var metadata = JObject.Parse(Encoding.UTF8.GetString(parts[0]));

            string id = Guid.NewGuid().ToString("N");
            // Unlike Drive, this stub does not take the media part's own Content-Type when the
            // metadata gives no mimeType, and a Google Docs type in the metadata does not convert
            // the upload; the media bytes are only counted for size, not kept.
            var file = new JObject
            {
                ["kind"] = "drive#file",
                ["id"] = id,
                ["name"] = (string)metadata["name"] ?? "Untitled",
                ["mimeType"] = (string)metadata["mimeType"] ?? "application/octet-stream",
                ["size"] = parts[1].Length.ToString(),
                ["permissions"] = new JArray()
            };
            _files[id] = file;
            return new JObject { ["kind"] = "drive#file", ["id"] = id, ["name"] = file["name"], ["mimeType"] = file["mimeType"] };
        }

        private JObject Permit(string fileId, HttpListenerRequest request)
        {
            if (!_files.TryGetValue(fileId, out var file)) throw ApiException.NotFound();
            JObject permission = ReadJson(request);
            string type = (string)permission["type"], role = (string)permission["role"];
            // Only the presence of type and role is checked here, whereas Drive also rejects an
            // unknown role and a user or group grant without an email address.
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(role))
                throw ApiException.BadRequest("The permission type and role are required.");
            permission["kind"] = "drive#permission";
            permission["id"] = type == "anyone" ? "anyoneWithLink" : Guid.NewGuid().ToString("N");
            ((JArray)file["permissions"]).Add(permission);
            return permission;
        }

        /// <summary>The files uploaded so far, with their permissions (for tests).</summary>
        public JObject GetFile(string id)
        {
            lock (_spreadsheets) return _files.TryGetValue(id, out var file) ? (JObject)file.DeepClone() : null;
        }

        public static void Main(string[] args)
        {
            int port = 8085;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            using (var server = new SheetsApiServer(port))
            {
                server.Start();
                Console.WriteLine("Sheets and Drive stand-in listening on " + server.Root);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }

    internal static class Multipart
    {
        /// <summary>The bodies of the parts between "--boundary" lines, headers stripped.</summary>
        public static List<byte[]> Split(byte[] body, string boundary)
        {
            byte[] marker = Encoding.ASCII.GetBytes("--" + boundary);
            var starts = new List<int>();
            for (int i = IndexOf(body, marker, 0); i >= 0; i = IndexOf(body, marker, i + marker.Length))
                starts.Add(i);
            var parts = new List<byte[]>();
            for (int k = 0; k + 1 < starts.Count; k++)
            {
                int from = starts[k] + marker.Length;
                int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), from);
                if (headersEnd < 0 || headersEnd > starts[k + 1]) continue;
                int start = headersEnd + 4, end = starts[k + 1] - 2; // the CRLF before the next marker
                parts.Add(body.Skip(start).Take(Math.Max(0, end - start)).ToArray());
            }
            return parts;
        }

        private static int IndexOf(byte[] haystack, byte[] needle, int from)
        {
            for (int i = from; i <= haystack.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && haystack[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
