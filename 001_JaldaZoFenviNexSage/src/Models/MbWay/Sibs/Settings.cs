/*
 * Holds gateway settings: endpoint URLs built from one host, workstation, client, terminal and
 * entity identifiers, a bearer token with its BearerTokenEncripted flag, and timing values in
 * milliseconds.
 */
namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    public class Settings
    {
        /// <summary>
        /// Each endpoint default is this host plus a path, so changing the constant moves all four
        /// defaults together, while setting a property replaces its whole URL.
        /// </summary>
        public const string _Endpoint = "https://api.qly.sibspayments.com";
        public string Endpoint { get; set; } = _Endpoint + "/pg/v1/timeout";
        public string EndpointAuth { get; set; } = _Endpoint + "/secrets/v2/auth/updateAccessToken";
        public string EndpointMBWay { get; set; } = _Endpoint + "/api/digitalInterface/v1/generateMBPaymentReferences";
        public string EndpointMBWayCheck { get; set; } = _Endpoint + "/api/v2/getMBRequest";


        /// <summary>
        /// WorkstationID
        /// </summary>
        public int WorkstationID { get; set; }


        /// <summary>
        /// Service Provider
        /// </summary>
        public string ClientID { get; set; }
        
        
        /// <summary>
        /// Terminal
        /// </summary>
        public int TerminalID { get; set; }

        
        /// <summary>
        /// Entity
        /// </summary>
        public string Entity { get; set; }

      
        /// <summary>
        /// BearerToken.
        /// </summary>
        public string BearerToken { get; set; }

      
        /// <summary>
        /// BearerToken is encripted?.
        /// </summary>
        public bool BearerTokenEncripted { get; set; } = false;
        
       
        /// <summary>
        /// 120 * 1000 gives 120000 ms, which is two minutes.
        /// </summary>
        public int TimeOut { get; set; } = 120 * 1000;

      
        /// <summary>
        /// 5 * 1000 gives 5000 ms between status checks.
        /// </summary>
        public int TimeSleepBetweenPaymentChecks { get; set; } = 5 * 1000;


        /// <summary>
        /// 5 * 60 * 1000 gives 300000 ms, which is five minutes.
        /// </summary>
        public int TimeSleepBetweenPaymentChecksMax { get; set; } = 5 * 60 * 1000;
    }
}
