/*
 * Starts the plugin from its startup parameters: an online run prepares the database and a payment
 * provider, while an offline run only saves the supplied settings JSON to disk. Initialize first
 * fixes the offline settings path and loads translations, since both modes rely on them. The
 * online branch then registers POS function codes, creates tables for the database type, connects
 * providers and reads a debug flag from an ini file. Results land in static members (PDQ,
 * Translations, the file paths) so other code can read them later without holding this instance.
 */
using Newtonsoft.Json.Linq;
using JaldaZo.FenviNex.Sage.Enums;
using JaldaZo.FenviNex.Sage.Helpers;
using JaldaZo.FenviNex.Sage.Interfaces;
using JaldaZo.FenviNex.Sage.Machines;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using JaldaZo.FenviNex.Sage.Utilities;
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Enums;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using DatabaseTypeUniversal = VelvaTo.Core.Enums.Enums.DatabaseTypeUniversal;

namespace JaldaZo.FenviNex.Sage
{
    public class App : IStartupModule
    {
        #region (+) Editable Translation Tags

        public const string _CurrencySymbol = @"€";

        public const string _AppTitleID = @"FenviNex";
        public const string AppName = @"FenviNex";
        public const string AppNameSage = @"FenviNexSage";
        public const string AppNameServiceConfigName = @"JaldaZo.FenviNex.Sage50c";
        /// <summary>
        /// These codes are registered as POS function codes by Initialize when CreatePOSFunctions
        /// is set, each paired with a display label there.
        /// </summary>
        public const string _smartCashSettings = "SDCS.SETTINGS";
        public const string _fenviNexOpenPeriod = "SDCS.OPENPERIOD";
        public const string _fenviNexOpenPeriodMenu = "SDCS.OPENPERIOD.MENU";
        public const string _fenviNexClosePeriod = "SDCS.CLOSEPERIOD";
        public const string _fenviNexPrintTransactionTickets = "SDCS.PRINTTRANSTICKETS";
        public const string _fenviNexPrintPeriodTicketsMenu = "SDCS.PRINTPERIODTICKETS.MENU";
        public const string _fenviNexClosePeriodMenu = "SDCS.CLOSEPERIOD.MENU";
        public const string _fenviNexSIBSCustomerData = "SDCS.SIBS.NIF";
        public const string _fenviNexSIBSInquiry = "SDCS.SIBS.INQUIRY";
        public const string _DefaultTransDocumentOpenTill = "ACX";

        #endregion (+) Editable Translation Tags

        #region (+) Fields

        /// <summary>
        /// Supplies the logger and debug flag, and is handed to SQL and ProviderHelper so they
        /// share the same host context.
        /// </summary>
        private readonly ISmartApp _smartApp;

        private static string _offlineSettingsFile;

        private static string _appNameServiceConfigNameFile;

        /// <summary>
        /// Static, process-wide state: Initialize fills PDQ and Translations, and other code reads
        /// them through these members.
        /// </summary>
        public static IMachine Machine = null;
        private static List<IPDQ> _pDQ = new List<IPDQ>() { };
        public static JObject Translations = null;

        #endregion (+) Fields

        public App(ISmartApp smartApp)
        {
            _smartApp = smartApp;
        }

        #region (+) Properties

        public static List<IPDQ> PDQ { get => _pDQ; set => _pDQ = value; }
        public static string OfflineSettingsFile
        {
            get
            {
                return _offlineSettingsFile;
            }

            set
            {
                _offlineSettingsFile = value;
            }
        }

        public static string AppNameServiceConfigNameFile { get => _appNameServiceConfigNameFile; set => _appNameServiceConfigNameFile = value; }

        #endregion (+) Properties

        #region (+) Methods

        #region (+) [IStartupModule] Members
        /// <summary>
        /// Explicit implementation, so it is reachable only through an IStartupModule reference. It
        /// returns true when it completes; only the offline file write catches its own exceptions.
        /// </summary>
        bool IStartupModule.Initialize(StartupModule startupModule)
        {
            var isOffline = startupModule.Parameters.Offline;
            var jsonOffline = startupModule.Parameters.JsonOffline;
            var workstationID = startupModule.Parameters.WorkstationID;

            _smartApp.Logger.Info($"Inside FenviNex.Initialize - isOffline: {isOffline} - WorkstationID: {workstationID}");

            // The path sits beside the executing assembly and is set in both modes, because the
            // offline branch writes to it and later readers find it through the static property.
            OfflineSettingsFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "offlineSettings.json");
            _smartApp.Logger.Info($"OfflineSettingsFile: {OfflineSettingsFile}");

            // Loaded before the online/offline split so translations exist in either mode.
            Translations = TranslationsUtility.Load(@"Translations.json");
            _smartApp.Logger.Info("Loaded Translations.json");

