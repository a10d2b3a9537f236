/*
 * Request body for a Shift4 pre-authorisation. Amount, clerk and transaction info are always
 * written. Card, device, apiOptions, tax and the optional transaction fields are dropped from the
 * JSON when null.
 */
using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4PreAuthRequest
    {
        public string dateTime { get; set; }
        public Shift4PreAuthAmount amount { get; set; }
        public Shift4Clerk clerk { get; set; }
        public Shift4PreAuthTransactionInfo transaction { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Shift4PreAuthCard card { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Shift4Device device { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string[] apiOptions { get; set; }
        /// <summary>
        /// receiptColumns defaults to 29 and, being an int, is always sent.
        /// </summary>
        public int receiptColumns { get; set; } = 29;
    }

    public class Shift4PreAuthAmount
    {
        /// <summary>
        /// total is a non-nullable decimal, so it is sent as 0 when unset, unlike tax.
        /// </summary>
        public decimal total { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? tax { get; set; }
    }

    /// <summary>
    /// present and token are each optional, so either can be sent alone.
    /// </summary>
    public class Shift4PreAuthCard
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string present { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Shift4CardToken token { get; set; }
    }

    public class Shift4PreAuthTransactionInfo
    {
        /// <summary>
        /// invoice has no null-handling attribute, so under default serializer settings a null
        /// invoice is written as null rather than omitted.
        /// </summary>
        public string invoice { get; set; }
        
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string vendorReference { get; set; }
       
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string authorizationCode { get; set; }
        
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Shift4Hotel hotel { get; set; }
    }
}
