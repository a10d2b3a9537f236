using System;

namespace VelvaTo.Core.Controllers
{
    /// <summary>
    /// Events of the app that components subscribe to.
    /// </summary>
    public static class EventManagerController
    {
        /// <summary>
        /// Raised once the app is set up, so components load their data.
        /// </summary>
        public static event EventHandler SmartAppReady;

        public static void OnSmartAppReady()
        {
            SmartAppReady?.Invoke(null, EventArgs.Empty);
        }
    }
}
