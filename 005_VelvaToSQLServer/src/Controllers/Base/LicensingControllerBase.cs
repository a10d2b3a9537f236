/*
 * Decides whether the running application is licensed, storing keys and cached license data in
 * ConfGeneric rows whose Key1 is the app name. Init reads the app's LicenseUtility.LicenseSettings
 * entry and then takes one of two paths. One matches module names against the company's modules
 * (GetSage). The other is GetJaldaZo, which reads the stored key, fetches the license through the
 * subclass's GetRemote, caches the result, and falls back to the cache when the remote result is
 * null or has ErrorCode -1. Failures go through InvalidJaldaZoLicense, which, as called here,
 * clears IsValidLicense, and Init copies that flag to SmartApp.IsValidLicense. A separate async
 * path fetches a bearer token and posts a license payload.
 */
using VelvaTo.Core.Exceptions;
using VelvaTo.Core.Models;
using VelvaTo.SQLServer.Interfaces;
using VelvaTo.SQLServer.Utilities;
using VelvaTo.SQLServer.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using VelvaTo.Core.Localization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Net.Http.Headers;
using System.Net;
using System.Threading.Tasks;
using VelvaTo.Core.Converters;

namespace VelvaTo.SQLServer.Controllers.Base
{
    public abstract class LicensingControllerBase : Core.Interfaces.ILicensing<License>, Interfaces.ILicensing<License>
    {
        // URLs for the authentication and licensing endpoints.
        private const string AuthUrl = "auth.php";
        /// <summary>
        /// Both paths are joined to Url as {Url}/{path} by RequestTokenAsync and SendLicenseAsync.
        /// </summary>
        private const string LicenseUrl = "lics.php";

        /// <summary>
        /// Shared application state: GetJaldaZo and GetSage write SmartApp.License, and Init copies
        /// IsValidLicense onto it.
        /// </summary>
        public ISmartApp SmartApp { get; set; }

        // License check attempts
        private int _licenseCheckAttempts = 0;
        /// <summary>
        /// Counted failures only matter when InvalidJaldaZoLicense is told to count; at the 100th
        /// counted failure it clears IsValidLicense. The counter lives per instance and nothing
        /// here resets it.
        /// </summary>
        private const int MaxLicenseCheckAttempts = 100;

        // Base URL of the licensing service.
        protected string Url { get; set; }

        // Configuration keys for license storage
        public string Key2LicenseKey { get; } = "LicenseKey";
        /// <summary>
        /// Key1 holds the app name; the LicenseKey row stores the raw key text and the License row
        /// stores the license as Base64-encoded JSON.
        /// </summary>
        public string Key2LicenseData { get; } = "License";

        // Control flags for license validation and UI message display.
        public bool IsValidLicense { get; set; } = true;
        /// <summary>
        /// IsValidLicense starts true and this class only ever sets it to false; CanShowMessages,
        /// together with SmartApp.LicenseSettings.EXE, decides whether dialogs and message boxes
        /// may appear.
        /// </summary>
        public bool CanShowMessages { get; set; } = true;

        /// <summary>
        /// url is the base address that AuthUrl and LicenseUrl are appended to.
        /// </summary>
        protected LicensingControllerBase(ISmartApp smartApp, string url, bool canShowMessages = true)
        {
            SmartApp = smartApp;
            CanShowMessages = canShowMessages;
            Url = url;
        }

        public License GetLocalLicenseData(string appName)
        {
            // top 1 picks one row if several share the same Key1/Key2 pair; the app name is
            // quote-escaped before it is spliced into the literal.
            var data = new SQLUtility(SmartApp).ExecuteCommandScalar($"select top 1 SettingValue from ConfGeneric where Key1 = '{EscapeSqlLiteral(appName)}' and Key2 = '{Key2LicenseData}';");

            if (data != null)
            {
                // Reads back what SetLocalLicenseData stores: Base64 text, decoded to bytes, read
                // as UTF-8 JSON, then deserialized with the core converter settings.
                return JsonConvert.DeserializeObject<License>(Encoding.UTF8.GetString(Convert.FromBase64String(data.ToString())), Core.Converters.Converter.Settings);
            }

            // No stored row yields null, which GetJaldaZo treats the same as having no license.
            return null;
        }

        public License GetLocalLicenseData()
        {
            // Uses the running application's name.
            return GetLocalLicenseData(SmartApp._appName);
        }

