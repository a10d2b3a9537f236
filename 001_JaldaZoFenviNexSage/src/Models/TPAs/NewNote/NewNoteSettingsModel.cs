/*
 * Defines the NewNote terminal settings on top of the shared TPA settings: address and port,
 * receipt printing on the terminal with a width taken from the integration library's enum, and a
 * supervisor-card flag. A local ConfigWorkstation type holds a workstation identifier that starts
 * as "1".
 */
using NewNoteSPRemotePurchaseTerminalIntegration.Lib.Enums;
using JaldaZo.FenviNex.Sage.Enums;

namespace JaldaZo.FenviNex.Sage.Models.TPAs.NewNote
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

    public class NewNoteSettingsModel : TPAsSettingsModel
    {
        /// <summary>
        /// No default, so IpAddress reads as null until assigned, unlike Port which starts at
        /// 15200.
        /// </summary>
        private string _ipAddress;

        private bool _useSupervisorCard;

        private int _port = 15200;

        private bool _printReceiptOnTPA = true;

        private ReceiptWidth _receiptWidth        = ReceiptWidth._20_WIDE;

        /// <summary>
        /// The base constructor gives each new instance a fresh GUID string ID.
        /// </summary>
        public NewNoteSettingsModel() : base()
        {
        }

        public string IpAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }
        // PrintReceiptOnTPA: (Optional, default true) Value indicating if the TPA should print the receipt.
        public bool PrintReceiptOnTPA
        {
            get { return _printReceiptOnTPA; }
            set { _printReceiptOnTPA = value; }
        }
        // UseSupervisorCard: (Optional, default false) 
        public bool UseSupervisorCard
        {
            get { return _useSupervisorCard; }
            set { _useSupervisorCard = value; }
        }

        public ReceiptWidth ReceiptWidth
        {
            get { return _receiptWidth; }
            set { _receiptWidth = value; }
        }
    }
}
