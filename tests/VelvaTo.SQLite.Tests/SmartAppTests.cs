/*
 * Holds tests that change state shared across the process: the INI database path, the NLog
 * configuration, thread cultures and UnityController.SmartApp. They sit in a collection with
 * parallel runs turned off, and WebApiTests uses the same collection. Each test puts back what it
 * changed in a finally block, because later tests read the same statics.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Unity;
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Models;
using VelvaTo.SQLite.Controllers;
using VelvaTo.SQLite.Utilities;
using Xunit;

namespace VelvaTo.SQLite.Tests
{
    /// <summary>
    /// Tests that change process-wide state (the NLog configuration, Shared.SmartApp, the INI file)
    /// run one at a time.
    /// </summary>
    [CollectionDefinition("SmartApp statics", DisableParallelization = true)]
    public class SmartAppStaticsCollection { }

    /// <summary>
    /// The collection name must match the CollectionDefinition above exactly, or these tests would
    /// run alongside others.
    /// </summary>
    [Collection("SmartApp statics")]
    public class SmartAppTests
    {
        private const string Host = "SmartAPI.Universal.SelfHost";

        [Fact]
        public void Init_OnAFreshDatabase_CreatesTheTablesAndLogsWhileTheLicenceStaysInvalid()
        {
            using (var db = new SQLiteAppFixture(createTables: false))
            {
                // An empty database file is written, and Init finds it through the INI path set
                // below and creates the tables itself.
                File.WriteAllBytes(db.DatabasePath, new byte[0]);
                var ini = IniFileController.GetInstance();
                // The INI file is shared across the process, so its old PathToDatabase is kept and
                // written back in finally.
                var previousPath = ini.Read("PathToDatabase");
                var culture = Thread.CurrentThread.CurrentCulture;
                var uiCulture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    ini.Write("PathToDatabase", db.DatabasePath);
                    var app = new SmartApp();

                    // The database is not connected up front and the SmartAPI connection is asked
                    // for. The test expects the tables and seed rows, the project row and a setup
                    // log entry, while the licence stays invalid.
                    app.Init(new SmartAppInitParameters(fopen: "", fainame: Host, faiversion: "1.0", connectToDataBase: false, connectToSmartAPI: true,
                        batchMode: false, installationMode: false, openConfigurationForm: false, openSmartLabelForm: false, appSettingsFileName: null,
                        hideLoadingFormAndCloseConfigFormOnSmartStart: false, appStartup: new StartupModule()));
                    // Flushing makes NLog write its buffered database and file entries before they
                    // are queried.
                    LogManager.Flush();

                    var sql = new SQLUtility(app);
                    Assert.Equal(3L, sql.ExecuteScalar("SELECT COUNT(*) FROM UX_SD_Currency_ISO"));
                    // Init is expected to put the host's name in project ID 1, next to the seeded
                    // "SmartApps" row at ID 0.
                    Assert.Equal(Host, sql.ExecuteScalar("SELECT ProjectName FROM UX_SD_Projects WHERE ID = 1"));
                    Assert.Equal(1L, sql.ExecuteScalar("SELECT COUNT(*) FROM UX_SD_Logs WHERE Key1 = @app AND Value LIKE '%SmartApp Setup completed%'", 15,
                        sql.CreateParameter("@app", Host, System.Data.DbType.String)));
                    Assert.NotEmpty(Directory.GetFiles(Path.GetFullPath("C:/SmartAPPs/logs"), "AppLog.*.log"));
                    // With no valid licence the app is expected to stay uninitialized, with no
                    // License and no WebAPI, though HttpUtility is still created.
                    Assert.False(app.IsInitialized);
                    Assert.Null(app.License);
                    Assert.Null(app.WebAPI);
                    Assert.NotNull(app.HttpUtility);
                }
                finally
                {
                    ini.Write("PathToDatabase", previousPath);
                    // Init replaced the NLog setup, so SetupNLog resets it; otherwise later logs
                    // would go to a database that is about to be deleted.
                    LogController.SetupNLog();
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = uiCulture;
                }
            }
        }

        [Fact]
        public void ConfigInit_WhenReadingTheConfigThrows_EndsWithAnInvalidConfig()
        {
            // Engine is made by SmartApp.Init; before it, each verification of the config throws.
            var app = new SmartApp();

            // Init runs on a worker thread with a 5-second limit, so a hang fails the test instead
            // of blocking the run.
            var init = Task.Run(() => new ConfigController(app).Init(canShowMessages: false));

            Assert.True(init.Wait(TimeSpan.FromSeconds(5)));
            Assert.False(app.IsValidConfig);
        }

        [Fact]
        public void UnityContainer_ResolvesTheSmartAppThatWasSet()
        {
            // The static is saved first and restored in finally, since other tests in the
            // collection read it.
            var previous = UnityController.SmartApp;
            try
            {
                var app = new SmartApp();
                UnityController.SmartApp = app;
                var container = new UnityContainer();
                UnityController.RegisterTypes(container);

                // Same checks that the container hands back the very instance that was set, not a
                // new SmartApp.
                Assert.Same(app, container.Resolve<Interfaces.ISmartApp>());
            }
            finally
            {
                UnityController.SmartApp = previous;
            }
        }

        /// <summary>
        /// With no Key2 property the column is expected to hold an empty string; with "Sync" it
        /// holds "Sync".
        /// </summary>
        [Theory]
        [InlineData(null, "")]
        [InlineData("Sync", "Sync")]
        public void LogController_WritesEachEventToUX_SD_LogsWithTheAppNameAndKey2(string key2, string expectedKey2)
        {
            using (var db = new SQLiteAppFixture())
            {
                try
                {
                    LogController.SetupNLog();
                    // NLog is reset first, and then a database target is added that writes to this
                    // fixture's UX_SD_Logs through its connection properties.
                    new LogController(db.App).DoConfigNLogWriteToDatabase(SQLUtility.GetPropertiesFromConnectionString(db.App._connectionString).ToString());

                    var logEvent = new LogEventInfo(LogLevel.Info, db.App.Logger.Name, "Payment sent");
                    if (key2 != null)
                        logEvent.Properties[LogController.DefaultProperty] = key2;
                    db.App.Logger.Log(logEvent);
                    LogManager.Flush();

                    var row = new SQLUtility(db.App).GetDataTable("SELECT Key1, Key2, Value FROM UX_SD_Logs").Rows;
                    Assert.Single(row);
                    Assert.Equal(db.App._appName, row[0]["Key1"]);
                    Assert.Equal(expectedKey2, row[0]["Key2"]);
                    // Value is expected to hold the event as JSON with a "Message" field.
                    Assert.Contains("\"Message\":\"Payment sent\"", (string)row[0]["Value"]);
                }
                finally
                {
                    // NLog is reset even after a failure, so no later test logs into this deleted
                    // database.
                    LogController.SetupNLog();
                }
            }
        }
    }
}