        public string GetLocalLicenseKey(string appName)
        {
            var key = new SQLUtility(SmartApp).ExecuteCommandScalar($"select SettingValue from ConfGeneric where Key1 = '{EscapeSqlLiteral(appName)}' and Key2 = '{Key2LicenseKey}';");
            // Returns null, not an empty string, when no key row exists.
            return key?.ToString();
        }

        /// <summary>
        /// Subclasses supply the remote lookup; GetJaldaZo treats a null result or ErrorCode -1 as
        /// a failed call, and callers here read Status, Productname and ProductID from the result.
        /// </summary>
        public abstract License GetRemote(string appName, string key, string fiscalNumber);
        public abstract License SetRemoteNotes(string appName, string key, string fiscalNumber, string notes);

        public void GetSage(string moduleName)
        {
        }

        /// <summary>
        /// Matches requested module names against the company's module list case-insensitively; the
        /// first requested name that matches becomes the Key of a locally built ACTIVE license.
        /// Example: requested [POS, CRM] with company modules [crm, pos] gives Key POS, because the
        /// order of moduleNames is kept.
        /// </summary>
        public void GetSage(List<string> moduleNames)
        {
            var moduleNamesList = new LicenseUtility(SmartApp).GetCompanyModulesList();

            var matchedModules = moduleNames.Where(moduleName => moduleNamesList.Any(m => string.Equals(moduleName, m, StringComparison.CurrentCultureIgnoreCase))).ToList();

            if (matchedModules.Any())
            {
                var moduleName = matchedModules.FirstOrDefault();
                SmartApp.License = new License
                {
                    Key = moduleName,
                    Status = "ACTIVE"
                };
                // Stops here so the not-found message below only appears when nothing matched.
                return;
            }

            var searchedModuleNames = string.Join(", ", moduleNames);

            // No match leaves SmartApp.License and IsValidLicense untouched and only tells the
            // user which names were searched and which modules the company has.
            MessageBox.Show($"{Global.InfoTheModel} {searchedModuleNames} {Global.InfoNotExistOnLicense} {string.Join(",", moduleNamesList)}", SmartApp._appName, MessageBoxButtons.OK);
        }

        public void GetJaldaZo(bool countCheckAttemps = false, string appName = "")
        {
            // An empty or null appName means the running application.
            var locAppName = string.IsNullOrEmpty(appName) ? SmartApp._appName : appName;

            var key = new SQLUtility(SmartApp).ExecuteCommandScalar($"select SettingValue from ConfGeneric where Key1 = '{EscapeSqlLiteral(locAppName)}' and Key2 = '{Key2LicenseKey}';")?.ToString();

            // No stored key: either ask for one through the license dialog or report the failure
            // without license details. key is not read again after the dialog, so the rest of this
            // method works on whatever SmartApp.License holds.
            if (key == null)
            {
                if (SmartApp.LicenseSettings.EXE && CanShowMessages)
                {
                    SetJaldaZo();
                }
                else
                {
                    InvalidJaldaZoLicense(string.Empty);
                }
            }

            if (key != null)
            {
                // Overwrites SmartApp.License with the remote result, which may be null.
                SmartApp.License = GetRemote(locAppName, key, SmartApp._fiscalNumber);

                // Only a usable remote answer is checked and cached; a null or ErrorCode -1 result
                // skips this block, so the cached copy is not overwritten and is read back below.
                if (SmartApp.License != null && SmartApp.License.ErrorCode != -1)
                {
                    // A license fails when its status is not ACTIVE (in any letter case) or when
                    // its product name and ID do not fit this app under ValidateLicenseNameID.
                    if (!SmartApp.License.Status.Equals("ACTIVE", StringComparison.OrdinalIgnoreCase) ||
                        !ValidateLicenseNameID(locAppName, SmartApp.License.Productname, Convert.ToInt32(SmartApp.License.ProductID)))
                    {
                        SmartApp.Logger.Info(
                            $"EXE: {SmartApp.LicenseSettings.EXE}. CanShowMessages: {CanShowMessages}. " +
                            $"Showing license dialog at {GetType().Name}.{MethodBase.GetCurrentMethod().Name}");

                        // The dialog only opens when LicenseSettings.EXE and CanShowMessages are
                        // both true; otherwise the failure is reported with the license serialized
                        // as JSON.
                        if (SmartApp.LicenseSettings.EXE && CanShowMessages)
                        {
                            SetJaldaZo();
                        }
                        else
                        {
                            InvalidJaldaZoLicense(SmartApp.License != null ? JsonConvert.SerializeObject(SmartApp.License) : string.Empty);
                        }
                    }

                    // Caches the remote license even when it failed the check above, so a later
                    // fallback read returns the same status.
                    SetLocalLicenseData(locAppName, SmartApp.License);
                }
            }

            // Falls back to the cached copy in ConfGeneric when the remote call gave nothing
            // usable; with no cached row this leaves null.
            if (SmartApp.License == null || SmartApp.License.ErrorCode == -1)
            {
                SmartApp.License = GetLocalLicenseData(locAppName);
            }

            // The final verdict looks only at Status; the product name and ID test above applies
            // only to a fresh remote result, not to a cached one.
            if ((SmartApp.License == null || (SmartApp.License != null && !SmartApp.License.Status.Equals("ACTIVE", StringComparison.OrdinalIgnoreCase))))
            {
                IsValidLicense = false;
                InvalidJaldaZoLicense(SmartApp.License != null ? JsonConvert.SerializeObject(SmartApp.License) : string.Empty);
            }
        }

