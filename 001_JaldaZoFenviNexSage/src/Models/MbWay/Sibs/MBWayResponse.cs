/*
 * Maps a payment status reply: transaction ID, timing, a status string and a return status object.
 */
using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    public class MBWayResponse
    {
        private string transactionID;
        private Execution execution;
        /// <summary>
        /// The status arrives as a raw string, so callers compare it by text rather than through an
        /// enum.
        /// </summary>
        private string paymentStatus;
        private ReturnStatus returnStatus;

        [JsonProperty("transactionID")]
        public string TransactionID
        {
            get { return transactionID; }
            set { transactionID = value; }
        }

        [JsonProperty("execution")]
        public Execution Execution
        {
            get { return execution; }
            set { execution = value; }
        }

        [JsonProperty("paymentStatus")]
        public string PaymentStatus
        {
            get { return paymentStatus; }
            set { paymentStatus = value; }
        }

        [JsonProperty("returnStatus")]
        public ReturnStatus ReturnStatus
        {
            get { return returnStatus; }
            set { returnStatus = value; }
        }
    }
}
