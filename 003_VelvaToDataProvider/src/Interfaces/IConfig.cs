/*
 * Implemented by each provider's user control in the Config dialog: GetParameters reads the
 * provider's ConfigParameters from the control's fields, and Verify checks them against the
 * database for the given app.
 */
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;

namespace VelvaTo.DataProvider.Interfaces
{
    public interface IConfig
    {
        /// <summary>
        /// Verify the parameters; on success Data holds the ready ISmartApp
        /// </summary>
        SmartResponse Verify(string appName, ConfigParameters parameters);

        /// <summary>
        /// Get the parameters entered in the control
        /// </summary>
        ConfigParameters GetParameters();
    }
}
