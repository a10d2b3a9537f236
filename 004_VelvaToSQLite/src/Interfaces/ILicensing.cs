/*
 * Licensing contract extended with a settable reference to the SQLite app.
 */
namespace VelvaTo.SQLite.Interfaces
{
    public interface ILicensing<T> : VelvaTo.Core.Interfaces.ILicensing<T>
    {
        ISmartApp SmartApp { get; set; }
    }
}
