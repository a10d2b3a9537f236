using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Card request model
    /// </summary>
    public class Shift4CardRequest
    {
        /// <summary>
        /// Gets or sets the present
        /// </summary>
        private string presentValue;
        public string present
        {
            get { return presentValue; }
            set { presentValue = value; }
        }

        /// <summary>
        /// Gets or sets the type
        /// </summary>
        private string typeValue;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string type
        {
            get { return typeValue; }
            set { typeValue = value; }
        }
    }
}
