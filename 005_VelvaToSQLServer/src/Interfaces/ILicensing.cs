/*
 * Extends the core licensing contract with a settable SmartApp reference.
 */
namespace VelvaTo.SQLServer.Interfaces
{
    public interface ILicensing<T> : Core.Interfaces.ILicensing<T>
    {
        ISmartApp SmartApp { get; set; }
    }
}
