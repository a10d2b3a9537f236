using System.Collections.Generic;

namespace VelvaTo.Core.Models
{
    /// <summary>
    /// An enum of an assembly, with its names and values.
    /// </summary>
    public class ExternalEnum
    {
        public string AssemblyName { get; set; }
        public string Name { get; set; }
        public Dictionary<string, long> Values { get; set; }
    }
}
