using static VelvaTo.Core.Enums.Enums;

namespace VelvaTo.Core.Models
{
    /// <summary>
    /// The configuration of a data provider; each provider adds its own connection fields.
    /// </summary>
    public class ConfigParameters
    {
        public DatabaseTypeUniversal DatabaseType { get; set; }
    }
}
