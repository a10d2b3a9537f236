/*
 * Holds one process-wide SmartApp reference, set by Init before the web API starts.
 */
using VelvaTo.SQLServer.Interfaces;

namespace VelvaTo.SQLServer
{
    public static class Shared
    {
        public static ISmartApp SmartApp { get; set; }
    }
}
