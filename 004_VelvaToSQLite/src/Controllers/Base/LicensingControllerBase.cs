/*
 * Decides whether the running app is licensed and keeps a local copy of the license in the SQLite
 * ConfGeneric table. Init looks up the app's LicenseSettings. It then either matches module names
 * against the company module list (GetSage) or reads the stored key, checks it remotely through
 * the subclass's GetRemote, caches the answer, and falls back to the cached copy when the server
 * gives nothing usable (GetJaldaZo). Outcomes land in SmartApp.License and in IsValidLicense,
 * which Init copies to SmartApp at the end. The async methods fetch a bearer token from the auth
 * endpoint and post a license payload with it.
 */
using Newtonsoft.Json;
using VelvaTo.Core.Extensions;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.Interfaces;
using VelvaTo.SQLite.Utilities;
using VelvaTo.SQLite.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using LicenseSettings = VelvaTo.Core.Models.LicenseSettings;
using License = VelvaTo.Core.Models.License;

namespace VelvaTo.SQLite.Controllers.Base
{
    /// <summary>
    /// Subclasses supply the remote calls; local storage, the validation rules and the HTTP token
    /// flow live here.
    /// </summary>
    public abstract class LicensingControllerBase : ILicensing<License>
    {
        // A max de tentativas
        private int _licenseCheckAttempts = 0;
        /// <summary>
        /// Only counted failures climb toward this limit, and _licenseCheckAttempts is never reset,
        /// so counts add up over the instance's lifetime.
        /// </summary>
        private const int MaxLicenseCheckAttempts = 100;

        // ReSharper disable once InconsistentNaming
        private const string AuthUrl = "auth.php";

        // ReSharper disable once InconsistentNaming
        private const string LicenseUrl = "lics.php";

        #region ILicensing implementation
        /// <summary>
        /// GetJaldaZo treats a null result or an ErrorCode of -1 as no usable server answer and
        /// falls back to the local copy.
        /// </summary>
        public abstract License GetRemote(string appName, string key, string fiscalNumber);
        public abstract License SetRemoteNotes(string appName, string key, string fiscalNumber, string notes);
        #endregion ILicensing implementation

        #region Constructors
        /// <summary>
        /// Url is the server base; endpoint names are appended after a slash, so a base that
        /// already ends in a slash yields a doubled one.
        /// </summary>
        protected LicensingControllerBase(ISmartApp smartApp, string url, bool canShowMessages = true)
        {
            SmartApp = smartApp;
            CanShowMessages = canShowMessages;
            Url = url;
        }
        #endregion Constructors

        #region Public Properties
        public ISmartApp SmartApp { get; set; }
        /// <summary>
        /// Key2 values that tell apart the two ConfGeneric rows kept per app: the raw key and the
        /// Base64 license JSON.
        /// </summary>
        public string Key2LicenseKey { get; } = "LicenseKey";
        public string Key2LicenseData { get; } = "License";
        /// <summary>
        /// Starts true and is only ever cleared by the invalid-license paths; nothing in this class
        /// sets it back to true.
        /// </summary>
        public bool IsValidLicense { get; set; } = true;
        public bool CanShowMessages { get; set; } = true;
        protected string Url { get; set; }

        #endregion Public Properties

        #region ILicensing implementation

        /// <summary>
        /// Decodes the Base64 text written by SetLocalLicenseData as UTF-8 JSON and deserializes it
        /// with the core converter settings; when no row exists it returns null.
        /// </summary>
        public License GetLocalLicenseData(string appName)
        {
            var value = new SQLUtility(SmartApp).ExecuteCommandScalar($"select SettingValue from ConfGeneric where Key1 = '{EscapeSql(appName)}' and Key2 = '{Key2LicenseData}' limit 1;", null);

            if (value != null)
                return JsonConvert.DeserializeObject<License>(Encoding.UTF8.GetString(Convert.FromBase64String(value.ToString())), VelvaTo.Core.Converters.Converter.Settings);

            return null;
        }

