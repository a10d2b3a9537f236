/*
 * Extends the core application contract with configuration, engine, current license, license
 * settings, licensing service and controllers, which the licensing code reads and writes.
 */
using VelvaTo.SQLServer.Controllers;
using VelvaTo.Core.Models;

namespace VelvaTo.SQLServer.Interfaces
{
    public interface ISmartApp : Core.Interfaces.ISmartApp
    {
        ConfigController Config { get; set; }

        Engine Engine { get; set; }

        License License { get; set; }

        LicenseSettings LicenseSettings { get; set; }

        ILicensing<License> Licensing { get; set; }

        ISageControllers SageControllers { get; set; }
    }
}
