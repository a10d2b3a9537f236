/*
 * Data holder for a Revolut payment or refund outcome, with snake_case property names and no
 * serializer attributes.
 */
namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Revolut
{
    public class RevolutTransactionResult
    {
        public string order_id { get; set; }
        public string payment_intent_id { get; set; }
        public string payment_id { get; set; }
        public string payment_state { get; set; }
        public string decline_reason { get; set; }
        public string terminal_id { get; set; }
        /// <summary>
        /// amount is the only numeric field; every other field is a string.
        /// </summary>
        public long amount { get; set; }
        public string currency { get; set; }
        public string reference { get; set; }
        public string payment_method_type { get; set; }
        public string card_brand { get; set; }
        public string card_last_four { get; set; }
        public string authorisation_code { get; set; }
        public string arn { get; set; }
        /// <summary>
        /// created_at stays a string, so any timestamp parsing is left to the caller.
        /// </summary>
        public string created_at { get; set; }       
        /// <summary>
        /// Refund fields sit next to the payment fields, so one type can describe either outcome.
        /// </summary>
        public string refund_order_id { get; set; }        
        public string refund_state { get; set; }
        
            
    }
}
