/*
 * Application contract for the SQLite layer. It extends the core one with configuration, engine,
 * the current license and its settings, the licensing service and the controller set.
 */
using VelvaTo.SQLite.Controllers;
using License = VelvaTo.Core.Models.License;
using LicenseSettings = VelvaTo.Core.Models.LicenseSettings;

namespace VelvaTo.SQLite.Interfaces
{
    public interface ISmartApp : VelvaTo.Core.Interfaces.ISmartApp
    {
        #region Properties Interfaces
        ConfigController Config { get; set; }
        Engine Engine { get; set; }
        License License { get; set; }
        ILicensing<License> Licensing { get; set; }
        LicenseSettings LicenseSettings { get; set; }
        ISageControllers SageControllers { get; set; }
        #endregion Properties Interfaces
    }
}
