/*
 * Tests the SQL Server provider. It covers building the connection string for Windows or SQL
 * logins, saving and reloading local settings through the shared INI, and config Init ending
 * invalid when reading throws. It also checks that Unity resolves the app that was set, that NLog
 * database parameters match the SQL placeholders, and that only plain SELECT statements pass. The
 * constructor clears the provider's INI keys, so every test starts from absent values.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NLog;
using NLog.Targets;
using Unity;
using VelvaTo.Core.Controllers;
using VelvaTo.SQLServer.Controllers;
using VelvaTo.SQLServer.Models;
using VelvaTo.SQLServer.Utilities;
using Xunit;

namespace VelvaTo.SQLServer.Tests
{
    public class SQLServerProviderTests
    {
        /// <summary>
        /// These keys are set to absent before each test.
        /// </summary>
        private static readonly string[] IniKeys = { "DatabaseType", "Server", "Database", "UseWindowsAuth", "Username", "Password", "AutoCreateDatabase" };

        public SQLServerProviderTests()
        {
            // The provider's INI file is the test app's one; each test starts with the provider keys unset.
            foreach (var key in IniKeys)
                IniFileController.GetInstance().Write(key, null);
        }

        [Theory]
        [InlineData(true, @"Server=srv\inst;Database=Sales;Integrated Security=True;Connection Timeout=5;")]
        [InlineData(false, @"Server=srv\inst;Database=Sales;User Id=sa;Password=p4ss;Connection Timeout=5;")]
        public void Setup_BuildsTheConnectionStringFromTheParameters_UnlicensedAppStopsThere(bool useWindowsAuth, string expected)
        {
            // This app name has no entry in the licence catalogue, so setup stops once the
            // connection string is built, leaving LicenseSettings null and the app uninitialised.
            var smartApp = new SmartApp
            {
                _appName = "AppWithoutLicenseSettings",
                Parameters = new ConfigParameters { Server = @"srv\inst", Database = "Sales", UseWindowsAuth = useWindowsAuth, Username = "sa", Password = "p4ss" }
            };

            smartApp.InitExtensibility();

            // Windows auth adds Integrated Security=True and leaves out the user and password.
            // Otherwise User Id and Password come from the parameters. Both forms end with a
            // 5-second connection timeout.
            Assert.Equal(expected, smartApp._connectionString);
            Assert.Null(smartApp.LicenseSettings);
            Assert.False(smartApp.IsInitialized);
        }

        [Fact]
        public void SetLocalConfig_ThenGetLocalConfig_GivesTheSameSQLServerSettings()
        {
            ConfigController.SetLocalConfig(new ConfigParameters { Server = "127.0.0.1,1433", Database = "Sales", UseWindowsAuth = false, Username = "sa", Password = "p4ss", AutoCreateDatabase = true });

            var smartApp = new SmartApp();
            // GetLocalConfig reads the INI back into smartApp.Parameters.
            new ConfigController(smartApp).GetLocalConfig();

            // A ConfigParameters built without DatabaseType (as ConfigView does) is saved as SQL Server.
            Assert.Equal("SQLServer", IniFileController.GetInstance().Read("DatabaseType"));
            var parameters = Assert.IsType<ConfigParameters>(smartApp.Parameters);
            // All six values must come back exactly as they were saved.
            Assert.Equal(("127.0.0.1,1433", "Sales", false, "sa", "p4ss", true),
                (parameters.Server, parameters.Database, parameters.UseWindowsAuth, parameters.Username, parameters.Password, parameters.AutoCreateDatabase));
        }

        [Fact]
        public void ConfigInit_WhenReadingTheConfigThrows_EndsWithAnInvalidConfig()
        {
            // Engine is made by SmartApp.Init; before it, each verification of the config throws.
            var smartApp = new SmartApp();

            // Init runs on a task so a hang fails the test after 5 seconds instead of blocking the
            // run.
            var init = Task.Run(() => new ConfigController(smartApp).Init(canShowMessages: false));

            Assert.True(init.Wait(TimeSpan.FromSeconds(5)));
            Assert.False(smartApp.IsValidConfig);
        }

        [Fact]
        public void UnityContainer_ResolvesTheSmartAppThatWasSet()
        {
            // UnityController.SmartApp is static, so it is restored afterwards to leave other
            // tests unaffected.
            var previous = UnityController.SmartApp;
            try
            {
                var smartApp = new SmartApp();
                UnityController.SmartApp = smartApp;
                var container = new UnityContainer();
                // RegisterTypes binds ISmartApp to that same instance, so Resolve returns the
                // object set above.
                UnityController.RegisterTypes(container);

                Assert.Same(smartApp, container.Resolve<Interfaces.ISmartApp>());
            }
            finally
            {
                UnityController.SmartApp = previous;
            }
        }

        [Theory]
        [InlineData("True", true)]
        [InlineData("true", true)]
        [InlineData("yes", false)]
        [InlineData(null, false)]
        public void GetLocalConfig_UseWindowsAuthIsTrueOnlyForABooleanTrue(string iniValue, bool expected)
        {
            // Writing null removes the key, which covers the absent case.
            IniFileController.GetInstance().Write("UseWindowsAuth", iniValue);

            var smartApp = new SmartApp();
            new ConfigController(smartApp).GetLocalConfig();

            Assert.Equal(expected, ((ConfigParameters)smartApp.Parameters).UseWindowsAuth);
        }

        [Fact]
        public void DoConfigNLogWriteToDatabase_BindsEveryPlaceholderByName()
        {
            // Starting from the base NLog setup ensures exactly one DatabaseTarget exists after
            // the call.
            LogController.SetupNLog();
            new LogController(new SmartApp { _appName = "App", displayErrors = false }).DoConfigNLogWriteToDatabase("Server=127.0.0.1,1;Database=Sales;Integrated Security=True");

            var target = LogManager.Configuration.AllTargets.OfType<DatabaseTarget>().Single();
            // No later test's log line may go to that database.
            LogController.SetupNLog();
            // The surrounding quotes are trimmed, then every @name is collected in order. The
            // parameter names must match both that order and the count of 7, so a placeholder
            // added to the SQL without a parameter fails this test.
            var placeholders = Regex.Matches(target.CommandText.ToString().Trim('\''), @"@\w+").Cast<Match>().Select(m => m.Value);

            Assert.Equal(placeholders, target.Parameters.Select(p => p.Name));
            Assert.Equal(7, target.Parameters.Count);
        }

        /// <summary>
        /// A single SELECT passes. A second statement after a semicolon fails, even after a
        /// subquery and union, and so does an UPDATE.
        /// </summary>
        [Theory]
        [InlineData("SELECT Name, UpdatedAt FROM UX_SD_Logs WHERE ID = 1", true)]
        [InlineData("SELECT * FROM UX_SD_Logs; DROP TABLE UX_SD_Logs", false)]
        [InlineData("select * from t where x in (select 1) union select 2; Delete from t", false)]
        [InlineData("UPDATE ConfGeneric SET SettingValue = ''", false)]
        public void IsValidSelectStatement_RefusesStatementsThatChangeData(string query, bool expected)
        {
            Assert.Equal(expected, SQLUtility.IsValidSelectStatement(query));
        }
    }
}