        /// <summary>
        /// Returns the current app's settings entry first, followed by the entries named in its
        /// CompatibleAppNames that exist in LicenseUtility.LicenseSettings; unknown names are
        /// skipped. First throws InvalidOperationException if the current app has no entry.
        /// </summary>
        public List<LicenseSettings> GetLicensesToSearch()
        {
            var licenseListToSearch = new List<LicenseSettings>();

            var compatibleLicense = LicenseUtility.LicenseSettings.First(x => x.AppName.Equals(SmartApp._appName, StringComparison.OrdinalIgnoreCase));

            licenseListToSearch.Add(compatibleLicense);

            // The list iterated is read from the app's own entry before the lambda reassigns
            // compatibleLicense, so the CompatibleAppNames of compatible apps are not followed.
            compatibleLicense.CompatibleAppNames?.ForEach((appName) =>
            {
                compatibleLicense = LicenseUtility.LicenseSettings.FirstOrDefault(x => x.AppName.Equals(appName, StringComparison.OrdinalIgnoreCase));

                if (compatibleLicense != null)
                {
                    licenseListToSearch.Add(compatibleLicense);
                }
            });

            return licenseListToSearch;
        }

        public void Init(bool showJaldaZoLicenseDialog = true, bool countCheckAttemps = false)
        {
            // First throws InvalidOperationException when SmartApp._appName has no settings entry,
            // so every app calling Init must be listed.
            var licenseSetting = LicenseUtility.LicenseSettings.First(x => x.AppName.Equals(SmartApp._appName, StringComparison.OrdinalIgnoreCase));

            // Checks run only when the entry asks for validation and the configuration is valid;
            // otherwise IsValidLicense keeps its current value, which is true unless something set
            // it false earlier.
            if (licenseSetting.ValidateLicense && SmartApp.IsValidConfig)
            {
                // Module-name licensing takes precedence over the key-based path, and a single
                // ModuleName takes precedence over the ModuleNames list.
                if (licenseSetting.SageLicensing)
                {
                    if (!string.IsNullOrEmpty(licenseSetting.ModuleName))
                    {
                        GetSage(licenseSetting.ModuleName);
                    }
                    else
                    {
                        GetSage(licenseSetting.ModuleNames);
                    }
                }
                else if (showJaldaZoLicenseDialog)
                {
                    // Passing showJaldaZoLicenseDialog as false skips the key-based check
                    // entirely, not just its dialog.
                    GetJaldaZo(countCheckAttemps, SmartApp._appName);
                }
            }

            // The project row is registered whatever the licensing outcome.
            SetLocalProject(SmartApp._appName);

            // Publishes the result; it must come after the checks above, which are the only steps
            // in Init's flow that can clear the flag.
            SmartApp.IsValidLicense = IsValidLicense;
        }

        /// <summary>
        /// Checks a candidate key against the remote service using the same status and name/ID
        /// rules as GetJaldaZo, without touching SmartApp.License, the cache or IsValidLicense; a
        /// null result counts as invalid.
        /// </summary>
        public bool IsValidJaldaZoLicense(string key)
        {
            var result = true;

            var license = GetRemote(SmartApp._appName, key, SmartApp._fiscalNumber);

            if (license != null)
            {
                if (!license.Status.Equals("ACTIVE", StringComparison.OrdinalIgnoreCase) ||
                    !ValidateLicenseNameID(SmartApp._appName, license.Productname, Convert.ToInt32(license.ProductID)))
                {
                    result = false;
                    SmartApp.Logger.Error($"{Global.InfoLicenseNotValid}. AppName: {SmartApp._appName}. Key: {key}. Status: {license.Status}");
                }
            }
            else
            {
                SmartApp.Logger.Error(Global.InfoEmptyLicense);
                result = false;
            }

            return result;
        }

