/*
 * The licence catalogue of the apps this provider serves: one LicenseSettings entry per app, found
 * by the app name the host passes to SmartApp.Init (its assembly name). The entry tells whether the
 * licence is checked and how (licence server or Sage modules), whether the app may show dialogs,
 * and the Web API port and protocol used when the INI names none. GetActiveWebApiLicenseSettings
 * gives the entries whose licence is valid in the running app, which the Web API filters use.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VelvaTo.SQLite.Interfaces;
using LicenseSettings = VelvaTo.Core.Models.LicenseSettings;

namespace VelvaTo.SQLite.Utilities
{
    public class LicenseUtility
    {
        private readonly ISmartApp SmartApp;

        public LicenseUtility(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        /// <summary>
        /// One entry per licensable app. The list position plus one is the app's ID in UX_SD_Projects
        /// and the product ID its licence carries.
        /// </summary>
        public static List<LicenseSettings> LicenseSettings { get; } = new List<LicenseSettings>
        {
            new LicenseSettings
            {
                AppName = "SmartAPI.Universal.SelfHost",
                EXE = true,
                ValidateLicense = true,
                SageLicensing = false,
                CompatibleAppNames = new List<string>(),
                WebAPIPort = 8080,
                WebAPIProtocol = "http",
                ApiEndpointPrefix = null
            }
        };

        /// <summary>
        /// The ID of the app in UX_SD_Projects; 0 (the SmartApps row) when the app is not in the
        /// catalogue.
        /// </summary>
        public static int GetAppID(string appName)
        {
            return LicenseSettings.FindIndex(x => x.AppName == appName) + 1;
        }

        /// <summary>
        /// The product IDs a licence of the app may carry; 0 when the app is not in the catalogue, so
        /// only the licence's product name counts.
        /// </summary>
        public static IEnumerable<int> GetLicenseIds(string appName)
        {
            return new List<int> { GetAppID(appName) };
        }

        /// <summary>
        /// The secret the licence server shares with the app; the real one is not in the source.
        /// </summary>
        public static string GetSecretKey(string appName)
        {
            return "<LICENSE_SECRET_KEY>";
        }

        /// <summary>
        /// The entries of the running app and its compatible apps, while its licence is valid;
        /// none otherwise.
        /// </summary>
        public static IEnumerable<LicenseSettings> GetActiveWebApiLicenseSettings()
        {
            var smartApp = Shared.SmartApp;
            if (smartApp == null || !smartApp.IsValidLicense || smartApp.LicenseSettings == null)
                return new List<LicenseSettings>();

            var appNames = new List<string> { smartApp.LicenseSettings.AppName };
            appNames.AddRange(smartApp.LicenseSettings.CompatibleAppNames ?? new List<string>());
            return LicenseSettings.Where(x => appNames.Contains(x.AppName)).ToList();
        }

        /// <summary>
        /// The Sage modules licensed to the company, read from tb_SM_License; none when the
        /// database has no such table.
        /// </summary>
        public IEnumerable<string> GetCompanyModulesList()
        {
            var sqlUtility = new SQLUtility(SmartApp);
            if (sqlUtility.ExecuteCommandScalar("SELECT name FROM sqlite_master WHERE type = 'table' AND name = 'tb_SM_License';") == null)
                return new List<string>();

            return sqlUtility.GetDataTable("SELECT * FROM tb_SM_License;").Rows.Cast<DataRow>().Select(row => row[0].ToString()).ToList();
        }
    }
}