            if (!isOffline)
            {
                _smartApp.Logger.Info("Check tables and configurations");

                var sql = new SQL(_smartApp);
                // Each call pairs a function code constant with its display label; nothing here
                // checks whether the code already exists.
                if (startupModule.Parameters.CreatePOSFunctions)
                {
                    _smartApp.Logger.Info("Is creating POS Functions...");

                    // Enable settings page
                    sql.InsertFuncPos(_smartCashSettings, "System Settings");

                    // Open period
                    sql.InsertFuncPos(_fenviNexOpenPeriodMenu, "Open Period Menu");

                    sql.InsertFuncPos(_fenviNexOpenPeriod, "Open Period");

                    // Close period
                    sql.InsertFuncPos(_fenviNexClosePeriodMenu, "Cashier Close");

                    sql.InsertFuncPos(_fenviNexClosePeriod, "Close Period");

                    sql.InsertFuncPos(_fenviNexPrintTransactionTickets, "Print Transaction Tickets");

                    sql.InsertFuncPos(_fenviNexPrintPeriodTicketsMenu, "Print Period Tickets Menu");

                    sql.InsertFuncPos(_fenviNexSIBSInquiry, "PDQ SIBS Inquiry - Testes");

                    sql.InsertFuncPos(_fenviNexSIBSCustomerData, "SIBS Customer Data (NIF)");

                    _smartApp.Logger.Info("Done creating POS Functions...");
                }

                _smartApp.Logger.Info("Initialize SQL tables...");
                // MSSQL takes its script from the startup parameters, while both SQLite variants
                // and SQLServer use embedded resources.
                switch (startupModule.DatabaseType)
                {
                    case DatabaseTypeUniversal.MSSQL:
                        sql.CreateTables(startupModule.Parameters.InitializeDatabaseScript);
                        break;
                    case DatabaseTypeUniversal.SQLite:
                    case DatabaseTypeUniversal.SQLite_ENCRYPTED:
                        sql.CreateTables(Properties.Resources.CashSQLITE);
                        break;
                    case DatabaseTypeUniversal.SQLServer:
                        sql.CreateTables(Properties.Resources.CashSQLSERVER);
                        break;
                    // MYSQL, like any type with no case here, creates no tables.
                    case DatabaseTypeUniversal.MYSQL:
                        break;
                }

                _smartApp.Logger.Info("Done Initializing SQL tables...");

                // isOffline is always false inside this branch, so both calls receive false.
                var providerSettings = sql.GetProfilesWithPersistent(isOffline, workstationID);
                providerSettings?.ForEach(r =>
                {
                    var pdqHelper = new ProviderHelper(_smartApp);
                    var pdqInstance = pdqHelper.GetPDQ((TPAsSettingsModel)r, isOffline);
                    if (pdqInstance != null)
                    {
                        var pdqOnline = pdqInstance.Connection((TPAsSettingsModel)r, false, false);
                        // Only the first instance that connects is kept. For example, with three
                        // profiles where the first fails and the second and third connect, the
                        // second is added; the third still runs Connection but is not added, and a
                        // warning is logged.
                        if (pdqOnline && PDQ.Count == 0)
                        {
                            _smartApp.Logger.Info("Adding TPA with success.");
                            PDQ.Add(pdqInstance);
                            return;
                        }
                    }

                    _smartApp.Logger.Warn("No TPA created for instance.");
                });

                // The ini name is built from AppNameServiceConfigName plus ".ini" and stored
                // statically for later readers.
                AppNameServiceConfigNameFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), $"{AppNameServiceConfigName}.ini");
                _smartApp.Logger.Info($"Check config files in = {AppNameServiceConfigNameFile}");

                IniFileController iniFile = new IniFileController(AppNameServiceConfigNameFile);

                if (File.Exists(AppNameServiceConfigNameFile))
                {
                    _smartApp.Logger.Info("Config file exist. Reading configurations...");

                    // Set debug if exist
                    if (bool.TryParse(iniFile.Read("debug"), out bool debug))
                    {
                        _smartApp.Debug = debug;
                        _smartApp.Logger.Info($"File debug mode enabled = {debug}");
                    }
                    else
                    {
                        _smartApp.Logger.Warn("File don't have property debug on Sage50c ini file..");
                    }
                }
                else
                {
                    _smartApp.Logger.Warn("File Sage50c ini don't find..");
                }
            }
            else
            {
                _smartApp.Logger.Info("Use offline settings");

                // Whitespace-only JSON counts as missing, so any earlier file is left untouched.
                if (!string.IsNullOrWhiteSpace(jsonOffline))
                {
                    try
                    {
                        _smartApp.Logger.Info($"Offline settings file: {OfflineSettingsFile}");
                        // Overwrites any existing file. A write failure is only logged, so
                        // initialization still returns true.
                        File.WriteAllText(OfflineSettingsFile, jsonOffline, Encoding.UTF8);
                        _smartApp.Logger.Info($"Write offline settings to {OfflineSettingsFile}");
                    }
                    catch (Exception err)
                    {
                        _smartApp.Logger.Error(err, "Error SystemController.StartOffline(): " + err.Message);
                    }
                }
                else
                {
                    _smartApp.Logger.Warn("JsonOffline is null!");
                }
            }

            _smartApp.Logger.Info("FenviNex initialized.");
            return true;
        }

        #endregion (+) [IStartupModule] Members

        #endregion (+) Methods
    }
}
