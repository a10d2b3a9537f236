/*
 * Holds four string values from an address check, reached from a transaction result through
 * Shift4TransactionResponseInfo.avs. Each property stores and returns its field unchanged, with no
 * parsing or validation.
 */
namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4Avs
    {
        private string _result;
        private string _valid;
        private string _postalCodeVerified;
        private string _streetVerified;

        /// <summary>
        /// Leaves every field null; values arrive only through the setters.
        /// </summary>
        public Shift4Avs()
        {
        }

        public string result
        {
            get => this._result;
            set => this._result = value;
        }

        public string valid
        {
            get => this._valid;
            set => this._valid = value;
        }

        public string postalCodeVerified
        {
            get => this._postalCodeVerified;
            set => this._postalCodeVerified = value;
        }

        public string streetVerified
        {
            get => this._streetVerified;
            set => this._streetVerified = value;
        }
    }
}
