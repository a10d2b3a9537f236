/*
 * Pairs a tender identifier with merchant and client ticket texts; the setters store values
 * unchanged, so both tickets stay null and TenderID stays 0 until assigned.
 */
using VelvaTo.Core.Models;

namespace JaldaZo.FenviNex.Sage.Models
{
    public class PrintTicket
    {
        private short _tenderId;
        private string _merchantTicket;
        private string _clientTicket;

        public short TenderID
        {
            get => _tenderId;
            set { _tenderId = value; }
        }
        public string MerchantTicket
        {
            get => _merchantTicket;
            set { _merchantTicket = value; }
        }
        public string ClientTicket
        {
            get => _clientTicket;
            set { _clientTicket = value; }
        }
    }
}
