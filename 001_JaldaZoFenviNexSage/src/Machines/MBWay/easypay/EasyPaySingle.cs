/*
 * Plain property holders for a single payment and its detail reply. The request carries the amount
 * in value as a double, unlike the int cent amounts used elsewhere in the module, along with an
 * optional capture that names an account.
 */
namespace JaldaZo.FenviNex.Sage.Machines.MBWay.easypay
{
    public class EasyPaySingle
    {
        public string type { get; set; }
        public string expiration_time { get; set; }
        public Customer customer { get; set; }
        public string currency { get; set; }
        public string key { get; set; }
        public double value { get; set; }
        public string method { get; set; }
        public Capture capture { get; set; }
    }

    public class Capture
    {
        public string transaction_key { get; set; }
        public string capture_date { get; set; }
        public Account account { get; set; }
        public string descriptive { get; set; }
    }

    public class Account
    {
        public string id { get; set; }
    }

    public class EasyPaySingleDetailResponse
    {
        public string payment_status { get; set; }
        public double value { get; set; }
    }
}
