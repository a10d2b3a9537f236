/*
 * Settings for the VerifoneSibs provider on top of the shared TPA settings: terminal IP address
 * and port, receipt printing on the terminal, and a supervisor-card flag. A local
 * ConfigWorkstation holds a workstation identifier defaulting to "1". Its constructor reverses the
 * inherited ticket order.
 */
using JaldaZo.FenviNex.Sage.Enums;

namespace JaldaZo.FenviNex.Sage.Models.TPAs.VerifoneSibs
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

    public class VerifoneSibsSettingsModel : TPAsSettingsModel
    {
        /// <summary>
        /// No initializer, so IpAddress reads as null until set.
        /// </summary>
        private string _ipAddress;

        private bool _useSupervisorCard;

        private int _port = 5005;

        private bool _printReceiptOnTPA = true;

        public VerifoneSibsSettingsModel() : base()
        {
            // Assigned after the base constructor and field initializers, so this new array
            // replaces the default Merchant-then-Client order and PrintTicketOrder lists Client
            // first.
            PrintTicketOrder = new Enums.Enums.TicketKind[] {   Enums.Enums.TicketKind.Client,
                                                                Enums.Enums.TicketKind.Merchant
                                                            };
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
    }
}
