/*
 * Carries two strings nested under Shift4CardResponse.securityCode; both properties store and
 * return their fields unchanged and stay null until assigned.
 */
namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4SecurityCode
    {
        private string _result;
        private string _valid;

        public Shift4SecurityCode()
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
    }
}
