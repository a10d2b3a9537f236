/*
 * Drives App's startup through IStartupModule.Initialize, using a StartupModule built from each
 * test's arguments, and then checks what initialization left behind: the SQLite tables and
 * translations, the offline settings file, and the terminals connected in App.PDQ.
 * App.OfflineSettingsFile and App.PDQ are static and outlive a single test, so the tests that fill
 * them delete or clear them in finally blocks.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JaldaZo.FenviNex.Sage.Helpers;
using JaldaZo.FenviNex.Sage.Interfaces;
using JaldaZo.FenviNex.Sage.Machines.TPAs.Mock;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.TPAs.Mock;
using Newtonsoft.Json;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Models;
using Xunit;
using DatabaseTypeUniversal = VelvaTo.Core.Enums.Enums.DatabaseTypeUniversal;

namespace JaldaZo.FenviNex.Sage.Tests
{
    public class AppInitializeTests
    {
        /// <summary>
        /// Wraps the smart app in a new App and calls Initialize through the interface. The
        /// defaults are online SQLite with no offline JSON and no workstation, so each test sets
        /// only what it checks.
        /// </summary>
        private static bool Initialize(ISmartApp smartApp, bool offline, string jsonOffline = null, string workstationID = null, DatabaseTypeUniversal databaseType = DatabaseTypeUniversal.SQLite) =>
            ((IStartupModule)new App(smartApp)).Initialize(new StartupModule()
            {
                DatabaseType = databaseType,
                Parameters = new StartupModuleParameters() { Offline = offline, JsonOffline = jsonOffline, WorkstationID = workstationID }
            });

        [Theory]
        [InlineData(DatabaseTypeUniversal.SQLite)]
        [InlineData(DatabaseTypeUniversal.SQLite_ENCRYPTED)]
        public void Initialize_OnSQLite_CreatesTheModulesTablesFromCashSQLITE(DatabaseTypeUniversal databaseType)
        {
            // The app is created with createTables: false, so the module tables checked below are
            // the ones Initialize creates.
            using (var app = new TestApp(createTables: false))
            {
                Assert.True(Initialize(app, offline: false, databaseType: databaseType));

                // Reads every table name from sqlite_master. Assert.Subset needs only the four
                // module tables to be among them, so extra tables do not fail the test, and the
                // same query serves plain and encrypted SQLite.
                var tables = app.Rows("SELECT name FROM sqlite_master WHERE type = 'table'").Rows.Cast<DataRow>().Select(r => r["name"].ToString()).ToList();
                Assert.Subset(new HashSet<string>(tables), new HashSet<string>() { "SD_Cashless_Settings", "UX_SD_Cashless_Transaction", "UX_SD_Cashless_Period_Tickets", "EntityLog" });
                Assert.Equal("en", (string)App.Translations["code"]);
            }
        }

        [Fact]
        public void Initialize_Offline_WritesTheOfflineSettingsThatTheProfilesAreReadFrom()
        {
            using (var app = new TestApp())
            {
                // The offline profiles are serialized with ProviderSettingsConverter, the same
                // converter that reads them back. Without it the concrete settings class could not
                // be told apart.
                var container = new ProfileContainer();
                container.Profiles.Add(new MockSettingsModel() { ProfileName = "Offline", ProviderID = Enums.Enums.Provider.MockTPA });
                try
                {
                    // With offline: true, Initialize is handed this JSON as JsonOffline. The read
                    // below shows that it ends up where ReadProfilesDataBase(true) looks.
                    Assert.True(Initialize(app, offline: true, jsonOffline: JsonConvert.SerializeObject(container, new ProviderSettingsConverter())));

                    // ReadProfilesDataBase(true) reads the offline profiles. A single profile
                    // named Offline shows that the written settings are the ones read.
                    var profile = Assert.Single(new ProviderHelper(app).ReadProfilesDataBase(true).Profiles);
                    Assert.Equal("Offline", profile.ProfileName);
                }
                finally
                {
                    // The offline file path is static and shared, so the file is deleted even when
                    // an assertion fails. Otherwise later tests would read a leftover profile.
                    File.Delete(App.OfflineSettingsFile);
                }
            }
        }

        [Fact]
        public void Initialize_ConnectsThePersistentTerminalOfItsWorkstation()
        {
            using (var app = new TestApp())
            {
                var container = new ProfileContainer();
                // A persistent profile is bound only to workstation 7, so whether its terminal
                // connects depends on the workstation passed to Initialize.
                container.Profiles.Add(new MockSettingsModel()
                {
                    ProfileName = "Persistent",
                    ProviderID = Enums.Enums.Provider.MockTPA,
                    IsPersistent = true,
                    Workstations = new List<ConfigWorkstation>() { new ConfigWorkstation() { WorkstationID = "7" } }
                });
                // The profile is written straight into SD_Cashless_Settings under provider type
                // TPAs, where Initialize looks for persistent terminals.
                app.DTO.ExecuteCommandCommandWithAffectedRows("INSERT INTO SD_Cashless_Settings (ProviderType, ProfileName, ProfileData) VALUES ('TPAs', 'Persistent', @p1)", 15,
                    app.DTO.CreateParameter("@p1", JsonConvert.SerializeObject(container, new ProviderSettingsConverter()), DbType.String));
                try
                {
                    // Workstation 8 is not in the profile's list, so no terminal connects and PDQ
                    // must still be empty. This first call also makes sure that the single
                    // terminal counted next comes from the second call.
                    Assert.True(Initialize(app, offline: false, workstationID: "8"));
                    Assert.Empty(App.PDQ);

                    // Workstation 7 matches, so exactly one terminal is connected, and it is the
                    // mock provider's TPAMock.
                    Assert.True(Initialize(app, offline: false, workstationID: "7"));
                    Assert.IsType<TPAMock>(Assert.Single(App.PDQ));
                }
                finally
                {
                    // App.PDQ is static, so it is cleared even on failure to keep the connected
                    // mock out of other tests.
                    App.PDQ.Clear();
                }
            }
        }
    }
}
