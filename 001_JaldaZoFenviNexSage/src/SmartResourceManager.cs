/*
 * Looks up fixed display texts by key. The SmartAppID argument plays no part in the lookup, and an
 * unknown key is returned unchanged as the text.
 */
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage
{
    public enum SmartAppID
    {
        FenviNex
    }

    public static class SmartResourceManager
    {
        private static readonly Dictionary<string, string> _fenviNexStrings = new Dictionary<string, string>()
        {
            { "HW_TYPE", "MBWAY" },
            { "HW_MBWAY_EASYPAY", "Easypay" },
            { "HW_MBWAY_IFTHENPAY", "Ifthenpay" }
        };

        public static string Get(SmartAppID smartAppID, string key)
        {
            return _fenviNexStrings.TryGetValue(key, out string value) ? value : key;
        }
    }
}
