/*
 * Describes the card in a transaction result as four string fields and two nested objects, a
 * Shift4SecurityCode and a Shift4CardToken. The properties store and return their private fields
 * unchanged, and nothing is parsed, checked or given a default.
 */
namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4CardResponse
    {
        private string _present;
        private string _type;
        private string _number;
        private string _entryMode;
        private Shift4SecurityCode _securityCode;
        private Shift4CardToken _token;

        public Shift4CardResponse()
        {
        }

        public string present
        {
            get => this._present;
            set => this._present = value;
        }

        public string type
        {
            get => this._type;
            set => this._type = value;
        }

        public string number
        {
            get => this._number;
            set => this._number = value;
        }

        public string entryMode
        {
            get => this._entryMode;
            set => this._entryMode = value;
        }

        /// <summary>
        /// Null unless set, so readers must check it before reading its result or valid fields.
        /// </summary>
        public Shift4SecurityCode securityCode
        {
            get => this._securityCode;
            set => this._securityCode = value;
        }

        /// <summary>
        /// Null unless set; the token text itself sits in Shift4CardToken.value.
        /// </summary>
        public Shift4CardToken token
        {
            get => this._token;
            set => this._token = value;
        }
    }
}