        public License GetLocalLicenseData()
        {
            return GetLocalLicenseData(SmartApp._appName);
        }

        public string GetLocalLicenseKey(string appName)
        {
            // Returns the raw key saved by SetLocalLicenseKey, or null when the app has none
            // stored.
            var value = new SQLUtility(SmartApp).ExecuteCommandScalar($"select SettingValue from ConfGeneric where Key1 = '{EscapeSql(appName)}' and Key2 = '{Key2LicenseKey}';", null);
            return value?.ToString();
        }

        public void GetSage(string moduleName)
        {

        }

        /// <summary>
        /// Check if the license exist on tb_SM_License.
        /// </summary>
        /// <param name="moduleNames">The license that needs to be validated.</param>
        public void GetSage(List<string> moduleNames)
        {
            // Matching is case-insensitive under the current culture and keeps the order of
            // moduleNames, so the first requested module found in the company list becomes the
            // key. Example: requested [X, Y] against company list [y] gives key Y.
            var sageModulesList = new LicenseUtility(SmartApp).GetCompanyModulesList();
            var sageModules = moduleNames.Where(moduleName => sageModulesList.Any(m => string.Equals(moduleName, m, StringComparison.CurrentCultureIgnoreCase))).ToList();

            if (sageModules.Any())
            {
                var key = sageModules.FirstOrDefault();
                // A license marked ACTIVE is built locally with no remote check; IsValidLicense is
                // not touched on either branch of this method.
                SmartApp.License = new License
                {
                    Key = key,
                    Status = "ACTIVE",
                };
                return;
            }

            var appProject = string.Join(", ", moduleNames);
            // When nothing matches, a message box lists the requested and the available modules,
            // and SmartApp.License keeps its previous value.
            MessageBox.Show($"{Core.Localization.Global.InfoTheModel} {appProject} {Core.Localization.Global.InfoNotExistOnLicense} {string.Join(",", sageModulesList)}", SmartApp._appName, MessageBoxButtons.OK);
        }

        public void GetJaldaZo(bool countCheckAttemps = false, string appName = "")
        {

            // An empty appName falls back to the running app's name.
            var name = string.IsNullOrEmpty(appName) ? SmartApp._appName : appName;

            var licenseKey = new SQLUtility(SmartApp).ExecuteCommandScalar($"select SettingValue from ConfGeneric where Key1 = '{EscapeSql(name)}' and Key2 = '{Key2LicenseKey}';", null)?.ToString();

            // No stored key: an interactive EXE shows the license dialog, otherwise
            // InvalidJaldaZoLicense runs without counting, which marks the license invalid at
            // once.
            if (licenseKey == null)
            {
                if (SmartApp.LicenseSettings.EXE && CanShowMessages)
                    SetJaldaZo();
                else
                    InvalidJaldaZoLicense(string.Empty);
            }

            // Verify on License Server
            if (licenseKey != null)
            {
                // The remote result replaces SmartApp.License; with an ErrorCode of -1 it is not
                // validated or cached here and the local copy is used further down.
                SmartApp.License = GetRemote(name, licenseKey, SmartApp._fiscalNumber);

                if (SmartApp.License != null && SmartApp.License.ErrorCode != -1)
                {
                    // A license counts only if its Status is ACTIVE in any case and its product
                    // name or ID passes ValidateLicenseNameID.
                    if (!SmartApp.License.Status.Equals("ACTIVE", StringComparison.OrdinalIgnoreCase) ||
                    !ValidateLicenseNameID(name, SmartApp.License.Productname, Convert.ToInt32(SmartApp.License.ProductID)))
                    {
                        SmartApp.Logger.Info($"EXE: {SmartApp.LicenseSettings.EXE}. CanShowMessages: {CanShowMessages}. Showing license dialog at {GetType().Name}.{MethodBase.GetCurrentMethod().Name}");

                        if (SmartApp.LicenseSettings.EXE && CanShowMessages)
                            SetJaldaZo();
                        else
                            InvalidJaldaZoLicense(SmartApp.License != null ? JsonConvert.SerializeObject(SmartApp.License) : string.Empty);
                    }

                    // Any usable server answer is cached, even an inactive one, so a later offline
                    // start sees the same status.
                    SetLocalLicenseData(name, SmartApp.License);
                }
            }

            // Falls back to the cached license when the server returned null or ErrorCode -1; this
            // also covers the no-key path.
            if (SmartApp.License == null || SmartApp.License.ErrorCode == -1)
                SmartApp.License = GetLocalLicenseData(name);

            // Final gate: with no license from either source, or one that is not ACTIVE, the app
            // is marked invalid and InvalidJaldaZoLicense reports it.
            if (SmartApp.License == null || (SmartApp.License != null && !SmartApp.License.Status.Equals("ACTIVE", StringComparison.OrdinalIgnoreCase)))
            {
                IsValidLicense = false;
                InvalidJaldaZoLicense(SmartApp.License != null ? JsonConvert.SerializeObject(SmartApp.License) : string.Empty);
            }
        }

