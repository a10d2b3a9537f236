/*
 * Maps an authorisation response into typed objects for the amount, merchant, timing and return
 * status. It also carries the transaction ID, signature, form context, expiry and token and
 * payment-method lists. Every member is a plain get/set pair keyed by its JSON name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    public class AuthResponse
    {
        private Amount amount;
        private Merchant merchant;
        private string transactionID;
        private string transactionSignature;
        private string formContext;
        /// <summary>
        /// Expiry is a non-nullable DateTime, so a response without this field leaves
        /// DateTime.MinValue rather than null.
        /// </summary>
        private DateTime expiry;
        /// <summary>
        /// Tokens are typed as object, so Newtonsoft fills this with untyped JSON tokens that
        /// callers must inspect themselves.
        /// </summary>
        private List<object> tokenList;
        private List<string> paymentMethodList;
        private Execution execution;
        private ReturnStatus returnStatus;

        /// <summary>
        /// Reading Amount.Value returns the value rounded to two decimals, not the raw figure
        /// received.
        /// </summary>
        [JsonProperty("amount")]
        public Amount Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        /// <summary>
        /// When this is deserialized, the Merchant initialisers run first, creating a random
        /// merchantTransactionId and the channel "web". These survive unless the JSON supplies its
        /// own values.
        /// </summary>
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

        [JsonProperty("transactionSignature")]
        public string TransactionSignature
        {
            get { return transactionSignature; }
            set { transactionSignature = value; }
        }

        [JsonProperty("formContext")]
        public string FormContext
        {
            get { return formContext; }
            set { formContext = value; }
        }

        [JsonProperty("expiry")]
        public DateTime Expiry
        {
            get { return expiry; }
            set { expiry = value; }
        }

        [JsonProperty("tokenList")]
        public List<object> TokenList
        {
            get { return tokenList; }
            set { tokenList = value; }
        }

        [JsonProperty("paymentMethodList")]
        public List<string> PaymentMethodList
        {
            get { return paymentMethodList; }
            set { paymentMethodList = value; }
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
