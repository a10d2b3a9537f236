/*
 * Mutable internal record holding a callback's order, redirect, fraud-status and payment-method
 * strings behind pass-through properties; every value starts null and nothing is validated.
 */
namespace App.Records
{
    internal class KlarnaCallback
    {
        private string _order_id;
        private string _redirect_url;
        private string _fraud_status;
        private string _authorized_payment_method;

        public string order_id { get => _order_id; set => _order_id = value; }
        public string redirect_url { get => _redirect_url; set => _redirect_url = value; }
        public string fraud_status { get => _fraud_status; set => _fraud_status = value; }
        public string authorized_payment_method { get => _authorized_payment_method; set => _authorized_payment_method = value; }
    }
}
