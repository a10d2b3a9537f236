/*
 * Request body carrying only the customer phone number as JSON.
 */
using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    public class MBWayRequest
    {
        private string customerPhone;

        [JsonProperty("customerPhone")]
        public string CustomerPhone
        {
            get { return customerPhone; }
            set { customerPhone = value; }
        }
    }
}
