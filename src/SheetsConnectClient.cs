/*
 * Wraps Google Sheets and Drive REST calls in async methods. Each method builds a
 * bearer-authorized request, sends it through the instance's single HttpClient and folds the
 * outcome into a three-part tuple. Item1 tells success, Item2 holds the response body (or a URL)
 * on success, and Item3 holds the error text on failure. None of the public calls throws, because
 * each one turns any exception into a failed tuple. Sheets paths are relative to the client's base
 * address, while Drive calls use absolute URLs fixed at construction. The image upload is the only
 * two-step flow: the file is stored first and shared second.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace SheetsConnect
{
    /// <summary>
    /// Token, base address and Drive URLs are fixed once constructed, so a changed token or API
    /// root needs a new instance.
    /// </summary>
    public sealed class SheetsConnectClient
    {
        private readonly HttpClient _http;
        private readonly string _token;
        private readonly string DriveFilesUrl;
        private readonly string DriveUploadUrl;

        public SheetsConnectClient(string token)
        {
            // A null token is treated as empty, and surrounding whitespace is dropped before the
            // token goes into the Authorization header.
            _token = (token ?? "").Trim();
            // SHEETS_CONNECT_API_ROOT (e.g. "http://127.0.0.1:8085/"), when set, serves both the
            // Sheets and the Drive paths; unset, Google's hosts are used.
            string apiRoot = Environment.GetEnvironmentVariable("SHEETS_CONNECT_API_ROOT");
            // With the root set, Drive paths are appended to it by plain concatenation, so the
            // root needs its trailing slash or the path segments run together.
            DriveFilesUrl = (apiRoot ?? "https://www.googleapis.com/") + "drive/v3/files";
            DriveUploadUrl = (apiRoot ?? "https://www.googleapis.com/") + "upload/drive/v3/files";
            // Relative paths such as v4/spreadsheets resolve against this base; URI resolution
            // keeps the base's last segment only when that segment ends with a slash.
            _http = new HttpClient { BaseAddress = new Uri(apiRoot ?? "https://sheets.googleapis.com/") };
        }

        /// <summary>
        /// Every call builds its message here so each request carries the same bearer header. A
        /// fresh message is needed per send, because an HttpRequestMessage cannot be sent twice.
        /// </summary>
        private HttpRequestMessage NewRequest(HttpMethod method, string urlOrRelative)
        {
            return new HttpRequestMessage(method, urlOrRelative)
            {
                Headers = { Authorization = new AuthenticationHeaderValue("Bearer", _token) }
            };
        }

        /// <summary>
        /// Fetches spreadsheet metadata. When fields is given, it is escaped into one query
        /// parameter that narrows which parts the API returns.
        /// </summary>
        public async Task<Tuple<bool, string, string>> GetSpreadsheetAsync(
            string spreadsheetId, string fields = null)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(spreadsheetId))
                    return Fail("Spreadsheet ID is empty.");

                // The ID is escaped so characters such as / or ? cannot alter the path.
                string url = "v4/spreadsheets/" + Uri.EscapeDataString(spreadsheetId);
                if (!string.IsNullOrWhiteSpace(fields))
                    url += "?fields=" + Uri.EscapeDataString(fields);

                var req = NewRequest(HttpMethod.Get, url);
                var res = await _http.SendAsync(req).ConfigureAwait(false);
                string body = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
                // A failed status keeps the code, reason and raw body together so the caller can
                // show the API's own error text.
                if (!res.IsSuccessStatusCode)
                    return Fail("HTTP " + (int)res.StatusCode + " " + res.ReasonPhrase + "\n" + body);
                return Ok(body);
            }
            catch (Exception ex)
            {
                // Network faults and any other exception become a failed tuple carrying the full
                // exception text.
                return Fail(ex.ToString());
            }
        }

        /// <summary>
        /// Posts caller-built JSON as-is. The body is not parsed here, only checked for being
        /// non-blank.
        /// </summary>
        public async Task<Tuple<bool, string, string>> CreateSpreadsheetAsync(string bodyJson)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(bodyJson))
                    return Fail("Spreadsheet JSON is empty.");

                var req = NewRequest(HttpMethod.Post, "v4/spreadsheets");
                req.Content = new StringContent(bodyJson, Encoding.UTF8, "application/json");
                var res = await _http.SendAsync(req).ConfigureAwait(false);
                string body = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!res.IsSuccessStatusCode)
                    return Fail("HTTP " + (int)res.StatusCode + " " + res.ReasonPhrase + "\n" + body);
                return Ok(body);
            }
            catch (Exception ex)
            {
                return Fail(ex.ToString());
            }
        }

        /// <summary>
        /// requestsJson must already be a JSON array, because it is spliced unparsed into the
        /// requests property.
        /// </summary>
        public async Task<Tuple<bool, string, string>> BatchUpdateSpreadsheetAsync(
            string spreadsheetId, string requestsJson)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(spreadsheetId))
                    return Fail("Spreadsheet ID is empty.");
                if (String.IsNullOrWhiteSpace(requestsJson))
                    return Fail("Requests JSON is empty.");

                string url = "v4/spreadsheets/" + Uri.EscapeDataString(spreadsheetId) + ":batchUpdate";
                // For example, [{...}] becomes {"requests":[{...}]}; a non-array or malformed
                // string is rejected only by the server.
                string payload = "{\"requests\":" + requestsJson + "}";

                var req = NewRequest(HttpMethod.Post, url);
                req.Content = new StringContent(payload, Encoding.UTF8, "application/json");
                var res = await _http.SendAsync(req).ConfigureAwait(false);
                string body = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!res.IsSuccessStatusCode)
                    return Fail("HTTP " + (int)res.StatusCode + " " + res.ReasonPhrase + "\n" + body);
                return Ok(body);
            }
            catch (Exception ex)
            {
                return Fail(ex.ToString());
            }
        }

        // Read a cell range from a spreadsheet (GET ...values/{range}).
        // majorDimension / valueRenderOption are optional and passed through as given.
        public async Task<Tuple<bool, string, string>> GetValuesAsync(
            string spreadsheetId, string range,
            string majorDimension = null, string valueRenderOption = null)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(spreadsheetId))
                    return Fail("Spreadsheet ID is empty.");
                if (String.IsNullOrWhiteSpace(range))
                    return Fail("Range is empty.");

                string url = "v4/spreadsheets/" + Uri.EscapeDataString(spreadsheetId)
                    + "/values/" + Uri.EscapeDataString(range);
                // Starts empty so Append picks ? for the first option and & for the next, for
                // example ?majorDimension=ROWS&valueRenderOption=FORMULA when both are set.
                string query = "";
                if (!String.IsNullOrWhiteSpace(majorDimension))
                    query = Append(query, "majorDimension", majorDimension);
                if (!String.IsNullOrWhiteSpace(valueRenderOption))
                    query = Append(query, "valueRenderOption", valueRenderOption);
                url += query;

                var req = NewRequest(HttpMethod.Get, url);
                var res = await _http.SendAsync(req).ConfigureAwait(false);
                string body = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!res.IsSuccessStatusCode)
                    return Fail("HTTP " + (int)res.StatusCode + " " + res.ReasonPhrase + "\n" + body);
                return Ok(body);
            }
            catch (Exception ex)
            {
                return Fail(ex.ToString());
            }
        }

        // Blank out a cell range, leaving formatting intact (POST ...values/{range}:clear).
        public async Task<Tuple<bool, string, string>> ClearValuesAsync(
            string spreadsheetId, string range)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(spreadsheetId))
                    return Fail("Spreadsheet ID is empty.");
                if (String.IsNullOrWhiteSpace(range))
                    return Fail("Range is empty.");

                // The range is escaped as one path segment, so spaces, slashes or colons inside it
                // are encoded and only the appended :clear stays literal.
                string url = "v4/spreadsheets/" + Uri.EscapeDataString(spreadsheetId)
                    + "/values/" + Uri.EscapeDataString(range) + ":clear";

                var req = NewRequest(HttpMethod.Post, url);
                // ClearValuesRequest has no fields but still wants a JSON body.
                req.Content = new StringContent("{}", Encoding.UTF8, "application/json");
                var res = await _http.SendAsync(req).ConfigureAwait(false);
                string body = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!res.IsSuccessStatusCode)
                    return Fail("HTTP " + (int)res.StatusCode + " " + res.ReasonPhrase + "\n" + body);
                return Ok(body);
            }
            catch (Exception ex)
            {
                return Fail(ex.ToString());
            }
        }

        /// <summary>
        /// Uploads image bytes to Drive and grants anyone read access. It returns a URL built from
        /// the new file id in Item2, not a response body. If sharing fails, the file stays uploaded
        /// and the error names its id.
        /// </summary>
        public async Task<Tuple<bool, string, string>> UploadImageAndGetUrlAsync(
            byte[] imageBytes, string fileName, string mimeType)
        {
            try
            {
                if (imageBytes == null || imageBytes.Length == 0)
                    return Fail("Image data is empty.");

                // The multipart upload sends metadata and bytes in one request. fields=id trims
                // the response to the new file's id, which is all the sharing step needs.
                string url = DriveUploadUrl + "?uploadType=multipart&fields=" + Uri.EscapeDataString("id");

                // A blank file name falls back to image.png. mimeType is used as given here and
                // for the byte part.
                var metadata = new JObject
                {
                    ["name"] = String.IsNullOrWhiteSpace(fileName) ? "image.png" : fileName,
                    ["mimeType"] = mimeType
                };

                // Parts go out in the order added, JSON metadata first and bytes second. Disposing
                // the multipart content also disposes both parts.
                using (var content = new MultipartContent("related"))
                {
                    var metaPart = new StringContent(metadata.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");
                    var bytesPart = new ByteArrayContent(imageBytes);
                    // A null or malformed mimeType makes this header constructor throw, and the
                    // catch below turns that into a failed result.
                    bytesPart.Headers.ContentType = new MediaTypeHeaderValue(mimeType);
                    content.Add(metaPart);
                    content.Add(bytesPart);

                    var req = NewRequest(HttpMethod.Post, url);
                    req.Content = content;

                    var uploadRes = await _http.SendAsync(req).ConfigureAwait(false);
                    string respBody = await uploadRes.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!uploadRes.IsSuccessStatusCode)
                        return Fail("HTTP " + (int)uploadRes.StatusCode + " " + uploadRes.ReasonPhrase + "\n" + respBody);

                    // Parse throws on a non-JSON body, and the catch reports that. A missing or
                    // blank id gets its own message instead.
                    string fileId = (string)JObject.Parse(respBody)["id"];
                    if (string.IsNullOrWhiteSpace(fileId))
                        return Fail("Upload succeeded but response had no file id:\n" + respBody);

                    // Make it world-readable so IMAGE() can fetch it.
                    var permReq = NewRequest(HttpMethod.Post, DriveFilesUrl + "/" + Uri.EscapeDataString(fileId) + "/permissions");
                    var permJson = new JObject
                    {
                        ["role"] = "reader",
                        ["type"] = "anyone"
                    };
                    permReq.Content = new StringContent(permJson.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");

                    var permRes = await _http.SendAsync(permReq).ConfigureAwait(false);
                    string permBody = await permRes.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!permRes.IsSuccessStatusCode)
                        return Fail("Uploaded (id=" + fileId + ") but could not make it link-public: "
                            + "HTTP " + (int)permRes.StatusCode + " " + permRes.ReasonPhrase + "\n" + permBody);

                    // This result is built only from the file id, not from the permission
                    // response.
                    return Ok("https://drive.google.com/uc?id=" + fileId);
                }
            }
            catch (Exception ex)
            {
                return Fail(ex.ToString());
            }
        }

        /// <summary>
        /// Adds one escaped key=value pair and chooses ? or &amp; by whether the query is still
        /// empty; for example, Append("", "a", "x y") gives ?a=x%20y.
        /// </summary>
        private static string Append(string query, string key, string value)
        {
            string separator = String.IsNullOrEmpty(query) ? "?" : "&";
            return query + separator + key + "=" + Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Success tuple whose Item3 is an empty string, not null.
        /// </summary>
        private static Tuple<bool, string, string> Ok(string body)
        {
            return new Tuple<bool, string, string>(true, body, "");
        }

        /// <summary>
        /// Failure tuple whose Item2 is empty, so callers test Item1 before using the body.
        /// </summary>
        private static Tuple<bool, string, string> Fail(string error)
        {
            return new Tuple<bool, string, string>(false, "", error);
        }
    }
}
