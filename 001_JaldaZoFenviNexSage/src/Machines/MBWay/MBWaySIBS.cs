/*
 * Runs one MB Way payment against a SIBS gateway in three HTTP steps. It posts a merchant
 * authorization for the amount, sends the customer's phone to the MB Way endpoint signed with the
 * returned signature, then polls a status endpoint until the payment leaves the pending state or a
 * time budget runs out. RequestPayment drives the flow and reads the SIBS profile (endpoints,
 * client id, bearer token, timeouts) from the CustomSettings of the ExtraData JSON. The three
 * request helpers build headers the same way and, when no response body parses, return an object
 * holding only a ReturnStatus if both an error status and an error body came back. Each step is
 * logged through one SyncLogsUtility created per payment.
 */
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.MbWay;
using JaldaZo.FenviNex.Sage.Models.MbWay.Sibs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using JaldaZo.FenviNex.Sage.Utilities;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Utilities;

namespace JaldaZo.FenviNex.Sage.Machines.MBWay
{
    public class MBWaySIBS : IMBWay, IHardware
    {
        /// <summary>
        /// Header names and authorization schemes: Bearer is used for the authorization and
        /// status-check calls, Digest for the MB Way call, which is signed with the transaction
        /// signature.
        /// </summary>
        private static class HttpRequestHeaders
        {
            public static string XIBMClientId { get; } = "X-IBM-Client-Id";
            public static string Authorization { get; } = "Authorization";

            public static class AuthorizationScheme
            {
                public static string Bearer { get; } = "Bearer";
                public static string Digest { get; } = "Digest";
            }
        }
        /// <summary>
        /// Host application that supplies HttpUtility for every request and the Logger used when
        /// RequestPayment catches an exception.
        /// </summary>
        private readonly ISmartApp m_smartApp = null;
        /// <summary>
        /// Payment status values from the check endpoint: any status other than Pending ends
        /// polling, and only Success marks the payment successful.
        /// </summary>
        private static class Status
        {
            public static readonly string Pending = "Pending";
            public static readonly string Success = "Success";
        }

        /// <summary>
        /// ReturnStatus.StatusCode that the authorization step must return for the payment to go
        /// on.
        /// </summary>
        public const string _StatusCodeOk = "000";

        /// <summary>
        /// Passed as the last argument of every AddLog call.
        /// </summary>
        private bool m_offline = default;

        public MBWaySIBS(ISmartApp smartApp, bool offline = false)
        {
            this.m_smartApp = smartApp;
            this.Offline = offline;
        }

        #region IHardware

        public string HardwareID => this.HardwareBrand;
        public string HardwareType => "MB Way";
        public string HardwareBrand => "SIBS";
        public string HardwareModel => "";

        public System.Drawing.Bitmap HardwareLogo => Properties.Resources.MBWay;

        #endregion IHardware

        private bool Offline
        {
            get { return m_offline; }
            set { m_offline = value; }
        }

        #region IMBWay

        /// <summary>
        /// Returns a new PaymentResponseModel whose Code, CodeDescription and Success are set only
        /// when polling sees a non-pending status. A failed authorization, a missing MB Way
        /// transaction id, an exhausted time budget or a caught exception all return it with those
        /// fields unset.
        /// </summary>
        public PaymentResponseModel RequestPayment(string MBWayKey, string AccountID, string ReceiverAccountID, string TransactionAmount, Customer Customer, string Reference, string Description, bool isTest, string ExtraData)
        {
            var response = new PaymentResponseModel();

            var logger = new SyncLogsUtility(this.m_smartApp);

            try
            {
                // CustomSettings is turned back into text with ToString and parsed a second time
                // as the SIBS Settings, so it must hold that profile's JSON.
                var profileToWork = Newtonsoft.Json.JsonConvert.DeserializeObject<MBWaySettingsModel>(ExtraData);
                logger.AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"Profile working extradata: {Newtonsoft.Json.JsonConvert.SerializeObject(profileToWork)}", Offline);

                var profileToWorkSibs = Newtonsoft.Json.JsonConvert.DeserializeObject<Settings>(profileToWork.CustomSettings?.ToString());

                // SIBS Auth #1
                var authResponse = this.InitializePaymentRequest(TransactionAmount, Customer, Description, logger, profileToWorkSibs);
                // An error object built by AuthMerchantRequest carries no TransactionID or
                // signature, so it stops here as well as a null response or a status other than
                // "000".
                if (string.IsNullOrEmpty(authResponse?.TransactionID) || string.IsNullOrEmpty(authResponse?.TransactionSignature) || authResponse.ReturnStatus.StatusCode != _StatusCodeOk)
                {
                    logger.AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "SIBS Auth #1 -> Failed or Empty", Offline);
                    return response;
                }