        public void SetLocalLicenseData(string appName, License license)
        {
            var licenseStr = JsonConvert.SerializeObject(license);
            // Base64 text contains only letters, digits, '+', '/' and '=', so it can be spliced
            // into the SQL literal without quote escaping.
            var licenseStrResult = Convert.ToBase64String(Encoding.ASCII.GetBytes(licenseStr));

            // MERGE updates the existing (Key1, Key2) row or inserts one, so each app keeps a
            // single License row; the export flags, workstation, session and user columns get
            // fixed values on both branches.
            new SQLUtility(SmartApp).ExecuteCommand($@"
                MERGE ConfGeneric AS target
                USING (VALUES (
                    '{EscapeSqlLiteral(appName)}', 
                    '{Key2LicenseData}', 
                    '{licenseStrResult}',
                    0, 0, 0, 
                    1, 1, 1, 
                    GETDATE(), 
                    0
                )) AS source (Key1, Key2, SettingValue, ExportToBranch, ExportToStore, ExportToHeadOffice, 
                               WorkstationID, SessionID, UserAlt, DtAlt, HrAlt)
                ON (target.Key1 = source.Key1 AND target.Key2 = source.Key2)
                WHEN MATCHED THEN
                    UPDATE SET 
                        SettingValue = source.SettingValue,
                        ExportToBranch = source.ExportToBranch,
                        ExportToStore = source.ExportToStore,
                        ExportToHeadOffice = source.ExportToHeadOffice,
                        WorkstationID = source.WorkstationID,
                        SessionID = source.SessionID,
                        UserAlt = source.UserAlt,
                        DtAlt = source.DtAlt,
                        HrAlt = source.HrAlt
                WHEN NOT MATCHED THEN
                    INSERT (Key1, Key2, SettingValue, ExportToBranch, ExportToStore, ExportToHeadOffice, 
                            WorkstationID, SessionID, UserAlt, DtAlt, HrAlt)
                    VALUES (source.Key1, source.Key2, source.SettingValue, source.ExportToBranch, source.ExportToStore, source.ExportToHeadOffice, 
                            source.WorkstationID, source.SessionID, source.UserAlt, source.DtAlt, source.HrAlt);
            ");
        }

        public void SetLocalLicenseKey(string appName, string licenseKey)
        {
            var appNameLiteral = EscapeSqlLiteral(appName);
            // Both values are escaped by doubling apostrophes, e.g. O'Neil becomes O''Neil inside
            // the literal.
            var licenseKeyLiteral = EscapeSqlLiteral(licenseKey);

            // Update-or-insert on (Key1, Key2) with the same fixed column values as
            // SetLocalLicenseData, so repeated calls keep one LicenseKey row per app.
            new SQLUtility(SmartApp).ExecuteCommand($@"
                IF EXISTS (SELECT 1 FROM ConfGeneric WHERE Key1 = '{appNameLiteral}' AND Key2 = '{Key2LicenseKey}')
                    UPDATE ConfGeneric
                    SET SettingValue = '{licenseKeyLiteral}',
                        ExportToBranch = 0,
                        ExportToStore = 0,
                        ExportToHeadOffice = 0,
                        WorkstationID = 1,
                        SessionID = 1,
                        UserAlt = 1,
                        DtAlt = GETDATE(),
                        HrAlt = 0
                    WHERE Key1 = '{appNameLiteral}' AND Key2 = '{Key2LicenseKey}';
                ELSE
                    INSERT INTO ConfGeneric (
                        Key1, Key2, SettingValue, ExportToBranch, ExportToStore, ExportToHeadOffice,
                        WorkstationID, SessionID, UserAlt, DtAlt, HrAlt
                    )
                    VALUES ('{appNameLiteral}', '{Key2LicenseKey}', '{licenseKeyLiteral}', 0, 0, 0, 1, 1, 1, GETDATE(), 0);
            ");
        }

        public void SetLocalProject(string appName)
        {
            // The project ID comes from LicenseUtility.GetAppID, keyed by app name.
            int appID = LicenseUtility.GetAppID(appName);

            // Inserts only when no row has this ID; an existing row keeps its ProjectName even if
            // appName differs.
            new SQLUtility(SmartApp).ExecuteCommand($@"
                IF NOT EXISTS (SELECT 1 FROM UX_SD_Projects WHERE ID = {appID})
                BEGIN
                    INSERT INTO UX_SD_Projects (ID, ProjectName)
                    VALUES ({appID}, '{EscapeSqlLiteral(appName)}');
                END;
            ");
        }

        /// <summary>
        /// Returns (valid, message). An inactive status gives false with a message naming the
        /// status, key and fiscal number; otherwise the name/ID check decides, with an empty
        /// message. A null license or any exception (which is logged) gives (false, empty).
        /// </summary>
        public Tuple<bool, string> Verify(string appName, string key)
        {
            try
            {
                var license = GetRemote(appName, key, SmartApp._fiscalNumber);

                if (license != null)
                {
                    if (!license.Status.Equals("ACTIVE", StringComparison.OrdinalIgnoreCase))
                    {
                        return Tuple.Create(false, $"Message: {license?.Status}. Key: {key}. FiscalNumber: {SmartApp._fiscalNumber}");
                    }

                    return Tuple.Create(ValidateLicenseNameID(appName, license.Productname, Convert.ToInt32(license.ProductID)), string.Empty);
                }
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex);
            }

            return Tuple.Create(false, string.Empty);
        }

        public bool VerifyLocalLicense(License license)
        {
            // Only Status is checked here; product name and ID are not.
            if (license == null) return false;

            if (license.Status.Equals("ACTIVE", StringComparison.OrdinalIgnoreCase)) return true;

            return false;
        }

        /// <summary>
        /// With countCheckAttemps false the failure is final at once: IsValidLicense is cleared
        /// and, when LicenseSettings.EXE and CanShowMessages allow, a message box is shown. With it
        /// true, each call adds one to the counter and, before the 100th, only logs an error and a
        /// warning; e.g. the third call logs [Attempt 3/100] and leaves IsValidLicense as it is.
        /// </summary>
        private void InvalidJaldaZoLicense(string licenseObject, bool countCheckAttemps = false)
        {
            if (countCheckAttemps)
            {
                _licenseCheckAttempts++;
            }

            // The license JSON is appended only when one was passed in.
            var message = Global.InfoVerifyLicenseAddon + " " + SmartApp._appName + " " + Global.InfoLicense + (string.IsNullOrEmpty(licenseObject) ? string.Empty : (". " + Global.InfoLicense + ": " + licenseObject));

            if (countCheckAttemps)
            {
                SmartApp.Logger.Error($"[Attempt {_licenseCheckAttempts}/{MaxLicenseCheckAttempts}] {message}");
            }

            if (_licenseCheckAttempts >= MaxLicenseCheckAttempts || !countCheckAttemps)
            {
                IsValidLicense = false;

                if (countCheckAttemps)
                {
                    SmartApp.Logger.Error("License marked as invalid after max attempts.");
                }

                if (SmartApp.LicenseSettings.EXE && CanShowMessages)
                {
                    MessageBox.Show(message, SmartApp._appName, MessageBoxButtons.OK);
                }
            }
            else
            {
                SmartApp.Logger.Warn($"License check failed, but max attempts not reached yet ({_licenseCheckAttempts}/{MaxLicenseCheckAttempts}).");
            }
        }

        /// <summary>
        /// Opens LicenseView modally and disposes it afterwards; the dialog result is returned,
        /// though the callers here do not use it.
        /// </summary>
        private DialogResult SetJaldaZo()
        {
            DialogResult result = DialogResult.OK;

            using (var licenseKeyView = new LicenseView(true, SmartApp))
            {
                result = licenseKeyView.ShowDialog();
            }

            return result;
        }

        public bool IsModuleActive(int id)
        {
            return true;
        }

        /// <summary>
        /// If the app's configured license IDs start with a non-zero value, a license whose name
        /// differs from appName passes only when its ID is in that list. If the list is empty or
        /// starts with 0 (FirstOrDefault gives 0 for an empty list), the name must equal appName
        /// exactly, case-sensitively. Example: appName X with IDs [12, 15]: (Y, 15) passes, (Y, 20)
        /// fails, (X, any ID) passes.
        /// </summary>
        private bool ValidateLicenseNameID(string appName, string licenseName, int licenseID)
        {
            var licenseIds = LicenseUtility.GetLicenseIds(appName).ToList();

            if (licenseIds.FirstOrDefault() != 0)
            {
                if (licenseName != appName)
                {
                    if (!licenseIds.Contains(licenseID))
                    {
                        return false;
                    }
                }
            }
            else if (licenseName != appName)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Doubles each apostrophe so the value can sit inside a T-SQL string literal; null stays
        /// null, which string interpolation renders as an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Scans the text rather than parsing JSON: it finds "token": ignoring case, then returns
        /// the trimmed text between the next two double quotes. Example: {"status":"ok","token":"
        /// abc "} gives abc. Empty input, a missing key or a missing quote gives null.
        /// </summary>
        private string ExtractTokenFromJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;

            try
            {
                // Matches only when the colon directly follows the closing quote of token.
                var keyIndex = json.IndexOf("\"token\":", StringComparison.OrdinalIgnoreCase);
                if (keyIndex < 0) return null;

                // Searching starts just past the key text, so the first quote found opens the
                // value.
                var firstQuote = json.IndexOf('"', keyIndex + "\"token\":".Length);
                if (firstQuote < 0) return null;

                var secondQuote = json.IndexOf('"', firstQuote + 1);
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
        /// Requests an authentication token from the server using the given username and password.
        /// </summary>
        public async Task<string> RequestTokenAsync(string username, string password)
        {
            // Returns the raw response body whatever the HTTP status code, or an empty string when
            // the request throws; the exception is logged, not rethrown.
            string result = string.Empty;
            try
            {
                // A new client is created per call and disposed once the body is read.
                using (var client = new HttpClient())
                {
                    // Add a User-Agent header
                    client.DefaultRequestHeaders.Clear();
                    client.DefaultRequestHeaders.Accept.ParseAdd("*/*");
                    client.DefaultRequestHeaders.UserAgent.ParseAdd("JaldaZoLicClient/1.0");

                    // Build the request body
                    var authData = new
                    {
                        username = username,
                        password = password
                    };
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(authData);
                    var stringContent = new StringContent(json, Encoding.UTF8, "application/json");

                    // Credentials are sent as a JSON object with username and password fields to
                    // {Url}/{AuthUrl}.
                    var response = await client.PostAsync($"{Url}/{AuthUrl}", stringContent);
                    result = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, $"RequestTokenAsync failed: {ex}");
            }
            return result;
        }

        /// <summary>
        /// Posts the license payload with the given bearer token.
        /// </summary>
        public async Task<string> SendLicenseAsync(string bearerToken, string jsonPayload)
        {
            // Same contract as RequestTokenAsync: the raw body on any status, or an empty string
            // after a logged exception.
            string result = string.Empty;
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Clear();
                    // The token from ExtractTokenFromJson is sent as a Bearer Authorization
                    // header.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
                    client.DefaultRequestHeaders.Accept.ParseAdd("*/*");
                    client.DefaultRequestHeaders.UserAgent.ParseAdd("JaldaZoLicClient/1.0");

                    var stringContent = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                    var response = await client.PostAsync($"{Url}/{LicenseUrl}", stringContent);
                    result = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, $"SendLicenseAsync failed: {ex}");
            }
            return result;
        }

        /// <summary>
        /// Chains the two calls: request a token, pull it from the response text, then post the
        /// payload with it. Network errors inside the helpers are already caught there and arrive
        /// as empty strings, which ExtractTokenFromJson turns into null.
        /// </summary>
        public async Task<string> CallAuthAndSendLicense(string authUser, string authPassword, string jsonPayload)
        {
            try
            {
                var rawTokenResponse = await RequestTokenAsync(authUser, authPassword);

                var token = ExtractTokenFromJson(rawTokenResponse);

                if (string.IsNullOrEmpty(token))
                {
                    SmartApp.Logger.Error("Token extraction failed. Cannot continue.");
                    // Returned as a JSON error string instead of sending the payload without a
                    // token.
                    return "{\"status\":\"error\",\"message\":\"Failed to extract token\",\"data\":[]}";
                }

                return await SendLicenseAsync(token, jsonPayload);
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, $"CallAuthAndSendLicense failed: {ex}");
                // Anything that still escapes is logged and rethrown to the caller.
                throw;
            }
        }
    }
}
