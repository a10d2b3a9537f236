/*
 * Hotel data carried on a Shift4 pre-authorisation transaction; every Shift4Hotel property is left
 * out of the JSON when null, so unset fields are absent rather than null.
 */
using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4Hotel
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string arrivalDateTime { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string departureDateTime { get; set; }
       
        /// <summary>
        /// Nullable ints let the charge type and special code be omitted entirely.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? primaryChargeType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? specialCode { get; set; }
        
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Shift4HotelAdditionalCharges additionalCharges { get; set; }
    }

    /// <summary>
    /// Each charge category is a string preset to "0.00" with no null handling, so a new instance
    /// sends every category as zero.
    /// </summary>
    public class Shift4HotelAdditionalCharges
    {
        public string giftShop { get; set; } = "0.00";
        public string laundry { get; set; } = "0.00";
        public string miniBar { get; set; } = "0.00";
        public string other { get; set; } = "0.00";
        public string restaurant { get; set; } = "0.00";
        public string telephone { get; set; } = "0.00";
    }
}
