/*
 * Holds four order fields as strings, named in snake_case so Newtonsoft.Json can match JSON keys
 * by name without attributes.
 */
using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Models
{
    class KlarnaOrderResponseModel
    {
        public string order_id { get; set; }
        public string redirect_url { get; set; }
        public string fraud_status { get; set; }
        public string authorized_payment_method { get; set; }
    }
}
