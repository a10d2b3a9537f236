using static VelvaTo.Core.Enums.Enums;

namespace VelvaTo.Core.Models
{
    /// <summary>
    /// The module an app initializes at start, with its parameters and the app's database type.
    /// </summary>
    public class StartupModule
    {
        public string Assembly { get; set; }
        public StartupModuleParameters Parameters { get; set; }
        public DatabaseTypeUniversal DatabaseType { get; set; }
    }
}
