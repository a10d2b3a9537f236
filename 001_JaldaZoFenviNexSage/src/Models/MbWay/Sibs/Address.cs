/*
 * Maps a postal address to a JSON object whose five string fields use lowercase property names.
 */
using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    public class Address
    {
        private string street1;
        private string street2;
        private string postcode;
        private string country;
        /// <summary>
        /// City alone starts as an empty string while the other fields start null. Under default
        /// Newtonsoft settings, a fresh Address therefore writes "city": "" but null for the rest.
        /// </summary>
        private string city = string.Empty;

        [JsonProperty("street1")]
        public string Street1
        {
            get { return street1; }
            set { street1 = value; }
        }

        [JsonProperty("street2")]
        public string Street2
        {
            get { return street2; }
            set { street2 = value; }
        }

        [JsonProperty("city")]
        public string City
        {
            get { return city; }
            set { city = value; }
        }

        [JsonProperty("postcode")]
        public string Postcode
        {
            get { return postcode; }
            set { postcode = value; }
        }

        [JsonProperty("country")]
        public string Country
        {
            get { return country; }
            set { country = value; }
        }
    }
}
