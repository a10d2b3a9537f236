using VelvaTo.Core.Models;

namespace VelvaTo.Core.Interfaces
{
    /// <summary>
    /// A module the app finds in the referenced assemblies and initializes once the app is set up.
    /// </summary>
    public interface IStartupModule
    {
        bool Initialize(StartupModule startupModule);
    }
}
