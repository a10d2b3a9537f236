/*
 * Adapts a remote checkout and order-management HTTP API to the IPaymentGateway contract, using
 * Basic authentication built from an account ID and an API key. RequestPayment creates an order
 * through CreatePayment, reads the returned order URI back through ReadPaymentRequest, and packs
 * both results into a PaymentResponseModel. Release posts to a release-remainder endpoint,
 * GetStatusSession reads an order URI, and DeleteSession deletes an order. Each call builds and
 * disposes its own HttpClient, sets the static ServicePointManager flags first, and most calls
 * block on async work with .Result. Progress and errors go to SyncLogsUtility with the
 * constructor's offline flag.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using App.Records;
using JaldaZo.FenviNex.Sage.Utilities;
using JaldaZo.FenviNex.Sage.Models;
using VelvaTo.Core.Interfaces;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net;

namespace JaldaZo.FenviNex.Sage.Machines.APPs.Klarna
{
    /// <summary>
    /// Holds no per-request state: apart from the log context, every value a call needs comes in as
    /// a parameter. The hardware properties below return fixed strings.
    /// </summary>
    public class APPKlarna : IPaymentGateway
    {
        #region Propriedades
        /// <summary>
        /// Passed to every SyncLogsUtility this class creates, so all log entries share one app
        /// context.
        /// </summary>
        private readonly ISmartApp _smartApp;
        private string _Result_URL;
        /// <summary>
        /// Set once in the constructor and passed as the last argument of every AddLog call.
        /// </summary>
        private bool _Offline;
        #endregion
        #region Properties

        /// <summary>
        /// Returns the same text as HardwareBrand, so the ID and the brand cannot differ.
        /// </summary>
        public string HardwareID
        {
            get
            {
                return HardwareBrand;
            }
        }

        public string HardwareType
        {
            get
            {
                return "Mobile Payments";
            }
        }

        public string HardwareBrand
        {
            get
            {
                return "Klarna";
            }
        }

        public string HardwareModel
        {
            get
            {
                return "Mobile App";
            }
        }

        /// <summary>
        /// Read from the project's embedded resources on each access.
        /// </summary>
        public System.Drawing.Bitmap HardwareLogo
        {
            get
            {
                return Properties.Resources.klarna_logo;
            }
        }

        #endregion
        public APPKlarna(ISmartApp smartApp, bool offline)
        {
            _smartApp = smartApp;
            this.Offline = offline;
        }
        private string Result_URL { get => _Result_URL; set => _Result_URL = value; }
        private bool Offline { get => _Offline; set => _Offline = value; }

        #region Methods private
        /// <summary>
        /// Posts DataPayment as JSON to url + path and returns whether the status code was a
        /// success. On success, the body's fraud_status goes into both requestID and code, and
        /// order_uri goes into requestURL. On failure, the body's error_messages goes into code,
        /// and the status code name (for example "BadRequest" for 400) goes into both requestID and
        /// requestURL.
        /// </summary>
        private bool CreatePayment(string url, string path, string username, string password, string requestOrderID, bool isTest, string DataPayment, out string requestID, out string code, out string requestURL) 
        {
            var req = new HttpClient();
            try
            {

              // These are static settings, so each call changes them for the whole process before
              // it sends its request.
              ServicePointManager.Expect100Continue = true;
              ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
              // The header value is the Base64 of "username:password" in ASCII; for example "a:b"
              // becomes "YTpi".
              var encoding = Convert.ToBase64String(Encoding.ASCII.GetBytes(username + ":" + password));
              req.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encoding);
              StringContent content = new StringContent(DataPayment, Encoding.UTF8, "application/json");

              // A test call ignores the caller's url and appends path to the fixed host.
              if(isTest)
              {
                url = "https://www.klarnacheckout.com";
              }
              var payment_url = url + path;

              // Task.Run followed by .Result blocks the calling thread until the response is read.
              // Any exception inside reaches the caller wrapped in an AggregateException, and the
              // finally block still disposes the client.
              var result = Task.Run(async () =>
              {
                  var result = await req.PostAsync(payment_url, content);
                  var message = string.Empty;
                  var status = string.Empty;
                  var URL = string.Empty;
                  if (result.IsSuccessStatusCode)
                  {
                      var response = await result.Content.ReadAsStringAsync();
                      var jsondataResult = JObject.Parse(response);

                      // Both message and status take fraud_status. The null-conditional yields
                      // null when the field is absent rather than throwing.
                      message = jsondataResult["fraud_status"]?.ToString();
                      status = jsondataResult["fraud_status"]?.ToString();
                      URL = jsondataResult["order_uri"]?.ToString();
                      return (true, message, status, URL);

                  }
                  else
                  {
                      var response = await result.Content.ReadAsStringAsync();
                      // The error body is parsed as JSON, so a non-JSON error body makes
                      // JObject.Parse throw instead of returning false.
                      status = JObject.Parse(response)["error_messages"]?.ToString();

                      message = result.StatusCode.ToString();
                      URL = result.StatusCode.ToString();
                      return (false, message, status, URL);
                  }
              }).Result;

              // Tuple order is (success, message, status, URL). The message goes to requestID, the
              // status to code and the URL to requestURL.
              requestID = result.Item2;
              code = result.Item3;
              requestURL = result.Item4;
              return result.Item1;

            }
            finally
            {
                if(req != null)
                req.Dispose();
            }



        }
        /// <summary>
        /// Sends an authenticated GET to the given URL and returns the body's "status" field
        /// through SessionID. A non-success status gives false and a null SessionID.
        /// </summary>
        private bool ReadPaymentRequest(string url, string username, string password, string reference, bool isTest, out string SessionID)
        {
            var req = new System.Net.Http.HttpClient();
            try
            {
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var encoding = Convert.ToBase64String(Encoding.ASCII.GetBytes(username + ":" + password));
                req.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encoding);

                var result = Task.Run<(bool, string)>(async () =>
                {
                    // A null url becomes an empty string before the request is sent.
                    var result = await req.GetAsync(url ?? "");
                    var sessionID = string.Empty;
                    if (result.IsSuccessStatusCode)
                    {
                        var response = await result.Content.ReadAsStringAsync();
                        sessionID = JObject.Parse(response)["status"].ToString();
                        return (true, sessionID);
                    }
                    return (false, null);
                }).Result;

                if (result.Item1)
                {
                    SessionID = result.Item2;

                    return true;
                }
                else
                {
                    SessionID = null;


                    return false;
                }
            }
            finally
            {
                if (req != null)
                    req.Dispose();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sends DELETE to {url}/checkout/v3/orders/{sessionID}. It returns an empty string when
        /// the status is a success, the raw response body when it is not, and an empty string again
        /// when an exception is caught, after logging its message.
        /// </summary>
        public async Task<string> DeleteSession(string url, string username, string password, string sessionID, bool isTest)
        {
            // The using declaration disposes the client when the method ends, which happens after
            // the awaited DELETE completes.
            using var req = new HttpClient();
                try
                {
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    var encoding = Convert.ToBase64String(Encoding.ASCII.GetBytes(username + ":" + password));
                    req.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encoding);

                    if(isTest)
                    {
                      url = "https://www.klarnacheckout.com";
                    }

                    var payment_url = $"{url}/checkout/v3/orders/{sessionID}";

                    var result = await req.DeleteAsync(payment_url);

                // Logged for every completed request, before the status code is checked.
                new SyncLogsUtility(_smartApp).AddLog(
                    HardwareModel,
                    HardwareBrand,
                    SyncLogsUtility.GetCurrentMethod(),
                    $"Pagamento Prosseguir",
                    Offline);


                if (result.IsSuccessStatusCode)
                    {

                    new SyncLogsUtility(_smartApp).AddLog(
                    HardwareModel,
                        HardwareBrand,
                        SyncLogsUtility.GetCurrentMethod(),
                        $"Pagamento Prosseguir 2 " + result.Content.ToString(),
                        Offline);

                    return $"";
                    }
                else
                    {
                    // The non-success body is both logged and returned, so the caller receives the
                    // service's error text.
                    var response = await result.Content.ReadAsStringAsync();

                    new SyncLogsUtility(_smartApp).AddLog(
                         HardwareModel,
                         HardwareBrand,
                         SyncLogsUtility.GetCurrentMethod(),
                         $"Error: " + response,
                         Offline);

                    return response;

                }

                }
                catch(Exception ex)
                {

                    new SyncLogsUtility(_smartApp).AddLog(
                        HardwareModel,
                        HardwareBrand,
                        SyncLogsUtility.GetCurrentMethod(),
                        ex.Message,
                        Offline);

                    return "";
                }
                

            
        }

        /// <summary>
        /// Uses accountID as the Basic user and apiKey as the password, and passes
        /// receiverAccountID as the order reference. After a successful create, it reads the order
        /// URI back and returns Code = fraud_status, CodeDescription = the status read back, and
        /// Request_URL = order URI.
        /// </summary>
        public PaymentResponseModel RequestPayment(string url, string apiKey, string accountID, string receiverAccountID, bool isTest, string DataPayment)
        {
            var requestID = string.Empty;
            var code = string.Empty;
            var requestURL = string.Empty;
            if (this.CreatePayment(url,
                "/checkout/v3/orders",
                accountID,
                apiKey,
                receiverAccountID,
                isTest,
                DataPayment,
                out requestID,
                out code,
            out requestURL))
            {
                new SyncLogsUtility(_smartApp).AddLog(
                    HardwareModel,
                    HardwareBrand,
                    SyncLogsUtility.GetCurrentMethod(),
                    $"Pagamento Autorização Sucesso",
                    Offline);

                // The boolean from ReadPaymentRequest is discarded. If the read fails, sessionID
                // is null and CodeDescription ends up null.
                var paymentResult = Task.Run(async () =>
                {
                    var sessionID = string.Empty;
                    this.ReadPaymentRequest(requestURL, accountID, apiKey, receiverAccountID, isTest, out sessionID);

                    return (true, requestID, code, sessionID);
                }).Result;

                // Success is true whenever creation succeeded, whatever the read-back returned.
                var paymentResponse = new PaymentResponseModel()
                {
                    Code = code,
                    CodeDescription = paymentResult.Item4,
                    Request_URL = requestURL,
                    Success = true
                };

                new SyncLogsUtility(_smartApp).AddLog(
                    HardwareModel,
                    HardwareBrand,
                    SyncLogsUtility.GetCurrentMethod(),
                    $"Pagamento Concluído",
                    Offline);

                return paymentResponse;
            }



            // When creation fails, a fresh model is returned with no properties set here. The
            // error details CreatePayment produced are not copied into it.
            return new PaymentResponseModel();
        }

        /// <summary>
        /// Posts DataPayment to {url}/ordermanagement/v1/orders/{orderID}/release-remainder. On
        /// success, Code and CodeDescription both hold the status name (for example "OK" or
        /// "NoContent") and Request_URL holds the Location header or null. On failure, fields come
        /// from the error JSON. Any exception gives Code "-1" with the exception message.
        /// </summary>
        public PaymentResponseModel Release(string url, string apiKey, string accountID, string receiverAccountID, bool isTest, string orderID, string DataPayment)
        {
            var paymentResponseModel = new PaymentResponseModel();

            if (isTest)
            {
                url = "https://www.klarnacheckout.com";
            }

            // Built from the possibly replaced url's credentials before the client exists. The
            // order does not matter because the header is assigned after construction.
            var encoding = Convert.ToBase64String(Encoding.ASCII.GetBytes(accountID + ":" + apiKey));

            using var req = new HttpClient();
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            req.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encoding);
            StringContent content = new StringContent(DataPayment, Encoding.UTF8, "application/json");

            string releaseURL = string.Concat(url, "/ordermanagement/v1/orders/", orderID, "/release-remainder");
            try
            {
                // .Result blocks until the response arrives; transport failures surface here and
                // land in the catch below.
                HttpResponseMessage response = req.PostAsync(releaseURL, content).Result;

                new SyncLogsUtility(_smartApp).AddLog(
                    HardwareModel,
                    HardwareBrand,
                    SyncLogsUtility.GetCurrentMethod(),
                    $"Released {DataPayment}",
                    Offline);


                if (response.IsSuccessStatusCode)
                {
                    paymentResponseModel.Code = response.StatusCode.ToString();
                    paymentResponseModel.CodeDescription = response.StatusCode.ToString();

                    paymentResponseModel.Request_URL = response.Headers.Location?.ToString();
                    paymentResponseModel.Success = true;

                    new SyncLogsUtility(_smartApp).AddLog(
                    HardwareModel,
                        HardwareBrand,
                        SyncLogsUtility.GetCurrentMethod(),
                        $"Success",
                        Offline);

                }
                else
                {
                    // Parsing an error body that is not JSON throws, and the catch then reports
                    // Code "-1".
                    var jResponse = JObject.Parse(response.Content.ReadAsStringAsync().Result);

                    paymentResponseModel.Code = jResponse["error_code"]?.ToString();
                    // Messages are joined with " ; ", so ["a","b"] becomes "a ; b". If
                    // error_messages is absent, string.Join receives null and throws, which also
                    // ends in the catch.
                    paymentResponseModel.CodeDescription = string.Join(" ; ", jResponse["error_messages"]?.Select(c => c.ToString()));
                    // Request_URL carries the correlation ID here rather than a URL, for matching
                    // against the service's records.
                    paymentResponseModel.Request_URL = jResponse["correlation_id"]?.ToString();
                    paymentResponseModel.Success = false;


                    new SyncLogsUtility(_smartApp).AddLog(
                          HardwareModel,
                          HardwareBrand,
                          SyncLogsUtility.GetCurrentMethod(),
                          $"Error Message: {response.StatusCode}; {paymentResponseModel.CodeDescription };",
                          Offline);

                    Console.WriteLine($"Error Message: {response.StatusCode}; {paymentResponseModel.CodeDescription }; ");
                }


            }
            catch (Exception ex)
            {

                // Request_URL is left unset on this path; only Code, CodeDescription and Success
                // are filled.
                paymentResponseModel.Code = "-1";
                paymentResponseModel.CodeDescription = ex.Message;
                paymentResponseModel.Success = false;

                new SyncLogsUtility(_smartApp).AddLog(
                HardwareModel,
                HardwareBrand,
                SyncLogsUtility.GetCurrentMethod(),
                $"Error",
                Offline);
                Console.WriteLine("Error: " + ex.Message);
            }

            return paymentResponseModel;
        }

        public bool GetStatusSession(string url, string username, string password, string sessionID, bool isTest, out string Order_ID, out string Status)
        {
            Status = string.Empty;

            Order_ID = string.Empty;
                    using var req = new HttpClient();

                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    var encoding = Convert.ToBase64String(Encoding.ASCII.GetBytes(username + ":" + password));
                    req.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encoding);

                   // The lambda runs on the thread pool while the caller blocks on .Result, so the
                   // out parameters are assigned only after it finishes.
                   var result = Task.Run<(bool, string, string)>(async () =>
                    {
                        // A null url is turned into an empty string, the same as in
                        // ReadPaymentRequest.
                        var result = await req.GetAsync(url ?? "");

                        new SyncLogsUtility(_smartApp).AddLog(
                            HardwareModel,
                            HardwareBrand,
                            SyncLogsUtility.GetCurrentMethod(),
                            $"Released {url}",
                            Offline);

                        var STATUS = string.Empty;
                        var orderID = string.Empty;
                        if (result.IsSuccessStatusCode)
                        {
                            var response = await result.Content.ReadAsStringAsync();
                            var jsondataResult = JObject.Parse(response);

                            STATUS = jsondataResult["fraud_status"]?.ToString();
                            orderID = jsondataResult["order_uri"]?.ToString();

                        new SyncLogsUtility(_smartApp).AddLog(
                            HardwareModel,
                            HardwareBrand,
                            SyncLogsUtility.GetCurrentMethod(),
                            $"Pagamento Prosseguir 2 " + response,
                            Offline);

                        return (true, STATUS, orderID);
                        }
                        else
                        {
                            var response = await result.Content.ReadAsStringAsync();


                        // The log entry joins the status code, reason phrase and body with commas.
                        new SyncLogsUtility(_smartApp).AddLog(
                            HardwareModel,
                            HardwareBrand,
                            SyncLogsUtility.GetCurrentMethod(),
                            $"{result.StatusCode}, {result.ReasonPhrase}, {response}",
                            Offline);

                        Console.WriteLine($"{result.StatusCode}, {result.ReasonPhrase}, {response}");


                        // On failure the tuple carries nulls, so both out parameters end up null
                        // rather than empty.
                        return (false, null, null);



                        }
                    }).Result;
            Status = result.Item2;
            Order_ID = result.Item3;

                // The whole tuple is logged, for example "(False, , )" after a failed request,
                // since null items print as empty text.
                new SyncLogsUtility(_smartApp).AddLog(
                            HardwareModel,
                            HardwareBrand,
                            SyncLogsUtility.GetCurrentMethod(),
                            result.ToString(),
                            Offline);


            return result.Item1;

        }
        #endregion
    }
}
