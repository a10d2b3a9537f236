/*
 * Holds three strings that a transaction result carries under
 * Shift4TransactionResponseInfo.hostResponse. The properties copy values to and from their fields
 * unchanged, and nothing here interprets them, so each stays null when no value is assigned.
 */
namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4HostResponse
    {
        private string _reasonCode;
        private string _reasonDescription;
        private string _reattemptPermission;

        public Shift4HostResponse()
        {
        }

        public string reasonCode
        {
            get => this._reasonCode;
            set => this._reasonCode = value;
        }

        public string reasonDescription
        {
            get => this._reasonDescription;
            set => this._reasonDescription = value;
        }

        public string reattemptPermission
        {
            get => this._reattemptPermission;
            set => this._reattemptPermission = value;
        }
    }
}
