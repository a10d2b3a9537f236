namespace VelvaTo.Core.Interfaces
{
    /// <summary>
    /// The licence check of an app: the licence key and data kept locally, and the check run at start.
    /// </summary>
    public interface ILicensing<T>
    {
        T GetLocalLicenseData();
        T GetLocalLicenseData(string appName);
        string GetLocalLicenseKey(string appName);
        void SetLocalLicenseKey(string appName, string licenseKey);
        void Init(bool showJaldaZoLicenseDialog = true, bool countCheckAttemps = false);
    }
}
