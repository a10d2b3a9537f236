/*
 * Wraps one string so a card response carries its token as a nested object; the string stays null
 * until set.
 */
namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4CardToken
    {
        private string _value;
        public Shift4CardToken()
        {
        }

        public string value
        {
            get => this._value;
            set => this._value = value;
        }
    }
}