        public List<LicenseSettings> GetLicensesToSearch()
        {

            var licenseListToSearch = new List<LicenseSettings>();

            // First throws when LicenseUtility has no settings for the running app. The result
            // starts with those settings, followed by the compatible apps in listed order.
            // Compatible names without a settings entry are skipped.
            var licenseSettings = LicenseUtility.LicenseSettings.First(x => x.AppName.Equals(SmartApp._appName, StringComparison.OrdinalIgnoreCase));
            licenseListToSearch.Add(licenseSettings);

            licenseSettings.CompatibleAppNames?.ForEach(appName =>
            {
                licenseSettings = LicenseUtility.LicenseSettings.FirstOrDefault(x => x.AppName.Equals(appName, StringComparison.OrdinalIgnoreCase));
                if (licenseSettings != null)
                    licenseListToSearch.Add(licenseSettings);
            });

            return licenseListToSearch;
        }

        public void Init(bool showJaldaZoLicenseDialog = true, bool countCheckAttemps = false)
        {

            // Throws here as well when the running app has no LicenseSettings entry.
            var licenseSettings = LicenseUtility.LicenseSettings.First(x => x.AppName.Equals(SmartApp._appName, StringComparison.OrdinalIgnoreCase));

            // Verify license
            if (licenseSettings.ValidateLicense && SmartApp.IsValidConfig)
                if (licenseSettings.SageLicensing)
                {
                    // A single ModuleName takes precedence over the ModuleNames list.
                    if (!string.IsNullOrEmpty(licenseSettings.ModuleName))
                        GetSage(licenseSettings.ModuleName);
                    else
                        GetSage(licenseSettings.ModuleNames);
                }
                else
                {
                    // With showJaldaZoLicenseDialog false the key-based check is skipped entirely
                    // and IsValidLicense keeps its current value.
                    if (showJaldaZoLicenseDialog)
                        GetJaldaZo(countCheckAttemps, SmartApp._appName);
                }

            // Runs whether or not any validation happened, so every started app gets its project
            // row.
            SetLocalProject(SmartApp._appName);

            // Must come after the checks above, since they are what may clear IsValidLicense.
            SmartApp.IsValidLicense = IsValidLicense;
        }

        /// <summary>
        /// Checks a key against the server without touching SmartApp.License or the local cache. A
        /// null reply, or a failed status or name check, logs an error and returns false.
        /// </summary>
        public bool IsValidJaldaZoLicense(string key)
        {
            var isValidLicense = true;
            var license = GetRemote(SmartApp._appName, key, SmartApp._fiscalNumber);

            if (license != null)
            {
                if (!license.Status.Equals("ACTIVE", StringComparison.OrdinalIgnoreCase) ||
                    !ValidateLicenseNameID(SmartApp._appName, license.Productname, Convert.ToInt32(license.ProductID)))
                {
                    isValidLicense = false;
                    SmartApp.Logger.Error(Core.Localization.Global.InfoLicenseNotValid + ". AppName: " + SmartApp._appName + ". Status: " + license.Status);
                }
            }
            else
            {
                SmartApp.Logger.Error(Core.Localization.Global.InfoEmptyLicense);
                isValidLicense = false;
            }

            return isValidLicense;
        }

