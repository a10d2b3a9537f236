/*
 * Identifies the merchant side of a transaction by terminal, channel and merchant transaction ID.
 * The last two have defaults set at construction.
 */
using Newtonsoft.Json;
using System;

namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    public class Merchant
    {
        private int terminalId;
        /// <summary>
        /// Defaults to "web" unless set or supplied in JSON.
        /// </summary>
        private string channel = "web";
        /// <summary>
        /// Each instance gets "jaldazo" plus the first seven characters of a new GUID string. For
        /// example, a GUID starting "3f2a9c1e" gives "jaldazo3f2a9c1". Only seven hex characters
        /// vary, so separate instances can collide.
        /// </summary>
        private string merchantTransactionId = $"jaldazo{Guid.NewGuid().ToString().Substring(0, 7)}";

        [JsonProperty("terminalId")]
        public int TerminalId
        {
            get { return terminalId; }
            set { terminalId = value; }
        }

        [JsonProperty("channel")]
        public string Channel
        {
            get { return channel; }
            set { channel = value; }
        }

        [JsonProperty("merchantTransactionId")]
        public string MerchantTransactionId
        {
            get { return merchantTransactionId; }
            set { merchantTransactionId = value; }
        }
    }
}
