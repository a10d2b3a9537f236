/*
 * Groups the transaction-level strings of a result with two nested objects, a Shift4Avs and a
 * Shift4HostResponse. It is reached through Shift4TransactionResult.transaction, and each property
 * stores and returns its field without parsing.
 */
namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4TransactionResponseInfo
    {
        private string _invoice;
        private string _originalInvoice;
        private string _responseCode;
        private string _authorizationCode;
        private string _retrievalReference;
        private string _saleFlag;
        private Shift4Avs _avs;
        private Shift4HostResponse _hostResponse;

        public Shift4TransactionResponseInfo()
        {
        }

        public string invoice
        {
            get => this._invoice;
            set => this._invoice = value;
        }

        /// <summary>
        /// Stored as its own string beside invoice; nothing here links or compares the two values.
        /// </summary>
        public string originalInvoice
        {
            get => this._originalInvoice;
            set => this._originalInvoice = value;
        }

        public string responseCode
        {
            get => this._responseCode;
            set => this._responseCode = value;
        }

        public string authorizationCode
        {
            get => this._authorizationCode;
            set => this._authorizationCode = value;
        }

        public string retrievalReference
        {
            get => this._retrievalReference;
            set => this._retrievalReference = value;
        }

        /// <summary>
        /// Typed as a string rather than a bool, so any text that arrives is stored unchanged.
        /// </summary>
        public string saleFlag
        {
            get => this._saleFlag;
            set => this._saleFlag = value;
        }

        /// <summary>
        /// Null unless set, like hostResponse below, so check both before reading their fields.
        /// </summary>
        public Shift4Avs avs
        {
            get => this._avs;
            set => this._avs = value;
        }

        public Shift4HostResponse hostResponse
        {
            get => this._hostResponse;
            set => this._hostResponse = value;
        }
    }
}
