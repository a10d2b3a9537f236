using System;
using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Request object for Refund call
    /// </summary>
    public class Shift4RefundRequest
    {
        /// <summary>
        /// Gets or sets the DateTime value of refund request
        /// </summary>
        private string dateTimeValue;

        /// <summary>
        /// Gets or sets the Amount info
        /// </summary>
        private Shift4.Shift4Amount amountInfoValue;
        public string dateTime
        {
            get { return dateTimeValue; }
            set { dateTimeValue = value; }
        }
        public Shift4.Shift4Amount amount
        {
            get { return amountInfoValue; }
            set { amountInfoValue = value; }
        }

        /// <summary>
        /// Gets or sets the Sales clerk info
        /// </summary>
        private Shift4.Shift4Clerk clerkInfoValue;
        public Shift4.Shift4Clerk clerk
        {
            get { return clerkInfoValue; }
            set { clerkInfoValue = value; }
        }

        /// <summary>
        /// Gets or sets the Transaction info
        /// </summary>
        private Shift4.Shift4TransactionRequestInfo transactionInfoValue;
        public Shift4.Shift4TransactionRequestInfo transaction
        {
            get { return transactionInfoValue; }
            set { transactionInfoValue = value; }
        }

        /// <summary>
        /// Gets or sets the Card info
        /// </summary>
        private Shift4.Shift4CardRequest cardInfoValue;
        public Shift4.Shift4CardRequest card
        {
            get { return cardInfoValue; }
            set { cardInfoValue = value; }
        }

        /// <summary>
        /// Gets or sets the Device info
        /// </summary>
        private Shift4.Shift4Device deviceInfoValue;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Shift4.Shift4Device device
        {
            get { return deviceInfoValue; }
            set { deviceInfoValue = value; }
        }

        private int receiptColumnsValue = 29;
        public int receiptColumns
        {
            get { return receiptColumnsValue; }
            set { receiptColumnsValue = value; }
        }
    }
}
