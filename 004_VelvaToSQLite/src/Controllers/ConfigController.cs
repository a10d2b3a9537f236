/*
 * Loads the app's settings from an ini file into the shared ISmartApp and checks them by passing
 * the parameters to the engine's Initialize. Before reading, the ini file is seeded from the
 * executable's appSettings. Init repeats load and verify until the engine answers OK. If messages
 * are allowed, it opens ConfigView between tries; otherwise it raises LicenseExpired and stops.
 * SetLocalConfig writes parameters back to the same ini file, so the next GetLocalConfig pass
 * reads them.
 */
using NLog;
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.Interfaces;
using VelvaTo.SQLite.Models;
using VelvaTo.SQLite.Views;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Windows.Forms;
using static VelvaTo.SQLite.Controllers.Engine;

namespace VelvaTo.SQLite.Controllers
{
    public class ConfigController
    {
        private readonly ISmartApp SmartApp;

        /// <summary>
        /// Static, so subscribers need no instance. It is raised only when verification fails and
        /// no dialog may be shown.
        /// </summary>
        public static event EventHandler LicenseExpired;

        public bool IsValidConfig { get; set; } = false;

        public ConfigController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        /// <summary>
        /// Each pass reloads the ini file, so values saved from the dialog are verified on the next
        /// pass. A dialog result other than OK or Cancel leaves IsValidConfig false, and the loop
        /// runs again.
        /// </summary>
        public void Init(bool canShowMessages = true)
        {
            while (!IsValidConfig)
            {
                try
                {
                    GetLocalConfig();

                    var validation = Verify(SmartApp.Parameters);

                    if (validation.Status != HttpStatusCode.OK)
                    {
                        if (canShowMessages)
                        {
                            DialogResult result = new ConfigView(SmartApp).ShowDialog();

                            // A dialog OK counts as valid without another Verify call, and it ends
                            // the loop.
                            IsValidConfig = result == DialogResult.OK;

                            if (result == DialogResult.Cancel)
                                break;
                        }
                        else
                        {
                            SmartApp.Logger.Info($"Shutting down at {GetType().Name}.{MethodBase.GetCurrentMethod().Name}");
                            LicenseExpired?.Invoke(this, EventArgs.Empty);
                            break;
                        }
                    }
                    else
                        IsValidConfig = true;
                }
                catch (Exception ex)
                {
                    // An exception ends the loop with IsValidConfig unchanged, so on the first
                    // pass it stays false.
                    SmartApp.Logger.Error(ex, $"Error at {GetType().Name}.{MethodBase.GetCurrentMethod().Name}");
                    break;
                }
            }

            // Copied even on failure, so the rest of the app can check the shared flag.
            SmartApp.IsValidConfig = IsValidConfig;
        }

        /// <summary>
        /// Fills in the ini file from appSettings only where the ini value is empty. Existing ini
        /// values win; for example, appSettings Debug=false is written only when the ini has no
        /// Debug value.
        /// </summary>
        public void GetLocalConfig()
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var iniFile = IniFileController.GetInstance();

            config.AppSettings.Settings.AllKeys.ToList().ForEach(key =>
            {
                if (string.IsNullOrEmpty(iniFile.Read(key)))
                    iniFile.Write(key, config.AppSettings.Settings[key].Value);
            });

            SmartApp.Parameters = new ConfigParameters
            {
                PathToDatabase = iniFile.Read("PathToDatabase")
            };
            SmartApp._machineID = iniFile.Read("MachineID");
            SmartApp._serviceName = iniFile.Read("ServiceName");
            // A value such as "a,,b" gives ["a","b"]. If Read returns null, the list stays null.
            SmartApp._serviceDependencies = iniFile.Read("ServiceDependencies")?.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // Only text that parses as true gives true; empty or malformed text gives false.
            SmartApp.SelfHostAPI = bool.TryParse(iniFile.Read("SelfHostAPI"), out bool selfHost) && selfHost;
            // Port and protocol keep their current values when the ini text is not a number or is
            // empty.
            if (int.TryParse(iniFile.Read("APIPort"), out int apiPort))
                SmartApp._apiPort = apiPort;
            if (!string.IsNullOrEmpty(iniFile.Read("APIProtocol")))
                SmartApp._apiProtocol = iniFile.Read("APIProtocol");
            string xAPIKeyValue = iniFile.Read("X-API-KEYS");
            // The Contains check stops repeated Init passes from adding the same key twice.
            if (!SmartApp.xAPIKeys.Contains(xAPIKeyValue))
                SmartApp.xAPIKeys.Add(xAPIKeyValue);
            SmartApp.Debug = bool.TryParse(iniFile.Read("Debug"), out bool debug) && debug;
        }

        /// <summary>
        /// Save the configuration parameters to the ini file
        /// </summary>
        /// <param name="parameters">The App Config parameters</param>
        public static void SetLocalConfig(object parameters, string serviceName = null, List<string> serviceDependencies = null)
        {
            var iniFile = IniFileController.GetInstance();
            // Throws InvalidCastException if the caller passes anything other than
            // ConfigParameters.
            var parameterInfo = (ConfigParameters)parameters;

            iniFile.Write("DatabaseType", parameterInfo.DatabaseType.ToString());
            iniFile.Write("PathToDatabase", parameterInfo.PathToDatabase);
            // A null argument leaves the existing ini entry alone; an empty list writes an empty
            // string.
            if (serviceName != null)
                iniFile.Write("ServiceName", serviceName);
            if (serviceDependencies != null)
                iniFile.Write("ServiceDependencies", string.Join(",", serviceDependencies));
        }

        /// <summary>
        /// Verify a Configuration
        /// </summary>
        /// <param name="parameters">Configuration Parameters inserted by a user</param>
        /// <returns>The result of the verification</returns>

        public SmartResponse Verify(object parameters)
            => SmartApp.Engine.Initialize(parameters);
    }
}
