/*
 * Configures NLog for the app and reports unhandled exceptions through SmartApp.Logger. SetupNLog
 * replaces LogManager.Configuration with an empty one. The two DoConfig methods then add targets
 * and rules to that shared configuration, so calling SetupNLog afterwards discards everything they
 * added. The database, message-box and file targets live in static fields and are shared by every
 * instance. The instance methods rely on the SmartApp field being set. InitializeSentry reads the
 * Sentry settings from this assembly's own config file and starts the shared SentryService.
 */
using NLog;
using NLog.Config; 
using NLog.Targets;
using NLog.Windows.Forms;
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.Filters;
using VelvaTo.SQLite.Interfaces;
using VelvaTo.SQLite.Logging;
using VelvaTo.SQLite.Services;
using VelvaTo.SQLite.Utilities;
using SmartSettings.Win;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Web.Http.Tracing;
using System.Windows.Forms;
using Timer = System.Timers.Timer;

namespace VelvaTo.SQLite.Controllers
{
    public class LogController
    {
        /// <summary>
        /// The exception handlers attach this event property name and value to each event. The
        /// database target's second column renders this property, so rows from unhandled exceptions
        /// get Key2 = "NLog".
        /// </summary>
        public static string DefaultProperty = "Key2";
        public static string DefaultPropertyValue = nameof(NLog);
        private ISmartApp SmartApp;

        public LogController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        /// <summary>
        /// Each DoConfig call replaces the field, but targets and rules already added stay in the
        /// configuration. Calling a setup method twice therefore adds a second rule and writes each
        /// event twice.
        /// </summary>
        private static DatabaseTarget dbTarget = default;
        private static MessageBoxTarget msgBoxtarget = default;
        private static FileTarget fileTarget = default;

        private Timer DeleteOldLogsTimer { get; set; }

        /// <summary>
        /// Arms the cleanup timer only when the CleanLogsTimerEnable app setting parses as true. A
        /// missing or unparsable value leaves the timer untouched. The method only configures the
        /// timer, so the property must already hold a Timer.
        /// </summary>
        private void InitTimer()
        {
            if (bool.TryParse(ConfigurationManager.AppSettings["CleanLogsTimerEnable"], out bool enable) && enable)
            {
                DeleteOldLogsTimer.Enabled = true;
                DeleteOldLogsTimer.Elapsed += new ElapsedEventHandler(
                delegate (object sender, ElapsedEventArgs e)
                {
                    // The timer is stopped while DeleteOldLogs runs, so a slow cleanup cannot
                    // overlap the next tick. Starting it again afterwards also restarts the
                    // interval from zero.
                    DeleteOldLogsTimer.Stop();
                    DeleteOldLogsTimer.Enabled = false;
                    DeleteOldLogs();
                    DeleteOldLogsTimer.Enabled = true;
                    DeleteOldLogsTimer.Start();
                }
                );
                DeleteOldLogsTimer.Start();
            }
        }

        private void InitializeSentry()
        {
            try
            {
                // OpenExeConfiguration with this assembly's path opens the DLL's own .config file,
                // not the host exe's app.config that ConfigurationManager.AppSettings reads
                // elsewhere.
                var config = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
                var appSettings = config.AppSettings;
                
                // Get Sentry settings from configuration
                var sentryDsn = appSettings.Settings["SentryDsn"]?.Value;
                var environment = appSettings.Settings["SentryEnvironment"]?.Value ?? "production";
                var enabled = appSettings.Settings["SentryEnabled"]?.Value;
                var sampleRate = appSettings.Settings["SentrySampleRate"]?.Value;
                
                // Check if Sentry is configured
                if (string.IsNullOrEmpty(sentryDsn))
                {
                    SmartApp.Logger.Info("Sentry DSN not configured in VelvaTo. Sentry disabled.");
                    return;
                }
                
                // Parse configuration values
                var isEnabled = string.IsNullOrEmpty(enabled) || bool.Parse(enabled);
                // The sample rate defaults to 0.1. It is parsed with the invariant culture, so
                // "0.25" reads correctly even where the machine's culture uses a comma as the
                // decimal separator.
                var parsedSampleRate = string.IsNullOrEmpty(sampleRate) ? 0.1 : double.Parse(sampleRate, System.Globalization.CultureInfo.InvariantCulture);
                
                // Get application info
                var entryAssembly = Assembly.GetEntryAssembly();
                // GetEntryAssembly can return null, for example when the code is called from
                // unmanaged code; the app name is used instead.
                var applicationName = entryAssembly?.GetName().Name ?? SmartApp._appName;
                var version = GetAssemblyVersion();
                
                // Create and initialize Sentry configuration
                var sentryConfig = SentryConfiguration.Create(
                    dsn: sentryDsn,
                    projectName: applicationName,
                    environment: environment,
                    release: version,
                    sampleRate: parsedSampleRate,
                    enabled: isEnabled
                );

                // Initialize Sentry service
                var sentryService = SentryService.GetInstance();
                sentryService.Initialize(sentryConfig);
                
                SmartApp.Logger.Info($"Sentry initialized: {sentryConfig}");
            }
            catch (Exception ex)
            {
                // Any failure here, including a bad boolean or number, is only logged, so startup
                // continues without Sentry.
                SmartApp.Logger.Error($"Failed to initialize Sentry: {ex.Message}");
            }
        }

