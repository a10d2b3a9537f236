/*
 * Starts the program either in a console, when a debugger is attached or the session is
 * interactive, or as a Windows service, in both cases through ServiceRunner with Config as setup
 * and MethodToRun as the work step. Config reads command-line flags, collects API keys,
 * initializes the data provider service and publishes its SmartApp in Shared.SmartApp for the
 * controllers. MethodToRun then blocks indefinitely while the service is initialized, keeping the
 * host alive.
 */
using System;
using System.ServiceProcess;
using System.Configuration;
using System.Diagnostics;
using VelvaTo.DataProvider;
using System.Reflection;
using VelvaTo.Core.Models;
using System.Threading;
using VelvaTo.DataProvider.Utilities;
using VelvaTo.Core.Controllers;
using JaldaZo.FenviNex.Sage;
using VelvaTo.Core.Interfaces;

namespace SmartAPI.Universal.SelfHost
{
    public class Program
    {
        /// <summary>
        /// One Service instance shared by Config and MethodToRun for the whole process.
        /// </summary>
        private static Service DataProviderService { get; set; } = new VelvaTo.DataProvider.Service();

        public static bool OpenSettingsForm { get; set; } = false;
        public static bool OpenSmartLabelForm { get; set; } = false;

        public static void Main(string[] args)
        {
            bool isDebug = Debugger.IsAttached;
            // A debugger alone is enough to choose the console path, even in a non-interactive
            // session.
            bool showConsole = isDebug || Environment.UserInteractive;
            if (showConsole)
            {
                var serviceRunner = new ServiceRunner(Assembly.GetExecutingAssembly().GetName().Name, new Action<string[]>(Config), new Action<bool>(MethodToRun));
                serviceRunner.RunServiceThread(isDebug, args, isDebug, showConsole);
            }
            else
            {
                // Run All Services
                ServiceBase.Run(new ServiceBase[] { new ServiceRunner(Assembly.GetExecutingAssembly().GetName().Name, new Action<string[]>(Config), new Action<bool>(MethodToRun)) });
            }

            // After the runner returns, the process is ended outright unless it ran as a debugged
            // console, which stops any threads still running.
            if (!showConsole || !isDebug)
            {
                Process.GetCurrentProcess().Kill();
            }
        }


        private static void SetupConfig(string[] args)
        {
            // Fills the two form flags from the arguments and the executable's configuration.
            ConsoleUtility.ReadCLISettings(args,
                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None),
                    out bool openConfigurationForm,
                    out bool openSmartLabelForm
                );
            OpenSettingsForm = openConfigurationForm;
            OpenSmartLabelForm = openSmartLabelForm;
        }

        public static void Config(string[] args)
        {
            SetupConfig(args);

            // The INI value wins; app settings are read only when the INI controller or its value
            // is null, and "a;b" yields the keys "a" and "b".
            var xApiKeys = IniFileController.GetInstance()?.Read("X-API-KEYS")?.Split(';') ?? ConfigurationManager.AppSettings.Get("X-API-KEYS")?.Split(';');
            if (xApiKeys != null)
            {
                foreach (var key in xApiKeys)
                {
                    DataProviderService.xAPIKeys.Add(key);
                }
            }
            else
            {
                // With neither source set, "DEMO" becomes the only key.
                DataProviderService.xAPIKeys.Add("DEMO");
            }

            var assembly = Assembly.GetExecutingAssembly();
            var assemblyName = assembly.GetName().Name;
            DataProviderService.displayErrors = false;
            // Initializes without a database connection but with the SmartAPI connection, in
            // installation mode only for interactive sessions, and names the FenviNex assembly as
            // the startup module.
            DataProviderService.Init(new SmartAppInitParameters(
                fopen: string.Empty,
                fainame: assemblyName,
                faiversion: FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion,
                connectToDataBase: false,
                connectToSmartAPI: true,
                batchMode: false,
                installationMode: Environment.UserInteractive,
                openConfigurationForm: OpenSettingsForm,
                openSmartLabelForm: OpenSmartLabelForm,
                appSettingsFileName: null,
                hideLoadingFormAndCloseConfigFormOnSmartStart: false,
                appStartup: new StartupModule()
                {
                    Assembly = typeof(JaldaZo.FenviNex.Sage.App).Assembly.GetName().Name,
                    Parameters = new StartupModuleParameters()
                    {
                        Offline = false,
                        JsonOffline = string.Empty,
                        CreatePOSFunctions = false,
                    }
                })
            );
            // Must follow Init, because the controllers' parameterless constructor reads this
            // value.
            Shared.SmartApp = DataProviderService.SmartApp;
        }

        public static void MethodToRun(bool runEngine)
        {
            // When both hold, waiting on an event nothing signals blocks this thread forever;
            // otherwise the method returns at once.
            if (runEngine && DataProviderService.IsInitialized)
            {
                var wait = new ManualResetEvent(false);
                wait.WaitOne();
            }
        }
    }
}
