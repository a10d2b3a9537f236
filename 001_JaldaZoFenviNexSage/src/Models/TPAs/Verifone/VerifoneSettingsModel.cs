/*
 * Settings for the Verifone provider, adding a terminal IP address to the shared TPA settings,
 * with a local ConfigWorkstation whose identifier defaults to "1".
 */
using JaldaZo.FenviNex.Sage.Enums;

namespace JaldaZo.FenviNex.Sage.Models.TPAs.Verifone
{
    public class ConfigWorkstation
    {
        private string workstationID = "1";
        public ConfigWorkstation() { }
        public string WorkstationID
        {
            get { return workstationID; }
            set { workstationID = value; }
        }
    }

    public class VerifoneSettingsModel : TPAsSettingsModel
    {
        public const string _ipAddress = "";

        private string _terminalIpAddress = "";

        /// <summary>
        /// No explicit base call, but C# still runs the base constructor, so the instance gets its
        /// generated ID.
        /// </summary>
        public VerifoneSettingsModel() { }
        public string IpAddress
        {
            get { return _terminalIpAddress; }
            set { _terminalIpAddress = value; }
        }
    }
}