                // SIBS MB Way Payment
                var mbWayPaymentResp = this.MbWayPayment(profileToWorkSibs, authResponse.TransactionSignature, authResponse.TransactionID, Customer.MobileTelephone1);
                logger.AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "SIBS MB Way Payment -> " + Newtonsoft.Json.JsonConvert.SerializeObject(mbWayPaymentResp), Offline);
                if (string.IsNullOrEmpty(mbWayPaymentResp?.TransactionID))
                {
                    logger.AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "SIBS MB Way Payment -> Failed", Offline);
                    return response;
                }

                // TimeSleepBetweenPaymentChecksMax is the total polling budget, compared with
                // ElapsedMilliseconds; for example, a budget of 60000 with a 5000 pause allows at
                // most about twelve checks, fewer once request time is counted.
                var stopWatch = new Stopwatch();
                stopWatch.Start();

                var isPaymentTerminated = false;

                while (!isPaymentTerminated && stopWatch.ElapsedMilliseconds < profileToWorkSibs.TimeSleepBetweenPaymentChecksMax)
                {
                    // SIBS Payment Check
                    var respCheck = this.MultibancoReferenceCheck(profileToWorkSibs, authResponse.TransactionID);
                    logger.AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "SIBS Payment Check -> " + Newtonsoft.Json.JsonConvert.SerializeObject(respCheck), Offline);
                    // A null response or a Pending status leads to a pause and another check; any
                    // other status ends the loop and copies the status into both Code and
                    // CodeDescription.
                    if (respCheck != null && respCheck.PaymentStatus != Status.Pending)
                    {
                        isPaymentTerminated = true;
                        response.Code = respCheck.PaymentStatus;
                        response.CodeDescription = respCheck.PaymentStatus;
                        response.Success = respCheck.PaymentStatus == Status.Success;

                        logger.AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "SIBS Payment Check  -> " + Newtonsoft.Json.JsonConvert.SerializeObject(respCheck), Offline);
                    }
                    else
                    {
                        logger.AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "SIBS Payment Check  -> UNKNOWN", Offline);

                        // Blocks the calling thread between checks, and RequestCancel does not
                        // interrupt this loop.
                        Thread.Sleep(profileToWorkSibs.TimeSleepBetweenPaymentChecks);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures from JSON parsing, amount conversion or the HTTP helpers, and
                // logs them to both the sync log and the host logger.
                logger.AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"RequestPayment FAILED -> {ex.Message}{Environment.NewLine}{ex.StackTrace}", Offline);
                this.m_smartApp?.Logger.Error(ex, $"RequestPayment FAILED! -> {ex.Message}, {ex.InnerException?.Message ?? string.Empty}{Environment.NewLine}{ex.StackTrace}");
            }
            return response;
        }
        public AuthResponse InitializePaymentRequest(string TransactionAmount, Customer Customer, string Description, SyncLogsUtility logger, Settings profileToWorkSibs)
        {
            logger.AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"Enter InitializePaymentRequest", Offline);


            logger.AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"Profile working: {Newtonsoft.Json.JsonConvert.SerializeObject(profileToWorkSibs)}", Offline);
            var transactionSibs = this.BuildTransaction(Convert.ToDouble(TransactionAmount), Customer.CurrencyID, Description, DateTime.Now, profileToWorkSibs.Entity);
            var authResponse = this.AuthMerchantRequest(profileToWorkSibs, transactionSibs);
            logger.AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"SIBS INIT PAYMENT RESP: {Newtonsoft.Json.JsonConvert.SerializeObject(authResponse)}", Offline);
            return authResponse;
        }

        /// <summary>
        /// Refunds are not supported; every call throws NotSupportedException.
        /// </summary>
        public bool RequestRefund(int transactionAmount, string phoneNumber, object transaction, ref bool exit)
        {
            throw new NotSupportedException();
        }

        #endregion IMBWay

        #region Private

        /// <summary>
        /// Uses the same decimal amount for the value and for the reference's minimum and maximum,
        /// so the reference is built for exactly that amount. A null description throws on
        /// ToString, which RequestPayment's catch handles.
        /// </summary>
        private Transaction BuildTransaction(double amount, string currency, string description, DateTime currentDateTime, string entity)
        {
            return new Transaction
            {
                Description = description.ToString(),
                Amount = new Amount { Currency = currency, Value = (decimal)amount },
                PaymentReference = new PaymentReference { Entity = entity, FinalDatetime = currentDateTime, MaxAmount = new Amount { Currency = currency, Value = (decimal)amount }, MinAmount = new Amount { Currency = currency, Value = (decimal)amount } },
            };
        }

        /// <summary>
        /// Posts the terminal id and transaction to Endpoint followed by EndpointAuth; null fields
        /// are left out of the indented JSON body.
        /// </summary>
        private AuthResponse AuthMerchantRequest(Settings profileToWorkSibs, Transaction transaction)
        {
            var authRequest = new AuthRequest
            {
                Merchant = new Merchant
                {
                    TerminalId = profileToWorkSibs.TerminalID,
                },
                Transaction = transaction
            };

            // Trim removes spaces only at the ends of the joined URL, not at the point where the
            // two parts meet.
            var url = $"{profileToWorkSibs.Endpoint}{profileToWorkSibs.EndpointAuth}".Trim();
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(authRequest, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Formatting = Newtonsoft.Json.Formatting.Indented });

            // The bearer token is decrypted with CryptoUtility.GenericKey only when
            // BearerTokenEncripted is set; otherwise it is sent as stored.
            var headers = new Dictionary<string, string>
            {
                { HttpRequestHeaders.XIBMClientId, profileToWorkSibs.ClientID },
                { HttpRequestHeaders.Authorization, $"{HttpRequestHeaders.AuthorizationScheme.Bearer} {(profileToWorkSibs.BearerTokenEncripted ? CryptoUtility.Decrypt(profileToWorkSibs.BearerToken, CryptoUtility.GenericKey) : profileToWorkSibs.BearerToken)}" }
            };
            // The parsed body comes back through the responseObject out parameter, and the error
            // status and error text through the other two out parameters. The request is forced to
            // TLS 1.2 and uses the profile's TimeOut.
            this.m_smartApp.HttpUtility.EXECUTE(
                endpoint: url,
                queryParams: string.Empty,
                httpMethod: CustomHttpMethod.POST,
                requestObject: json,
                requestHeader: headers,
                responseObject: out AuthResponse authResponse,
                httpErrorStatusCode: out string responseStatusCode,
                httpErrorResult: out string errorResult,
                userAgentName: string.Empty,
                userAgentVersion: "1.0",
                timeout: profileToWorkSibs.TimeOut
                , securityProtocol: SecurityProtocolType.Tls12
                );

            // With no parsed body, a ReturnStatus-only response is built only when both the error
            // status and the error text are non-empty; otherwise null is returned, and
            // RequestPayment treats that as a failure.
            if (authResponse == null)
            {
                if (!string.IsNullOrEmpty(responseStatusCode))
                {
                    if (!string.IsNullOrEmpty(errorResult))
                    {
                        authResponse = new AuthResponse
                        {
                            ReturnStatus = new ReturnStatus
                            {
                                StatusCode = responseStatusCode,
                                StatusMsg = errorResult
                            }
                        };
                    }
                }
            }
            return authResponse;
        }

        /// <summary>
        /// The URL is Endpoint, then EndpointAuth, then EndpointMBWay with its "{transactionID}"
        /// placeholder replaced; for id "T1" that text becomes "T1".
        /// </summary>
        private MBWayResponse MbWayPayment(Settings profileToWorkSibs, string transationSignature, string transationID, string customerPhone)
        {
            // The phone number is joined to "+351#" as given, so a local number "123456789"
            // becomes "+351#123456789"; a number that already has a country code would get it
            // twice.
            var mbWayRequest = new MBWayRequest
            {
                CustomerPhone = $"+351#{customerPhone}",
            };

            var url = $"{profileToWorkSibs.Endpoint}{profileToWorkSibs.EndpointAuth}{profileToWorkSibs.EndpointMBWay.Replace("{transactionID}", transationID)}".Trim();
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(mbWayRequest, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Formatting = Newtonsoft.Json.Formatting.Indented });

            var headers = new Dictionary<string, string>
            {
                { HttpRequestHeaders.XIBMClientId, profileToWorkSibs.ClientID },
                { HttpRequestHeaders.Authorization, $"{HttpRequestHeaders.AuthorizationScheme.Digest} {transationSignature}" }
            };
            this.m_smartApp.HttpUtility.EXECUTE(
                endpoint: url,
                queryParams: string.Empty,
                httpMethod: CustomHttpMethod.POST,
                requestObject: json,
                requestHeader: headers,
                responseObject: out MBWayResponse mbWayResponse,
                httpErrorStatusCode: out string responseStatusCode,
                httpErrorResult: out string errorResult,
                userAgentName: string.Empty,
                userAgentVersion: "1.0",
                timeout: profileToWorkSibs.TimeOut
                , securityProtocol: SecurityProtocolType.Tls12
                );

            // Same fallback as the authorization call: an error object is built only when both the
            // status and the text are present.
            if (mbWayResponse == null)
            {
                if (!string.IsNullOrEmpty(responseStatusCode) && !string.IsNullOrEmpty(errorResult))
                {
                    mbWayResponse = new MBWayResponse
                    {
                        ReturnStatus = new ReturnStatus
                        {
                            StatusCode = responseStatusCode,
                            StatusMsg = errorResult
                        }
                    };
                }
            }
            return mbWayResponse;
        }

        /// <summary>
        /// Fetches the payment status with a GET that uses the Bearer header and the
        /// EndpointMBWayCheck path, in which "{transactionID}" is replaced by the authorization id.
        /// It then parses the raw body.
        /// </summary>
        private MultibancoReferenceCheckResponse MultibancoReferenceCheck(Settings profileToWorkSibs, string transationID)
        {
            var url = $"{profileToWorkSibs.Endpoint}{profileToWorkSibs.EndpointAuth}{profileToWorkSibs.EndpointMBWayCheck.Replace("{transactionID}", transationID)}".Trim();
            var headers = new Dictionary<string, string>
            {
                { HttpRequestHeaders.XIBMClientId, profileToWorkSibs.ClientID },
                { HttpRequestHeaders.Authorization, $"{HttpRequestHeaders.AuthorizationScheme.Bearer} {(profileToWorkSibs.BearerTokenEncripted ? CryptoUtility.Decrypt(profileToWorkSibs.BearerToken, CryptoUtility.GenericKey) : profileToWorkSibs.BearerToken)}" }
            };
            // HttpUtility.GET fills these by reference with the raw body and any error status and
            // text.
            string responseBody = default, errStatus = default, errResult = default;
            this.m_smartApp.HttpUtility.GET(
                url,
                string.Empty,
                headers,
                ref responseBody,
                ref errStatus,
                ref errResult);

            if (responseBody == null)
            {
                if (!string.IsNullOrEmpty(errStatus))
                {
                    if (!string.IsNullOrEmpty(errResult))
                    {
                        return new MultibancoReferenceCheckResponse
                        {
                            ReturnStatus = new ReturnStatus
                            {
                                StatusCode = errStatus,
                                StatusMsg = errResult
                            }
                        };
                    }
                }
            }
            // Reached whenever a body came back, or when the error pair is incomplete.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<MultibancoReferenceCheckResponse>(responseBody);
        }
        /// <summary>
        /// Does nothing, so a payment already being polled runs until its status changes or its
        /// time budget ends.
        /// </summary>
        public void RequestCancel()
        {
        }
        #endregion Private
    }
}
