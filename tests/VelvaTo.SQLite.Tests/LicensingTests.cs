/*
 * Tests the licence catalogue lookup and the licence check when the licence server cannot be
 * reached. A LicensingController subclass points at port 1 on loopback, so Init decides validity
 * from the key and licence data stored in a test SQLite database. The class joins the "SmartApp
 * statics" xUnit collection because it changes the static Shared.SmartApp.
 */
using System.Linq;
using VelvaTo.Core.Models;
using VelvaTo.SQLite.Controllers;
using VelvaTo.SQLite.Utilities;
using Xunit;

namespace VelvaTo.SQLite.Tests
{
    [Collection("SmartApp statics")]
    public class LicensingTests
    {
        /// <summary>
        /// This is the catalogue entry with app ID 1.
        /// </summary>
        private const string Host = "SmartAPI.Universal.SelfHost";

        /// <summary>
        /// The program's licence controller with the licence server pointed at a closed port of this
        /// machine, so every remote check fails the way it does here.
        /// </summary>
        private class UnreachableServerLicensingController : LicensingController
        {
            public UnreachableServerLicensingController(Interfaces.ISmartApp smartApp) : base(smartApp, false)
            {
                // Port 1 on loopback normally has no listener, so every remote call fails quickly.
                Url = "http://127.0.0.1:1";
            }
        }

        [Theory]
        [InlineData(Host, 1)]
        [InlineData("Unknown", 0)]
        public void LicenseUtility_FindsTheAppInTheCatalogue(string appName, int appID)
        {
            // A known name gives its ID. An unknown name gives 0, and the licence-ID list then
            // holds that single 0.
            Assert.Equal(appID, LicenseUtility.GetAppID(appName));
            Assert.Equal(new[] { appID }, LicenseUtility.GetLicenseIds(appName));
            Assert.Equal(appID != 0, LicenseUtility.LicenseSettings.Any(x => x.AppName == appName && x.ValidateLicense));
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void GetActiveWebApiLicenseSettings_OnlyWhileTheLicenceIsValid(bool validLicense, bool active)
        {
            // Shared.SmartApp is static and is restored in finally.
            var previous = Shared.SmartApp;
            try
            {
                Shared.SmartApp = new SmartApp { _appName = Host, IsValidLicense = validLicense, LicenseSettings = LicenseUtility.LicenseSettings.First() };

                // The entry with no ApiEndpointPrefix is active only while the licence is valid.
                Assert.Equal(active, LicenseUtility.GetActiveWebApiLicenseSettings().Any(x => x.AppName == Host && x.ApiEndpointPrefix == null));
            }
            finally
            {
                Shared.SmartApp = previous;
            }
        }

        [Theory]
        [InlineData(null, null, false)]
        [InlineData("KEY-1", null, false)]
        [InlineData("KEY-1", "EXPIRED", false)]
        [InlineData("KEY-1", "ACTIVE", true)]
        public void Init_WithTheServerUnreachable_OnlyACachedActiveLicencePasses(string key, string cachedStatus, bool valid)
        {
            // The fixture supplies an app backed by a SQLite database and is disposed at the end.
            using (var db = new SQLiteAppFixture())
            {
                var app = db.App;
                app.LicenseSettings = LicenseUtility.LicenseSettings.First(x => x.AppName == Host);
                var licensing = new UnreachableServerLicensingController(app);
                if (key != null)
                    licensing.SetLocalLicenseKey(Host, key);
                // The state a passed check leaves: the licence it cached.
                if (cachedStatus != null)
                    licensing.SetLocalLicenseData(Host, new License { Key = key, Status = cachedStatus, Productname = Host, ProductID = "1" });

                // With the server unreachable, only a stored key plus cached data with status
                // ACTIVE makes the licence valid. No key, no cached data, or EXPIRED leaves it
                // invalid.
                licensing.Init(true);

                Assert.Equal(valid, app.IsValidLicense);
                // Init writes the app's project row whatever the licence outcome.
                Assert.Equal(Host, new SQLUtility(app).ExecuteScalar("SELECT ProjectName FROM UX_SD_Projects WHERE ID = 1"));
            }
        }
    }
}
