/*
 * Data classes for an easypay JSON response: a status, a list of messages, an id, the payment
 * method used and the customer. The lowercase property names match the JSON keys directly.
 */
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Machines.MBWay.easypay
{
    public class Method
    {
        public string type { get; set; }
        public string status { get; set; }
        public string alias { get; set; }
    }

    public class EasyPaySingleResponse
    {
        public string status { get; set; }
        public List<string> message { get; set; }
        public string id { get; set; }
        public Method method { get; set; }
        public Customer customer { get; set; }
    }

    public class Customer
    {
        public string id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        /// <summary>
        /// Holds the phone prefix separately from the phone number.
        /// </summary>
        public string phone_indicative { get; set; }
        public string fiscal_number { get; set; }
        public string key { get; set; }
        public string language { get; set; }
    }
}
