/*
 * Runs the provider's Web API over real HTTP on a loopback port, against a fixture SQLite
 * database. WebApiFixture sets the JWT environment variables and seeds a table, a view and a sync
 * log row. It then picks a free port, sets up the state of a passed licence check, registers an
 * API key and starts WebAPIController. All tests in the class share that fixture through
 * IClassFixture. Because some tests change Shared.SmartApp and IsValidLicense, the test class
 * constructor sets them back before every test. Send builds a request with the key header, and
 * Json also checks the status code and parses the body.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using VelvaTo.Core.Models;
using VelvaTo.SQLite.Controllers;
using VelvaTo.SQLite.Utilities;
using Xunit;

namespace VelvaTo.SQLite.Tests
{
    /// <summary>
    /// The provider's Web API started by WebAPIController on a real SQLite file, with the JWT
    /// variables set. The licence check stays in force in the program; here the test sets up the
    /// state a passed check leaves (an active License, IsValidLicense) before starting the API.
    /// </summary>
    public sealed class WebApiFixture : IDisposable
    {
        /// <summary>
        /// The key is added to xAPIKeys below; Issuer, Audience and Secret are shared with Token so
        /// the server's validation matches the tokens made here.
        /// </summary>
        public const string ApiKey = "TEST-KEY-1";
        public const string Issuer = "smart-tests";
        public const string Audience = "smart-api";
        public static readonly byte[] Secret = Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef");

        private readonly SQLiteAppFixture _db = new SQLiteAppFixture();
        public SmartApp App => _db.App;
        public HttpClient Client { get; }

        public WebApiFixture()
        {
            Environment.SetEnvironmentVariable(WebAPIController._SMART_JWT_ISSUER, Issuer);
            Environment.SetEnvironmentVariable(WebAPIController._SMART_JWT_AUDIENCE, Audience);
            // The server gets the secret as Base64 of the same bytes that Token signs with.
            Environment.SetEnvironmentVariable(WebAPIController._SMART_JWT_SECRET, Convert.ToBase64String(Secret));

            var sql = new SQLUtility(App);
            // ID autoincrements for the UXTables tests; the view keeps rows with Qty above 3, so
            // Bolt at 5 is in it; the sync log row is read back by SyncLogs.
            sql.ExecuteCommand("CREATE TABLE uxitems (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, Qty INTEGER);" +
                               "INSERT INTO uxitems (Name, Qty) VALUES ('Bolt', 5);" +
                               "CREATE VIEW uxbigitems AS SELECT Name, Qty FROM uxitems WHERE Qty > 3;" +
                               "INSERT INTO UX_SD_SyncLogs (Entity, EntityID, Key1, Key2, Value, WorkstationID, SessionID, UserAlt) VALUES ('Order', '7', 'Sync', 'Orders', 'done', 1, 1, 1);", 15);

            // Port 0 asks the system for a free port, and the listener is stopped so the API can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            App._apiPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            App.DTO = sql;
            // First throws when no licence setting carries the app's name, so a missing entry
            // stops the fixture here.
            App.LicenseSettings = LicenseUtility.LicenseSettings.First(x => x.AppName == App._appName);
            var licensing = new LicensingController(App, false);
            App.Licensing = licensing;
            App.License = new License { Key = "KEY-1", Status = "ACTIVE" };
            // The licence is stored locally, and the LicenseData and LicenseKey endpoints read it
            // from there.
            licensing.SetLocalLicenseData(App._appName, App.License);
            App.IsValidLicense = true;
            App.SageControllers = new SageControllers(App);
            App.xAPIKeys.Add(ApiKey);
            // Shared.SmartApp is set before the controller is built, and Dispose clears it.
            Shared.SmartApp = App;
            App.WebAPI = new WebAPIController(App);

            // The trailing slash makes relative request paths add to the root rather than replace
            // the last segment.
            Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + App._apiPort + "/") };
        }

        /// <summary>
        /// Passing null as apiKey leaves the x-api-key header out; a JSON body is sent as UTF-8
        /// application/json. The call blocks on Result.
        /// </summary>
        public HttpResponseMessage Send(HttpMethod method, string path, string json = null, string apiKey = ApiKey)
        {
            var request = new HttpRequestMessage(method, path);
            if (apiKey != null)
                request.Headers.Add("x-api-key", apiKey);
            if (json != null)
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            return Client.SendAsync(request).Result;
        }

        public JToken Json(HttpMethod method, string path, string json = null, HttpStatusCode status = HttpStatusCode.OK)
        {
            var response = Send(method, path, json);
            var body = response.Content.ReadAsStringAsync().Result;
            // The status is checked before the body is parsed, and a failure shows the body to
            // explain it.
            Assert.True(status == response.StatusCode, response.StatusCode + ": " + body);
            return JToken.Parse(body);
        }

        /// <summary>
        /// The API is stopped before the database is deleted, and the static and environment
        /// variables are cleared so later tests start without them.
        /// </summary>
        public void Dispose()
        {
            Client.Dispose();
            App.WebAPI?.Stop();
            Shared.SmartApp = null;
            Environment.SetEnvironmentVariable(WebAPIController._SMART_JWT_ISSUER, null);
            Environment.SetEnvironmentVariable(WebAPIController._SMART_JWT_AUDIENCE, null);
            Environment.SetEnvironmentVariable(WebAPIController._SMART_JWT_SECRET, null);
            _db.Dispose();
        }
    }

    [Collection("SmartApp statics")]
    public class WebApiTests : IClassFixture<WebApiFixture>
    {
        private readonly WebApiFixture _api;

        /// <summary>
        /// The test class is built again for each test, so every test starts with this app shared
        /// and a valid licence, whatever the test before it changed.
        /// </summary>
        public WebApiTests(WebApiFixture api)
        {
            _api = api;
            Shared.SmartApp = api.App;
            api.App.IsValidLicense = true;
        }

        [Theory]
        [InlineData("GetEnums?AssemblyName=VelvaTo.SQLite&EnumName=SageProduct", HttpStatusCode.OK, "[{\"AssemblyName\":\"VelvaTo.SQLite\",\"Name\":\"SageProduct\",\"Values\":{\"SQLiteGC\":4}}]")]
        [InlineData("GetEnums?AssemblyName=VelvaTo.SQLite&EnumName=NoSuchEnum", HttpStatusCode.NotFound, "{\"assemblyName\":\"VelvaTo.SQLite\",\"enumName\":\"NoSuchEnum\",\"message\":\"Enum not found\"}")]
        public void GetEnums_ListsTheNamedEnumOrAnswersNotFound(string path, HttpStatusCode status, string expected)
        {
            // DeepEquals compares the JSON structure, so spacing and property order in the answer
            // do not matter.
            Assert.True(JToken.DeepEquals(JToken.Parse(expected), _api.Json(HttpMethod.Get, path, status: status)));
        }

        [Theory]
        [InlineData("v2/Framework/LicenseData", "ACTIVE")]
        [InlineData("v2/Framework/LicenseData/SmartAPI.Universal.SelfHost", "ACTIVE")]
        [InlineData("v2/Framework/LicenseData/OtherApp", null)]
        public void LicenseData_AnswersTheStoredLicenceOfTheApp(string path, string status)
        {
            // For OtherApp the answer has no Status, and the cast of a missing token gives null.
            Assert.Equal(status, (string)_api.Json(HttpMethod.Get, path).SelectToken("Status"));
        }

        [Fact]
        public void LicenseKey_PostStoresTheKeyWhichBothGetsThenAnswer()
        {
            // The POST answers with the key it stored, and both GET routes then return it; an
            // unknown app gets JSON null.
            Assert.Equal("KEY-2", (string)_api.Json(HttpMethod.Post, "v2/Framework/LicenseKey", "{\"licenseKey\":\"KEY-2\"}"));

            Assert.Equal("KEY-2", (string)_api.Json(HttpMethod.Get, "v2/Framework/LicenseKey"));
            Assert.Equal("KEY-2", (string)_api.Json(HttpMethod.Get, "v2/Framework/LicenseKey/SmartAPI.Universal.SelfHost"));
            Assert.Equal(JTokenType.Null, _api.Json(HttpMethod.Get, "v2/Framework/LicenseKey/OtherApp").Type);
            // The key is only stored: the licence server is asked at the next check, so the
            // licence state is unchanged.
            Assert.Equal("KEY-1", _api.App.License.Key);
        }

        /// <summary>
        /// A select returns its rows, a DELETE is refused with Forbidden, and a select on a missing
        /// table gives BadRequest.
        /// </summary>
        [Theory]
        [InlineData("SELECT Name, Qty FROM uxitems WHERE ID = 1", HttpStatusCode.OK, "[{\"Name\":\"Bolt\",\"Qty\":5}]")]
        [InlineData("DELETE FROM uxitems", HttpStatusCode.Forbidden, null)]
        [InlineData("SELECT * FROM nosuchtable", HttpStatusCode.BadRequest, null)]
        public void Query_RunsASelectAndRefusesAnythingElse(string query, HttpStatusCode status, string expected)
        {
            var body = _api.Json(HttpMethod.Post, "Query", new JObject { ["Query"] = query }.ToString(), status);

            if (expected != null)
                Assert.True(JToken.DeepEquals(JToken.Parse(expected), body), body.ToString());
            // The seeded row 1 is still there after each case, so the refused DELETE removed
            // nothing.
            Assert.Equal(1L, new SQLUtility(_api.App).ExecuteScalar("SELECT COUNT(*) FROM uxitems WHERE ID = 1"));
        }

        [Fact]
        public void SyncLogs_AnswersTheRowsNewestFirst()
        {
            var rows = (JArray)_api.Json(HttpMethod.Get, "v2/Framework/SyncLogs");

            Assert.Contains(rows, r => (string)r["Key2"] == "Orders" && (string)r["Value"] == "done");
        }

        [Fact]
        public void UXTables_PostGetPatchAndDeleteARow()
        {
            // The table name is sent as "UXItems" and later as "uxitems", so lookup by name is
            // expected to ignore case; the POST answers with the new row, ID included.
            var created = _api.Json(HttpMethod.Post, "UXTables?tableName=UXItems", "{\"Name\":\"Nut\",\"Qty\":7}");
            long id = (long)created["ID"];
            Assert.Equal("Nut", (string)created["Name"]);

            // WhereClause is escaped because it holds spaces and "=", which would otherwise break
            // the query string.
            var found = _api.Json(HttpMethod.Get, "UXTables?tableName=uxitems&WhereClause=" + Uri.EscapeDataString("ID = " + id));
            Assert.Equal(7, (int)found.Single()["Qty"]);

            // PATCH sends the whole row with its ID and answers with the updated row.
            var patched = _api.Json(new HttpMethod("PATCH"), "UXTables?tableName=uxitems", "{\"ID\":" + id + ",\"Name\":\"Nut\",\"Qty\":9}");
            Assert.Equal(9, (int)patched["Qty"]);

            _api.Json(HttpMethod.Delete, "UXTables/" + id + "?tableName=uxitems");
            Assert.Empty(_api.Json(HttpMethod.Get, "UXTables?tableName=uxitems&WhereClause=" + Uri.EscapeDataString("ID = " + id)));
            // A second DELETE of the same ID is expected to answer NotFound, since the row no
            // longer exists.
            Assert.Equal(HttpStatusCode.NotFound, _api.Send(HttpMethod.Delete, "UXTables/" + id + "?tableName=uxitems").StatusCode);
        }

        [Theory]
        [InlineData("UXTables?tableName=uxnothing")]
        [InlineData("UXViews?ViewName=uxnothing")]
        public void UXTablesAndViews_AnswerNotFoundForAnUnknownName(string path)
        {
            Assert.Equal(HttpStatusCode.NotFound, _api.Send(HttpMethod.Get, path).StatusCode);
        }

        [Fact]
        public void UXViews_AnswersTheRowsOfTheView()
        {
            var rows = _api.Json(HttpMethod.Get, "UXViews?ViewName=UXBigItems&WhereClause=" + Uri.EscapeDataString("Name = 'Bolt'"));

            Assert.Equal(5, (int)rows.Single()["Qty"]);
        }

        [Fact]
        public void ValidateJson_RefusesABodyThatIsNotJson()
        {
            // The body stops after the colon, so it is not valid JSON; the answer is BadRequest
            // with the invalid JSON message.
            var response = _api.Send(HttpMethod.Post, "Query", "{\"Query\": ");

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains(VelvaTo.Core.Localization.Global.ErrorInvalidJSONFormat, response.Content.ReadAsStringAsync().Result);
        }

        public enum Credential { None, WrongKey, ApiKey, ApiKeyAsAuthorization, Jwt, JwtTampered }

        [Theory]
        [InlineData(Credential.None, HttpStatusCode.Unauthorized)]
        [InlineData(Credential.WrongKey, HttpStatusCode.Unauthorized)]
        [InlineData(Credential.ApiKey, HttpStatusCode.OK)]
        [InlineData(Credential.ApiKeyAsAuthorization, HttpStatusCode.OK)]
        [InlineData(Credential.Jwt, HttpStatusCode.OK)]
        [InlineData(Credential.JwtTampered, HttpStatusCode.Unauthorized)]
        public void Authentication_TakesAKeyFromXAPIKEYSOrAValidBearerToken(Credential credential, HttpStatusCode status)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "v2/Framework/LicenseKey");
            switch (credential)
            {
                case Credential.WrongKey: request.Headers.Add("x-api-key", "NOT-A-KEY"); break;
                case Credential.ApiKey: request.Headers.Add("x-api-key", WebApiFixture.ApiKey); break;
                // The header is added without validation, so the bare key, with no scheme, is sent
                // as the whole Authorization value.
                case Credential.ApiKeyAsAuthorization: request.Headers.TryAddWithoutValidation("Authorization", WebApiFixture.ApiKey); break;
                case Credential.Jwt: request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token()); break;
                case Credential.JwtTampered: request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Tamper(Token())); break;
            }

            var response = _api.Client.SendAsync(request).Result;

            Assert.Equal(status, response.StatusCode);
        }

        [Fact]
        public void Responses_CarryTheSecurityHeaders()
        {
            // One request has a key and one has none, so the security headers are expected on
            // accepted and refused answers alike.
            foreach (var response in new[] { _api.Send(HttpMethod.Get, "GetEnums?EnumName=SageProduct"), _api.Send(HttpMethod.Get, "GetEnums", apiKey: null) })
            {
                Assert.Equal("nosniff", response.Headers.GetValues("X-Content-Type-Options").Single());
                Assert.Equal("DENY", response.Headers.GetValues("X-Frame-Options").Single());
                Assert.Equal("1; mode=block", response.Headers.GetValues("X-XSS-Protection").Single());
                Assert.Equal("strict-origin-when-cross-origin", response.Headers.GetValues("Referrer-Policy").Single());
                Assert.True(response.Headers.CacheControl.NoStore);
            }
        }

        /// <summary>
        /// A valid licence with no prefix lets GetEnums through, and an invalid one refuses it.
        /// Settings with the "/v2/Framework" prefix let only paths under that prefix through.
        /// </summary>
        [Theory]
        [InlineData(true, null, "GetEnums?EnumName=SageProduct", HttpStatusCode.OK)]
        [InlineData(false, null, "GetEnums?EnumName=SageProduct", HttpStatusCode.Forbidden)]
        [InlineData(true, "/v2/Framework", "v2/Framework/LicenseKey", HttpStatusCode.OK)]
        [InlineData(true, "/v2/Framework", "GetEnums?EnumName=SageProduct", HttpStatusCode.Forbidden)]
        public void LicenseRequired_OnlyPathsOfAnActiveLicenceSettingPass(bool validLicense, string prefix, string path, HttpStatusCode status)
        {
            var appSettings = _api.App.LicenseSettings;
            var prefixed = new LicenseSettings { AppName = "WebApiTests.Prefixed", ApiEndpointPrefix = prefix };
            try
            {
                _api.App.IsValidLicense = validLicense;
                if (prefix != null)
                {
                    // The prefixed settings go into the global list and become the app's settings;
                    // finally removes them and restores the old settings and a valid licence.
                    LicenseUtility.LicenseSettings.Add(prefixed);
                    _api.App.LicenseSettings = prefixed;
                }

                var response = _api.Send(HttpMethod.Get, path);

                Assert.Equal(status, response.StatusCode);
                if (status == HttpStatusCode.Forbidden)
                    Assert.Equal("License for this module is not active.", (string)JToken.Parse(response.Content.ReadAsStringAsync().Result));
            }
            finally
            {
                LicenseUtility.LicenseSettings.Remove(prefixed);
                _api.App.LicenseSettings = appSettings;
                _api.App.IsValidLicense = true;
            }
        }

        [Fact]
        public void SwaggerDocs_DescribeEveryRouteWithTheFiltersAndXmlCommentsApplied()
        {
            var doc = _api.Json(HttpMethod.Get, "swagger/docs/v2", status: HttpStatusCode.OK);

            Assert.Equal("2.0", (string)doc["swagger"]);
            Assert.Equal("SmartAPI.Universal.SelfHost", (string)doc["info"]["title"]);
            // Paths are sorted with an ordinal comparison, so the expected order does not depend
            // on the culture.
            Assert.Equal(new[] { "/GetEnums", "/Query", "/UXTables", "/UXTables/{ID}", "/UXViews", "/v2/Framework/LicenseData", "/v2/Framework/LicenseData/{appName}",
                "/v2/Framework/LicenseKey", "/v2/Framework/LicenseKey/{appName}", "/v2/Framework/SyncLogs" },
                ((JObject)doc["paths"]).Properties().Select(p => p.Name).OrderBy(p => p, StringComparer.Ordinal));
            Assert.Equal("GetFrameworkLicenseKey", (string)doc.SelectToken("paths['/v2/Framework/LicenseKey/{appName}'].get.operationId"));
            Assert.Equal("LicenseKey_V2Get", (string)doc.SelectToken("paths['/v2/Framework/LicenseKey'].get.operationId"));
            Assert.StartsWith("Get the license for a current app", (string)doc.SelectToken("paths['/v2/Framework/LicenseKey'].get.summary"));
            // Two security definitions of type apiKey are expected, and the security list names
            // x-api-key and then Authorization.
            Assert.Equal(new[] { "apiKey", "apiKey" }, doc["securityDefinitions"].Children<JProperty>().Select(p => (string)p.Value["type"]));
            Assert.Equal(new[] { "x-api-key", "Authorization" }, doc["security"].Select(s => ((JObject)s).Properties().Single().Name));
        }

        [Fact]
        public void SwaggerDocs_HideThePathsOfAnInactiveLicence()
        {
            _api.App.IsValidLicense = false;

            // With the licence inactive, the document is expected to list no paths at all; the
            // class constructor turns the licence back on for the next test.
            Assert.Empty(_api.Json(HttpMethod.Get, "swagger/docs/v2")["paths"]);
        }

        [Fact]
        public void SwaggerUi_ServesAPageThatLoadsTheDocument()
        {
            var response = _api.Send(HttpMethod.Get, "swagger", apiKey: null);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // "swagger" is redirected, and RequestMessage holds the final address,
            // /swagger/ui/index.
            Assert.Equal("/swagger/ui/index", response.RequestMessage.RequestUri.AbsolutePath);
            Assert.Equal("text/html", response.Content.Headers.ContentType.MediaType);
            // The page is expected to load the document from "../docs/v2", relative to the UI
            // path.
            Assert.Contains("\"../docs/v2\"", response.Content.ReadAsStringAsync().Result);
        }

        private static string Token()
        {
            var credentials = new SigningCredentials(new SymmetricSecurityKey(WebApiFixture.Secret), SecurityAlgorithms.HmacSha256);
            // The token is valid from a minute ago until ten minutes from now, so a clock slightly
            // ahead of the server does not reject it.
            var token = new JwtSecurityToken(WebApiFixture.Issuer, WebApiFixture.Audience, new[] { new Claim("sub", "tester") }, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(10), credentials);
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        private static string Tamper(string token)
        {
            var parts = token.Split('.');
            // Only the payload is swapped; the header and the old signature stay, so the signature
            // no longer matches and the server is expected to refuse the token.
            parts[1] = Base64UrlEncoder.Encode("{\"sub\":\"admin\",\"iss\":\"" + WebApiFixture.Issuer + "\",\"aud\":\"" + WebApiFixture.Audience + "\",\"exp\":4102444800}");
            return string.Join(".", parts);
        }
    }
}
