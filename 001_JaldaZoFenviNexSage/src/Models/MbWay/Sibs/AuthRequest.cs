/*
 * Bundles merchant, customer and transaction objects into one request body under lowercase JSON
 * keys. All three stay null until assigned.
 */
using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    public class AuthRequest
    {
        private Merchant merchant;
        private Customer customer;
        private Transaction transaction;

        [JsonProperty("merchant")]
        public Merchant Merchant
        {
            get { return merchant; }
            set { merchant = value; }
        }

        [JsonProperty("customer")]
        public Customer Customer
        {
            get { return customer; }
            set { customer = value; }
        }

        [JsonProperty("transaction")]
        public Transaction Transaction
        {
            get { return transaction; }
            set { transaction = value; }
        }
    }
}
