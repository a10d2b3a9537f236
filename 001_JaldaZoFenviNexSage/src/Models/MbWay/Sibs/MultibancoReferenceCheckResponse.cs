/*
 * Maps the reply to a Multibanco reference check. It holds the merchant, transaction ID, amount,
 * payment type, status, method, reference details, timing and return status. Type, status and
 * method stay raw strings, so callers match them as text.
 */
using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    public class MultibancoReferenceCheckResponse
    {
        /// <summary>
        /// Built through Merchant's initialisers, so if the reply omits merchant fields, a random
        /// local merchantTransactionId and the channel "web" remain.
        /// </summary>
        private Merchant merchant;
        private string transactionID;
        /// <summary>
        /// Amount.Value reads rounded to two decimals, so 12.345 received reads back as 12.34.
        /// </summary>
        private Amount amount;
        private string paymentType;
        private string paymentStatus;
        /// <summary>
        /// Holds the reference details as a nested PaymentReference object.
        /// </summary>
        private PaymentReference paymentReference;        
        private string paymentMethod;
        /// <summary>
        /// Both timestamps inside are non-nullable and read as DateTime.MinValue when absent.
        /// </summary>
        private Execution execution;
        private ReturnStatus returnStatus;

        [JsonProperty("merchant")]
        public Merchant Merchant
        {
            get { return merchant; }
            set { merchant = value; }
        }

        [JsonProperty("transactionID")]
        public string TransactionID
        {
            get { return transactionID; }
            set { transactionID = value; }
        }

        [JsonProperty("amount")]
        public Amount Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        [JsonProperty("paymentType")]
        public string PaymentType
        {
            get { return paymentType; }
            set { paymentType = value; }
        }

        [JsonProperty("paymentStatus")]
        public string PaymentStatus
        {
            get { return paymentStatus; }
            set { paymentStatus = value; }
        }

        [JsonProperty("paymentReference")]
        public PaymentReference PaymentReference
        {
            get { return paymentReference; }
            set { paymentReference = value; }
        }

        [JsonProperty("paymentMethod")]
        public string PaymentMethod
        {
            get { return paymentMethod; }
            set { paymentMethod = value; }
        }

        [JsonProperty("execution")]
        public Execution Execution
        {
            get { return execution; }
            set { execution = value; }
        }

        [JsonProperty("returnStatus")]
        public ReturnStatus ReturnStatus
        {
            get { return returnStatus; }
            set { returnStatus = value; }
        }
    }
}
