using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Customer request model
    /// </summary>
    public class Shift4CustomerRequest
    {
        /// <summary>
        /// Gets or sets addressLine1 value
        /// </summary>
        private string addressLine1Value;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string addressLine1
        {
            get { return addressLine1Value; }
            set { addressLine1Value = value; }
        }

        /// <summary>
        /// Gets or sets postalCode value
        /// </summary>
        private string postalCodeValue;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string postalCode
        {
            get { return postalCodeValue; }
            set { postalCodeValue = value; }
        }
    }
}
