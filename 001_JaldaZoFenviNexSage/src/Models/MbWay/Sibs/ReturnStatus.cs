/*
 * Holds the status code, short message and description that the gateway returns with a reply, each
 * mapped from its JSON field name.
 */
using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    public class ReturnStatus
    {
        //Status code
        [JsonProperty("statusCode")]
        public string StatusCode { get; set; }

        //Status message
        [JsonProperty("statusMsg")]
        public string StatusMsg { get; set; }

        //Status Description
        [JsonProperty("statusDescription")]
        public string StatusDescription { get; set; }
    }
}
