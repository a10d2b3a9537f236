/*
 * Builds the transaction body sent to the gateway: a local timestamp taken when the object is
 * created, a description, a mail-order flag, a payment type, an amount, the accepted payment
 * method codes and an optional nested PaymentReference. Property names in the JSON come from the
 * attributes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    /// <summary>
    /// Each instance gets its own new list of the three method codes, so editing one transaction's
    /// list leaves the others unchanged.
    /// </summary>
    public class Transaction
    {
        /// <summary>
        /// Transaction timestamp
        /// </summary>        
        [JsonProperty("transactionTimestamp")]
        public DateTime TransactionTimestamp { get; set; } = DateTime.Now;

        /// <summary>
        /// Brief description of the transaction
        /// </summary>        
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Flag to indicate if the transaction is Mail Order
        /// </summary>        
        [JsonProperty("moto")]
        public bool Moto { get; set; }

        /// <summary>
        /// MbWay
        /// </summary>        
        [JsonProperty("paymentType")]
        public string PaymentType { get; set; } = "MbWay";
        /// <summary>
        /// Amount of the transaction of the merchant requesting the payment reference
        /// </summary>        
        [JsonProperty("amount")]
        public Amount Amount { get; set; }
           
        /// <summary>
        /// MbWay
        /// </summary>        
        [JsonProperty("paymentMethod")]
        public List<string> PaymentMethod { get; set; } = new List<string>() { "TRF", "DD", "CC" };


        /// <summary>
        /// When this is left null, it is written as JSON null unless the serializer settings skip
        /// nulls.
        /// </summary>
        [JsonProperty("paymentReference")]
        public PaymentReference PaymentReference { get; set; }
    }
}
