using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Transaction info model
    /// </summary>
    public class Shift4TransactionRequestInfo
    {
        /// <summary>
        /// Gets or sets the invoice
        /// </summary>
        private string invoiceValue;
        public string invoice
        {
            get { return invoiceValue; }
            set { invoiceValue = value; }
        }

        /// <summary>
        /// Gets or sets the orginal invoice
        /// </summary>
        private string originalInvoiceValue;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string originalInvoice
        {
            get { return originalInvoiceValue; }
            set { originalInvoiceValue = value; }
        }

        /// <summary>
        /// Gets or sets the vendor reference
        /// </summary>
        private string vendorReferenceValue;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string vendorReference
        {
            get { return vendorReferenceValue; }
            set { vendorReferenceValue = value; }
        }

        /// <summary>
        /// Gets or sets the card on file
        /// </summary>
        private Shift4CardOnFile cardOnFileValue;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Shift4CardOnFile cardOnFile
        {
            get { return cardOnFileValue; }
            set { cardOnFileValue = value; }
        }
    }
}
