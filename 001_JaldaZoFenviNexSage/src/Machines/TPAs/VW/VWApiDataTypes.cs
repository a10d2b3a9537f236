/*
 * Plain property holders for a terminal payment API. They cover a token with its expiry, a POS
 * validation request and its reply, sale and refund requests, and a session reply. Most property
 * names are lower camel case; ExpireDate is the only exception.
 */
using System;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.VW
{
    public class VWToken
    {
        public string access_token { get; set; }
        public DateTime ExpireDate { get; set; }
    }

    public class VWValidatePOS
    {
        public string merchantId { get; set; }
    }

    public class VWValidatePOSReponse
    {
        public string terminalId { get; set; }
    }

    /// <summary>
    /// The same nested type is used by both the sale and the refund requests.
    /// </summary>
    public class VWSaleRequestISV
    {
        public int amount { get; set; }
        public string terminalMerchantId { get; set; }
    }

    public class VWSaleRequest
    {
        public string sessionId { get; set; }
        public string terminalId { get; set; }
        public string cashRegisterId { get; set; }
        public int amount { get; set; }
        public string currencyCode { get; set; }
        public string merchantReference { get; set; }
        public string customerTrns { get; set; }
        public int maxInstalments { get; set; }
        public int tipAmount { get; set; }
        public VWSaleRequestISV isvDetails { get; set; }
    }

    /// <summary>
    /// Has the sale request's fields minus instalments and tip, plus parentSessionId.
    /// </summary>
    public class VWSaleRefund
    {
        public string sessionId { get; set; }
        public string parentSessionId { get; set; }
        public string terminalId { get; set; }
        public string cashRegisterId { get; set; }
        public int amount { get; set; }
        public string currencyCode { get; set; }
        public string merchantReference { get; set; }
        public string customerTrns { get; set; }
        public VWSaleRequestISV isvDetails { get; set; }
    }

    public class VWPaymentOrderResponse
    {
    }

    public class VWSessionResponse
    {
        public string sessionId { get; set; }
        /// <summary>
        /// Nullable, so a reader has to handle null separately from false.
        /// </summary>
        public bool? success { get; set; }
        public string message { get; set; }
    }
}
