/*
 * Holds the process-wide ISmartApp that Program.Config assigns and the controllers read.
 */
using VelvaTo.Core.Interfaces;

namespace SmartAPI.Universal
{
    public static class Shared
    {
        public static ISmartApp SmartApp { get; set; }
    }
}