        /// <summary>
        /// Prefers SmartApp._appVersion. When that is null or empty, it reads the file version of
        /// this executing assembly, not the entry app. Any exception yields "unknown".
        /// </summary>
        private string GetAssemblyVersion()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                var version = SmartApp._appVersion;
                if (string.IsNullOrEmpty(version)) {
                    version = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion ?? "unknown";
                }
                else {
                    version = SmartApp._appVersion;
                }

                return version;
            }
            catch
            {
                return "unknown";
            }
        }

        /// <summary>
        /// Must run before the DoConfig methods, because it discards every target and rule added so
        /// far.
        /// </summary>
        public static void SetupNLog()
        {
            LogManager.Configuration = new LoggingConfiguration();
        }

        public void DoConfigNLogWriteToDatabase(string connectionString)
        {
            // The parameters added below are positional and fill the seven ? placeholders in
            // column order. Adding, removing or reordering one shifts every column after it.
            dbTarget = new DatabaseTarget()
            {
                Name = "db",
                DBProvider = "System.Data.SQLite.SQLiteConnection, System.Data.SQLite",
                ConnectionString = connectionString,
                CommandText = @"INSERT INTO UX_SD_Logs 
                (Key1, Key2, Value, WorkstationID, SessionID, UserAlt, DtAlt)
                VALUES (?, ?, ?, ?, ?, ?, ?)"
            };

            // Key1 is the app name as it stands when configuration runs, so a later name change is
            // not picked up. A null name becomes an empty string.
            dbTarget.Parameters.Add(new DatabaseParameterInfo
            {
                Layout = SmartApp._appName ?? ""
            });
            // Key2 comes from the per-event property set through Logger.SetProperty. Events
            // without that property write an empty value.
            dbTarget.Parameters.Add(new DatabaseParameterInfo
            {
                Layout = "${event-properties:" + DefaultProperty + "}"
            });
            // Value holds the whole event rendered with the shared JSON-shaped Layout defined
            // below.
            dbTarget.Parameters.Add(new DatabaseParameterInfo
            {
                Layout = Layout
            });
            // WorkstationID, SessionID and UserAlt are all written as the constant 1.
            dbTarget.Parameters.Add(new DatabaseParameterInfo
            {
                Layout = "1"
            });
            dbTarget.Parameters.Add(new DatabaseParameterInfo
            {
                Layout = "1"
            });
            dbTarget.Parameters.Add(new DatabaseParameterInfo
            {
                Layout = "1"
            });
            // DtAlt is a sortable text timestamp with milliseconds. The colons are escaped because
            // NLog treats a colon inside ${date} as the start of another option.
            dbTarget.Parameters.Add(new DatabaseParameterInfo
            {
                Layout = "${date:format=yyyy-MM-dd HH\\:mm\\:ss.fff}"
            });

            // Fatal events also open a message box, but only when displayErrors is on. The caption
            // renders the level for each event, e.g. "App - Fatal".
            if (SmartApp.displayErrors)
            {
                msgBoxtarget = new MessageBoxTarget()
                {
                    Layout = Layout,
                    Caption = SmartApp._appName + " - ${level}"
                };
                LogManager.Configuration.AddRule(LogLevel.Fatal, LogLevel.Fatal, msgBoxtarget, "*");
            }

            // Configure Sentry NLog target
            var sentryTarget = new SentryNLogTarget
            {
                Name = "sentry",
                MinimumSentryLevel = LogLevel.Error,
                CaptureBreadcrumbs = true
            };
            
            LogManager.Configuration.AddTarget("sentry", sentryTarget);
            
            // Error and Fatal events go to Sentry. MinimumSentryLevel on the target is also Error,
            // so the rule and the target filter agree.
            var sentryRule = new LoggingRule("*", LogLevel.Error, sentryTarget);
            LogManager.Configuration.LoggingRules.Add(sentryRule);

            // The database rule covers all levels and all loggers. ReconfigExistingLoggers makes
            // loggers that were created earlier pick up the new rules.
            LogManager.Configuration.AddRuleForAllLevels(dbTarget, "*");
            LogManager.ReconfigExistingLoggers();
        }

        /// <summary>
        /// Shared by the database Value column, the message-box body and the file lines. Each event
        /// renders as one object with date, machine, level, message, user, logger, call site,
        /// exception and stack trace.
        /// </summary>
        const string Layout = @"{""LogDate"":""${date}"",""MachineName"":""${machinename}"",""Level"":""${level}"",""Message"":""${message}"",""Username"":""${username}"",""Logger"":""${logger}"",""Callsite"":""${callsite}"",""Exception"":""${exception}"",""StackTrace"":""${stacktrace}""}";

        public static void DoConfigNLogWriteToFile()
        {
            // The folder is created first so the file target has somewhere to write.
            // CreateDirectory does nothing when the folder already exists.
            System.IO.Directory.CreateDirectory("C:/SmartAPPs/logs");

            // Writes one file per day through ${shortdate}. A file is archived when it passes 100
            // MB and also monthly, and at most 100 archives are kept.
            fileTarget = new FileTarget()
            {
                Layout = Layout,
                FileName = "C:/SmartAPPs/logs/AppLog.${shortdate}.log",
                MaxArchiveFiles = 100,
                ArchiveAboveSize = 1024 * 1024 * 100, // 100MB
                ArchiveEvery = FileArchivePeriod.Month
            };

            LogManager.Configuration.AddRuleForAllLevels(fileTarget, "*");
            LogManager.ReconfigExistingLoggers();
        }

        public void RegisterExceptionHandlers()
        {
            // set the application to catch *all* unhandled exceptions
            Application.ThreadException += new ThreadExceptionEventHandler((object sender, ThreadExceptionEventArgs eventArgs) =>
            {
                // Ignore log nlog
                if (!eventArgs.Exception.ToString().Contains("NLog.Targets"))
                {
                    SmartApp.Logger.SetProperty(DefaultProperty, DefaultPropertyValue);
                    var ex = eventArgs.Exception;
                    SmartApp.Logger.Error("Message: " + ex.Message + ". InnerException: " + (ex.InnerException != null ? ex.InnerException.Message : string.Empty) + ". StackTrace: " + ex.StackTrace + ".", "Application on thread exception");
                }
            });
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler((object sender, UnhandledExceptionEventArgs eventArgs) =>
            {
                // Ignore Log nlog
                if (!(eventArgs.ExceptionObject as Exception).ToString().Contains("NLog.Targets"))
                {
                    // The property is set just before logging, so the database row for this
                    // exception gets Key2 = "NLog".
                    SmartApp.Logger.SetProperty(DefaultProperty, DefaultPropertyValue);
                    var ex = eventArgs.ExceptionObject as Exception;
                    SmartApp.Logger.Error("Message: " + ex.Message + ". InnerException: " + (ex.InnerException != null ? ex.InnerException.Message : string.Empty) + ". StackTrace: " + ex.StackTrace + ".", "Current Domain On UnhandledException Exception");
                }
            });
        }


        public void DeleteOldLogs()
        {
            try
            {
                var listTables2Delete = new List<string>();
                listTables2Delete.Add("ux_sd_synclogs");
                listTables2Delete.Add("ux_sd_logs");
            }
            catch (Exception ex)
            {
                var message = "Message: " + ex.Message + ". InnerException: " + (ex.InnerException != null ? ex.InnerException.Message : string.Empty) + ". StackTrace: " + ex.StackTrace + ".";
                SmartApp.Logger.Error(message);
            }
        }

        /// <summary>
        /// Logs at Error level the message, up to two levels of inner messages and the stack trace.
        /// For example, inner "A" with inner "B" gives "InnerException: A. B.". The prefix comes
        /// from MethodBase.GetCurrentMethod(), which here is RegisterError itself. Any failure
        /// while logging is swallowed, so callers never see a second exception.
        /// </summary>
        public void RegisterError(Exception ex)
        {
            try
            {
                var currentMethod = MethodBase.GetCurrentMethod();
                var message = ex.InnerException == null ? string.Empty : ex.InnerException.Message + (ex.InnerException.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.InnerException.Message) ? ". " + ex.InnerException.InnerException.Message : string.Empty);
                var logMessage = currentMethod.DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + " Message: " + ex.Message + ". InnerException: " + message + ". StackTrace: " + ex.StackTrace + ".";
                SmartApp.Logger.Error(logMessage);
            }
            catch (Exception) { }
        }
    }
}
