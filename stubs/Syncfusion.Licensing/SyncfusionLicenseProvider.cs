// Stand-in for Syncfusion.Licensing's SyncfusionLicenseProvider (a paid library, not served): it
// keeps the key the program registers; no Syncfusion control is in the build to read it.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        private static string licenseKey;

        public static void RegisterLicense(string licenseKey)
        {
            SyncfusionLicenseProvider.licenseKey = licenseKey;
        }
    }
}
