using VelvaTo.Core.Interfaces;

namespace VelvaTo.Core.Controllers
{
    /// <summary>
    /// The framework's controllers of an app.
    /// </summary>
    public class FrameworkControllers
    {
        public ISmartApp SmartApp { get; }

        public FrameworkControllers(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }
    }
}
