using System.Collections.Generic;

namespace VelvaTo.Core.Models
{
    /// <summary>
    /// How one licensable app is licensed and served.
    /// </summary>
    public class LicenseSettings
    {
        public string AppName { get; set; }
        public bool EXE { get; set; }
        public List<string> CompatibleAppNames { get; set; }
        public bool ValidateLicense { get; set; }
        public bool SageLicensing { get; set; }
        public string ModuleName { get; set; }
        public List<string> ModuleNames { get; set; }
        public int WebAPIPort { get; set; }
        public string WebAPIProtocol { get; set; }
        /// <summary>
        /// The start of the API paths this licence opens; null opens every path.
        /// </summary>
        public string ApiEndpointPrefix { get; set; }
    }
}
