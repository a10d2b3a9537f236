/*
 * Holds one workstation's settings as plain read-write properties whose defaults come from field
 * initializers: an identifier looked up through StringDecoder, an empty default printer, and
 * active set to true.
 */
using App.Records;

namespace JaldaZo.FenviNex.Sage.Interfaces
{
    public class ConfigWorkstation
    {
        public ConfigWorkstation() { }

        /// <summary>
        /// This initializer runs each time an instance is constructed, so every new object calls
        /// StringDecoder.GetString again.
        /// </summary>
        private string _WorkstationID = StringDecoder.GetString(7306);
        public string WorkstationID
        {
            get { return _WorkstationID; }
            set { _WorkstationID = value; }
        }

        private string _PrinterDefault = "";
        public string PrinterDefault
        {
            get { return _PrinterDefault; }
            set { _PrinterDefault = value; }
        }

        private bool _Active = true;
        public bool Active
        {
            get { return _Active; }
            set { _Active = value; }
        }
    }
}