        public void SetLocalLicenseData(string appName, License license)
        {
            var licenseSerialized = JsonConvert.SerializeObject(license);
            // Stored as Base64 text of the serialized JSON, the form GetLocalLicenseData decodes.
            var licenseBase64 = Convert.ToBase64String(Encoding.ASCII.GetBytes(licenseSerialized));

            // Upsert keyed on (Key1, Key2). SQLite needs a unique constraint on those columns for
            // this ON CONFLICT target, and on conflict every listed column of the existing row is
            // overwritten.
            new SQLUtility(SmartApp).ExecuteCommand($@"
                INSERT INTO ConfGeneric (
                    Key1, Key2, SettingValue, ExportToBranch, ExportToStore, ExportToHeadOffice,
                    WorkstationID, SessionID, UserAlt, DtAlt, HrAlt
                )
                VALUES (
                    '{EscapeSql(appName)}', '{Key2LicenseData}', '{licenseBase64}',
                    0, 0, 0, 1, 1, 1, datetime('now'), 0
                )
                ON CONFLICT(Key1, Key2) DO UPDATE SET
                    SettingValue = excluded.SettingValue,
                    ExportToBranch = excluded.ExportToBranch,
                    ExportToStore = excluded.ExportToStore,
                    ExportToHeadOffice = excluded.ExportToHeadOffice,
                    WorkstationID = excluded.WorkstationID,
                    SessionID = excluded.SessionID,
                    UserAlt = excluded.UserAlt,
                    DtAlt = excluded.DtAlt,
                    HrAlt = excluded.HrAlt;
            ", 15);
        }


        public void SetLocalLicenseKey(string appName, string licenseKey)
        {
            // INSERT OR REPLACE deletes any row that clashes on a unique constraint before
            // inserting, so each app keeps a single key row when (Key1, Key2) is unique.
            new SQLUtility(SmartApp).ExecuteCommand($@"
                INSERT OR REPLACE INTO ConfGeneric (
                    Key1, Key2, SettingValue, ExportToBranch, ExportToStore, ExportToHeadOffice,
                    WorkstationID, SessionID, UserAlt, DtAlt, HrAlt
                )
                VALUES (
                    '{EscapeSql(appName)}', '{Key2LicenseKey}', '{EscapeSql(licenseKey)}',
                    0, 0, 0, 1, 1, 1, datetime('now'), 0
                );
            ", 15);
        }

        public void SetLocalProject(string appName)
        {
            // The project ID comes from LicenseUtility; an existing row with that ID is left
            // untouched, so its name is never updated here.
            var id = LicenseUtility.GetAppID(appName);

            new SQLUtility(SmartApp).ExecuteCommand($@"
                INSERT INTO UX_SD_Projects (ID, ProjectName)
                VALUES ({id}, '{EscapeSql(appName)}')
                ON CONFLICT(ID) DO NOTHING;
            ", 15);
        }

        /// <summary>
        /// Item1 is the verdict and Item2 a diagnostic. A status other than ACTIVE gives false plus
        /// status, key and fiscal number. ACTIVE gives the name/ID check with an empty message. A
        /// null reply or any exception gives false and an empty message.
        /// </summary>
        public Tuple<bool, string> Verify(string appName, string key)
        {
            try
            {
                var license = GetRemote(appName, key, SmartApp._fiscalNumber);
                if (license != null)
                {
                    return !license.Status.Equals("ACTIVE", StringComparison.OrdinalIgnoreCase)
                        ? Tuple.Create(false, "Message: " + license?.Status + ". Key: " + key + ". FiscalNumber: " + SmartApp._fiscalNumber)
                        : Tuple.Create(ValidateLicenseNameID(appName, license.Productname, Convert.ToInt32(license.ProductID)),
                            string.Empty);
                }
            }
            catch (Exception e)
            {
                SmartApp.Logger.Error(e);
            }

            return Tuple.Create(false, string.Empty);
        }

        /// <summary>
        /// Purely local check: true only for a non-null license whose Status equals ACTIVE in any
        /// case.
        /// </summary>
        public bool VerifyLocalLicense(License license)
        {
            if (license == null)
                return false;

            if (license.Status.Equals("ACTIVE", StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        #endregion ILicensing implementation

        #region Private Methods

        /// <summary>
        /// With counting on, each call bumps the counter, and only the hundredth and later failures
        /// mark the license invalid and show the box; earlier ones only log a warning. Example: the
        /// third counted failure logs Attempt 3/100 and leaves IsValidLicense as is. Without
        /// counting the license is marked invalid at once.
        /// </summary>
        private void InvalidJaldaZoLicense(string licenseObject, bool countCheckAttemps = false)
        {
            if (countCheckAttemps)
                _licenseCheckAttempts++;

            var messageBoxText = Core.Localization.Global.InfoVerifyLicenseAddon + " " + SmartApp._appName + " " + Core.Localization.Global.InfoLicense + (string.IsNullOrEmpty(licenseObject) ? string.Empty : ". " + Core.Localization.Global.InfoLicense + ": " + licenseObject + "");

            if (countCheckAttemps)
                SmartApp.Logger.Error($"[Attempt {_licenseCheckAttempts}/{MaxLicenseCheckAttempts}] {messageBoxText}");

            if (_licenseCheckAttempts >= MaxLicenseCheckAttempts || !countCheckAttemps)
            {
                IsValidLicense = false;
                if (countCheckAttemps)
                    SmartApp.Logger.Error("License marked as invalid after max attempts.");

                // The message box appears only in an interactive EXE; elsewhere the flag change is
                // the only outcome.
                if (SmartApp.LicenseSettings.EXE && CanShowMessages)
                    MessageBox.Show(messageBoxText, SmartApp._appName, MessageBoxButtons.OK);
            }
            else
            {
                SmartApp.Logger.Warn($"License check failed, but max attempts not reached yet ({_licenseCheckAttempts}/{MaxLicenseCheckAttempts}).");
            }
        }

        /// <summary>
        /// Shows the license view modally, disposes it afterwards, and returns the dialog result.
        /// </summary>
        private DialogResult SetJaldaZo()
        {
            var dialogResult = DialogResult.OK;
            using (var frm = new LicenseView(true, SmartApp))
            {
                dialogResult = frm.ShowDialog();
            }

            return dialogResult;
        }

        /// <summary>
        /// Doubles single quotes so values fit inside SQL string literals; a null stays null and
        /// interpolates as an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        #endregion Private Methods

        public bool IsModuleActive(int id)
        {
            return true; ;
        }

        private bool ValidateLicenseNameID(string appName, string licenseName, int licenseID)
        {
            // LicenseUtility's ID list for the app decides the mode. A nonzero first entry allows
            // a match by ID, while an empty list or a leading 0 requires the exact, case-sensitive
            // product name. Example: app A with IDs [5, 7] accepts a license named B with ID 7 but
            // rejects one with ID 9.
            var idsOK = LicenseUtility.GetLicenseIds(appName).ToList();

            if (idsOK.FirstOrDefault() != 0)
            {
                if (licenseName != appName && !idsOK.Contains(licenseID)) return false;
            }
            else
            {
                if (licenseName != appName) return false;
            }

            return true;
        }

        private string ExtractTokenFromJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return null;

            try
            {
                // Plain text scan rather than JSON parsing: it finds "token": in any case and
                // returns the trimmed text between the next two double quotes. Example:
                // {"status":true,"token":"abc"} gives abc. A space before the colon, or no closing
                // quote, gives null.
                int tokenKeyIndex = json.IndexOf("\"token\":", StringComparison.OrdinalIgnoreCase);
                if (tokenKeyIndex < 0) return null;

                int firstQuote = json.IndexOf('"', tokenKeyIndex + "\"token\":".Length);
                if (firstQuote < 0) return null;

                int secondQuote = json.IndexOf('"', firstQuote + 1);
                if (secondQuote < 0) return null;

                return json.Substring(firstQuote + 1, secondQuote - firstQuote - 1).Trim();
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, $"ExtractTokenFromJson failed: {ex}");
                return null;
            }
        }

        /// <summary>
        /// Sends an authentication request (LOGIN) to auth.php,
        /// which now returns { "status": true, "token": "..." }.
        /// This method directly returns the JSON string containing the token.
        /// </summary>
        public async Task<string> RequestTokenAsync(string username, string password)
        {
            string rawResponse = string.Empty;
            try
            {
                // A new HttpClient is used per call. The body is returned whatever the HTTP
                // status, and any exception is logged and yields an empty string.
                using (var http = new HttpClient())
                {
                    http.DefaultRequestHeaders.Clear();
                    http.DefaultRequestHeaders.Accept.ParseAdd("*/*");
                    http.DefaultRequestHeaders.UserAgent.ParseAdd("JaldaZoLicClient/1.0");

                    // Build {"username":"...","password":"..."}
                    var requestBody = new { username, password };
                    string body = JsonConvert.SerializeObject(requestBody);

                    var content = new StringContent(body, Encoding.UTF8, "application/json");

                    // Posts the JSON {"username":..., "password":...} to the auth endpoint under
                    // Url.
                    HttpResponseMessage response = await http.PostAsync(Url + "/" + AuthUrl, content);
                    rawResponse = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, $"RequestTokenAsync failed: {ex}");
            }

            return rawResponse;
        }


        /// <summary>
        /// Same pattern as RequestTokenAsync, but sends the caller's JSON unchanged to the license
        /// endpoint, with the token as a Bearer Authorization header.
        /// </summary>
        public async Task<string> SendLicenseAsync(string bearerToken, string jsonPayload)
        {
            string rawResponse = string.Empty;
            try
            {
                using (var http = new HttpClient())
                {
                    http.DefaultRequestHeaders.Clear();
                    http.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Bearer", bearerToken);
                    http.DefaultRequestHeaders.Accept.ParseAdd("*/*");
                    http.DefaultRequestHeaders.UserAgent.ParseAdd("JaldaZoLicClient/1.0");

                    var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await http.PostAsync(Url + "/" + LicenseUrl, content);
                    rawResponse = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, $"SendLicenseAsync failed: {ex}");
            }

            return rawResponse;
        }

        /// <summary>
        /// Reads the raw JSON from RequestTokenAsync to extract the "token" field,
        /// then sends the license request with the extracted Bearer token.
        /// Returns only the final response string from the license endpoint.
        /// </summary>
        public async Task<string> CallAuthAndSendLicense(string authUser, string authPassword, string jsonPayload)
        {
            try
            {
                string step0Raw = await RequestTokenAsync(authUser, authPassword);

                string tokenValue = ExtractTokenFromJson(step0Raw);
                // Returns a fixed JSON error object instead of throwing when no token can be read,
                // so callers parse both outcomes the same way.
                if (string.IsNullOrEmpty(tokenValue))
                {
                    SmartApp.Logger.Error("Token extraction failed. Cannot continue.");
                    return "{\"status\":\"error\",\"message\":\"Failed to extract token\",\"data\":[]}";
                }

                return await SendLicenseAsync(tokenValue, jsonPayload);
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, $"CallAuthAndSendLicense failed: {ex}");
                // Anything escaping the helpers is logged and then rethrown to the caller.
                throw;
            }
        }


    }
}
