/*
 * Models a payment reference sent to and received from the gateway as JSON: its validity window,
 * amount bounds, owning and paying entities, the reference string and its status. Code reads the
 * status as a nullable enum, while a private string property carries it through JSON.
 */
using Newtonsoft.Json;
using System;

namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    public class PaymentReference
    {
        /// <summary>
        /// Initial Datetime of the reference
        /// </summary>        
        [JsonProperty("initialDatetime")]
        public DateTime InitialDatetime { get; set; } = DateTime.Now;

        /// <summary>
        /// Final Datetime of the reference
        /// Indicates the limit of time for payment
        /// </summary>        
        [JsonProperty("finalDatetime")]
        public DateTime FinalDatetime { get; set; }

        /// <summary>
        /// Maximum amount in which the payment reference isvalid
        /// </summary>        
        [JsonProperty("maxAmount")]
        public Amount MaxAmount { get; set; }

        /// <summary>
        /// Minimum amount in which the payment reference is valid
        /// </summary>        
        [JsonProperty("minAmount")]
        public Amount MinAmount { get; set; }

        /// <summary>
        /// Entity that owns the payment reference
        /// </summary>        
        [JsonProperty("entity")]
        public string Entity { get; set; }

        /// <summary>
        /// Amount of the transaction of the merchant requesting the payment reference
        /// </summary>        
        [JsonProperty("amount")]
        public Amount Amount { get; set; }
        
        /// <summary>
        /// Payment entity of the payment reference
        /// </summary>        
        [JsonProperty("paymentEntity")]
        public string PaymentEntity { get; set; }

        /// <summary>
        /// Payment reference
        /// </summary>        
        [JsonProperty("reference")]
        public string Reference { get; set; }

        /// <summary>
        /// Newtonsoft.Json reads and writes this private property because it carries the attribute,
        /// so "status" in JSON always passes through here.
        /// </summary>
        [JsonProperty("status")]
        private string _Status { 
            get {
                // A missing status is written as JSON null, and a set one as its enum member name.
                return Status == null ? null : Status.ToString(); 
            } 
            set { 
                PaymentStatus status;
                // Text that matches no member name, including null, sets Status to null instead of
                // throwing; numeric strings are also accepted by Enum.TryParse.
                if (Enum.TryParse<PaymentStatus>(value, out status)) {
                    Status = status;
                }
                else {
                    Status = null;
                }
            }
        }

        /// <summary>
        /// Keeping the enum out of JSON leaves "status" to the string property alone.
        /// </summary>
        [JsonIgnore]
        public PaymentStatus? Status { get; set; } = null;
    }
}
