/*
 * Saves typed settings objects with SettingsController into ConfGeneric in a fixture database and
 * reads them back. The first test saves twice and expects the second save to replace the first,
 * leaving one row. The second test reads an app name that has nothing stored and expects default
 * values.
 */
using System.Collections.Generic;
using VelvaTo.SQLite.Controllers;
using Xunit;

namespace VelvaTo.SQLite.Tests
{
    public class SettingsControllerTests
    {
        /// <summary>
        /// A settings type with a list, so a round trip must keep a collection as well as a string.
        /// </summary>
        public class AppSettings
        {
            public string Terminal { get; set; }
            public List<int> Workstations { get; set; }
        }

        [Fact]
        public void SetLocalSetttings_StoresTheAppSettingsAndReplacesThemOnTheNextSave()
        {
            using (var db = new SQLiteAppFixture())
            {
                var settings = new SettingsController(db.App);

                settings.SetLocalSetttings(new AppSettings { Terminal = "T1", Workstations = new List<int> { 1 } });
                settings.SetLocalSetttings(new AppSettings { Terminal = "T2", Workstations = new List<int> { 2, 3 } });

                var read = settings.GetLocalSettings<AppSettings>();
                Assert.Equal("T2", read.Terminal);
                Assert.Equal(new[] { 2, 3 }, read.Workstations);
                // Reading with the app's name given explicitly is expected to give the same object
                // as the call with no name.
                Assert.Equal("T2", settings.GetLocalSettings<AppSettings>(db.App._appName).Terminal);
                // Exactly one ConfGeneric row with Key2 'Settings' after two saves, so a save
                // replaces the stored row rather than adding one.
                Assert.Equal(1L, new Utilities.SQLUtility(db.App).ExecuteScalar("SELECT COUNT(*) FROM ConfGeneric WHERE Key2 = 'Settings'"));
            }
        }

        [Fact]
        public void GetLocalSettings_GivesTheDefaultWhenNothingIsStored()
        {
            using (var db = new SQLiteAppFixture())
            {
                var settings = new SettingsController(db.App);

                // Nothing is stored for "OtherApp", so the reference type reads as null and the
                // int read with key "Count" reads as 0.
                Assert.Null(settings.GetLocalSettings<AppSettings>("OtherApp"));
                Assert.Equal(0, settings.GetLocalSettings<int>("OtherApp", "Count"));
            }
        }
    }
}
