using System.Collections.Generic;
using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Revolut
{
    // === Common Types ===

    /// <summary>
    /// Error response from Revolut API.
    /// </summary>
    public class RevolutError
    {
        public object code { get; set; }
        public string message { get; set; }
        public long? timestamp { get; set; }
    }

    /// <summary>
    /// Merchant order data for tracking.
    /// </summary>
    public class RevolutMerchantOrderData
    {
        public string reference { get; set; }
    }

    /// <summary>
    /// Request to create an Order via POST /api/orders.
    /// </summary>
    public class RevolutOrderRequest
    {
        /// <summary>
        /// Amount in minor units (e.g. 100 = 1.00 EUR).
        /// Required.
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// Three-letter ISO 4217 currency code (e.g. "EUR").
        /// Required.
        /// </summary>
        public string currency { get; set; }

        /// <summary>
        /// How the order is paid.
        /// Required.
        /// </summary>
        public string channel { get; set; } = "card";

        /// <summary>
        /// How to complete the order.
        /// Required.
        /// </summary>
        public string capture_mode { get; set; } = "manual";

        /// <summary>
        /// How the order is fulfilled.
        /// Required.
        /// </summary>
        public string fulfilment_type { get; set; } = "pos";

        /// <summary>
        /// ID of the location performing operations with customers.
        /// Required.
        /// </summary>
        public string location_id { get; set; }

        public string expire_pending_after { get; set; } = "1H";

        /// <summary>
        /// Order description.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string description { get; set; }

        /// <summary>
        /// Data provided by the merchant: order reference.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RevolutMerchantOrderData merchant_order_data { get; set; }
    }

    /// <summary>
    /// Request to create a Refund via POST /api/orders/{order_id}/refund.
    /// </summary>
    public class RevolutRefundRequest
    {
        /// <summary>
        /// Amount in minor units (e.g. 100 = 1.00 EUR).
        /// Required.
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// Three-letter ISO 4217 currency code (e.g. "EUR").
        /// Required.
        /// </summary>
        public string currency { get; set; }

        /// <summary>
        /// Refund description.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string description { get; set; }

        /// <summary>
        /// Data provided by the merchant: order reference.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RevolutMerchantOrderData merchant_order_data { get; set; }
    }

    /// <summary>
    /// Represents a Revolut Order resource.
    /// </summary>
    public class RevolutOrder
    {
        public string id { get; set; }
        public string type { get; set; }

        /// <summary>
        /// Order state.
        /// </summary>
        public string state { get; set; }

        public long amount { get; set; }
        public string currency { get; set; }
        public string created_at { get; set; }
    }

    // === Payment Intent (Revolut X terminal) ===

    /// <summary>
    /// Request to create a Payment Intent on a Revolut X terminal.
    /// </summary>
    public class RevolutPaymentIntentRequest
    {
        /// <summary>
        /// Amount in minor units (e.g. 100 = 1.00 EUR).
        /// Required.
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// ID of the Revolut X terminal to handle the payment.
        /// Required.
        /// </summary>
        public string terminal_id { get; set; }
    }

    /// <summary>
    /// Represents a Revolut Payment Intent resource (Revolut X).
    /// </summary>
    public class RevolutPaymentIntent
    {
        public string id { get; set; }

        /// <summary>
        /// Payment intent state.
        /// </summary>
        public string state { get; set; }

        public string terminal_id { get; set; }
        public string order_id { get; set; }
        public string payment_id { get; set; }
        public long amount { get; set; }
        public string currency { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
    }

    // === Payment Types ===

    public class RevolutPaymentMethod
    {
        public string type { get; set; }
        public string card_brand { get; set; }
        public string funding { get; set; }
        public string card_last_four { get; set; }
        public string authorisation_code { get; set; }
        public string arn { get; set; }
    }

    public class RevolutPayment
    {
        public string id { get; set; }
        public string order_id { get; set; }

        /// <summary>
        /// Payment state.
        /// </summary>
        public string state { get; set; }

        public string decline_reason { get; set; }
        public string bank_message { get; set; }
        public long amount { get; set; }
        public string currency { get; set; }
        public string created_at { get; set; }
        public RevolutPaymentMethod payment_method { get; set; }
    }

    public class RevolutTerminal
    {
        public string id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string serial_number { get; set; }
        public int? battery_level { get; set; }
        public bool online { get; set; }
        public string last_online_at { get; set; }

        public override string ToString() =>
            !string.IsNullOrEmpty(name)
                ? (!string.IsNullOrEmpty(serial_number) ? $"{name} (SN: {serial_number})" : name)
                : !string.IsNullOrEmpty(serial_number) ? serial_number
                : !string.IsNullOrEmpty(name) ? name
                : id;
    }

    public class RevolutTerminalsResponse
    {
        public List<RevolutTerminal> terminals { get; set; }
    }

    public class RevolutLocation
    {
        public string id { get; set; }
        public string name { get; set; }
        public string type { get; set; }

        public override string ToString() => !string.IsNullOrEmpty(name) ? name : id;
    }
}
