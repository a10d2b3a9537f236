/*
 * Request body for PerformTransaction; CashFlow values are the character codes of '+' and '-', and
 * new requests default to Plus with an empty CustomData object.
 */
using Newtonsoft.Json.Linq;

namespace SmartAPI.Universal.SelfHost.Models
{
    public enum PerformTransactionRequestCashFlow
    {
        Plus = '+',
        Minus = '-'
    }
    public class PerformTransactionRequest
    {
        public string ProfileID { get; set; }
        public PerformTransactionRequestCashFlow CashFlow { get; set; } = PerformTransactionRequestCashFlow.Plus;
        public double TransactionAmount { get; set; }
        public JObject CustomData { get; set; } = new JObject();
        public string Printer { get; set; }
    }
}
