/*
 * Holds the app it was created with and exposes it to subclasses through SmartApp; it declares no
 * methods.
 */
using VelvaTo.Core.Interfaces;

namespace VelvaTo.Core.Controllers
{
    /// <summary>
    /// Restarts the app's services.
    /// </summary>
    public class RestartController
    {
        protected ISmartApp SmartApp { get; }

        public RestartController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }
    }
}
