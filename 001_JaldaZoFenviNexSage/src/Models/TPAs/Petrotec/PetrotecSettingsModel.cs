/*
 * Settings for the Petrotec terminal provider, on top of the shared TPA settings: terminal and
 * local system addresses plus a flag for printing the receipt on the terminal. A local
 * ConfigWorkstation type holds a workstation identifier defaulting to "1".
 */
using JaldaZo.FenviNex.Sage.Enums;

namespace JaldaZo.FenviNex.Sage.Models.TPAs.Petrotec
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

    public class PetrotecSettingsModel : TPAsSettingsModel
    {
        /// <summary>
        /// Both address fields have no initializer and read as null until set.
        /// </summary>
        private string _terminalAddress;

        private string _localSystemAddress;

        private bool _printReceiptOnTPA = true;
        public PetrotecSettingsModel() : base() { }

        public string TerminalAddress
        {
            get { return _terminalAddress; }
            set { _terminalAddress = value; }
        }
        public string LocalSystemAddress
        {
            get { return _localSystemAddress; }
            set { _localSystemAddress = value; }
        }
        public bool PrintReceiptOnTPA
        {
            get { return _printReceiptOnTPA; }
            set { _printReceiptOnTPA = value; }
        }
    }
}
