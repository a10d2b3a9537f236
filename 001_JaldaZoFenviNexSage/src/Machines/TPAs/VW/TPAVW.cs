/*
 * Drives a card payment terminal through an HTTP service. Every public operation (Cancel, Receive,
 * Release) first calls Connection. Connection logs in with Basic credentials and checks that the
 * configured terminal is known, keeping the returned bearer token in Token until its ExpireDate
 * passes. Receive posts a sale order and Release posts a refund tied to the original sale's
 * session; both then poll the session endpoint once a second until it reports a sessionId or 180
 * seconds pass. The polled session ID stays in _sessionId, which is what Cancel later deletes.
 * Failures are returned as false or as a result whose Success was not set, with the reason left in
 * TransactionMessage.
 */
using Newtonsoft.Json;
using JaldaZo.FenviNex.Sage.Helpers;
using JaldaZo.FenviNex.Sage.Interfaces;
using JaldaZo.FenviNex.Sage.Localization;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using JaldaZo.FenviNex.Sage.Models.TPAs.VW;
using JaldaZo.FenviNex.Sage.Utilities;
using VelvaTo.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.VW
{
    /// <summary>
    /// Holds per-instance state (token, last session ID, messages), so one instance serves one
    /// terminal conversation at a time; the polling blocks the calling thread.
    /// </summary>
    public class TPAVW : IPDQ
    {
        #region Private Vars
        ISmartApp _smartApp;
        bool _isServer;
        string _transactionMessage, _clientTicket, _merchantTicket;
        string _federalTaxID, _federalTaxIDISO2Code;
        /// <summary>
        /// Shared cache of the login result: Connection overwrites it on each login attempt because
        /// EXECUTE fills it as an out argument, and every later request reads Token.access_token,
        /// so Connection must succeed before any of them run.
        /// </summary>
        public VWToken Token;
        bool _offline;
        /// <summary>
        /// Starts at -1 and is only changed through the SatisfactionScore property.
        /// </summary>
        int _satisfactionScore = -1;
        /// <summary>
        /// Session ID of the most recent sale or refund on this instance; written by
        /// CreateTerminalSession and used by CancelSession to build the delete URL.
        /// </summary>
        string _sessionId;
        /// <summary>
        /// Upper bound for the session polling loop in CreateTerminalSession.
        /// </summary>
        const int _sessionTimeoutSeconds = 180;
        #endregion

        #region Constructor
        public TPAVW(ISmartApp smartApp, bool offline)
        {
            _smartApp = smartApp;
            // Passed unchanged to every SyncLogsUtility.AddLog call made by this instance.
            this.Offline = offline;
        }

        #endregion
        public bool BackOffice(string accessLevel)
        {
            // Grants access for any accessLevel.
            return true;
        }
        /// <summary>
        /// Cancels the session recorded in _sessionId, that is the last one started by Receive or
        /// Release on this instance; any exception is logged and reported as false.
        /// </summary>
        public bool Cancel(TPAsSettingsModel tPAsSettingsModel, object transaction)
        {
            try
            {
                if (!Connection(tPAsSettingsModel))
                {
                    // Replaces whatever more specific message Connection may have set, so callers
                    // see the timeout text for every connection failure.
                    TransactionMessage = Global.ErrorTPATimeoutError;
                    return false;
                };

                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), Global.InformationConnected, Offline);

                // CancelSession calls Connection again; with the token just obtained that second
                // call takes the cached branch and makes no request.
                return CancelSession((VWSettingsModel)tPAsSettingsModel);
            }
            catch (Exception ex)
            {
                _smartApp.Logger.Error(string.Format(Global.ErrorGeneric, ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, ex.StackTrace));
                return false;
            }
        }
        /// <summary>
        /// Returns true straight away while the cached token is still valid; otherwise logs in,
        /// then validates the POS and terminal, setting TransactionMessage and returning false at
        /// the first failing step.
        /// </summary>
        public bool Connection(TPAsSettingsModel tPAsSettingsModel, bool autoStartServer = false, bool showForm = false)
        {
            var vWSettingsModel = (VWSettingsModel)tPAsSettingsModel;
            // Collects a trace of the steps, written to the info log in the finally block only
            // when _smartApp.Debug is on, so it is emitted on every exit path.
            string _logMessage = string.Empty;
            new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), Global.InformationConnecting, Offline);
            try
            {
                _logMessage += string.Format("Token: {0}, Expiration: {1}, Now: {2}{3}", Token, Token != null ? Token.ExpireDate.ToString() : string.Empty, DateTime.Now, Environment.NewLine);
                // The comparison uses <=, so a token whose ExpireDate equals the current time
                // counts as expired and triggers a new login.
                if ((Token == null) || (Token.ExpireDate <= DateTime.Now))
                {
                    // These ServicePointManager settings are process-wide in .NET, so they also
                    // apply to every other HTTP connection the application opens after this point.
                    System.Net.ServicePointManager.Expect100Continue = true;
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                    _logMessage += string.Empty + Environment.NewLine;

                    // Credentials are Base64 of the UTF-8 text "ISV_ID:ISV_Key"; for example ID
                    // "a" and key "b" give "a:b", sent as "Basic YTpi".
                    var authentication = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(vWSettingsModel.ISV_ID + ":" + vWSettingsModel.ISV_Key));
                    // Only a mask is logged, so the Base64 credentials never reach the debug
                    // trace.
                    _logMessage += "authentication: ***" + Environment.NewLine;

                    // Login
                    var headers = new Dictionary<string, string>();
                    headers.Add("Authorization", "Basic " + authentication);

                    var url = vWSettingsModel.URLLogin;
                    // TrimEnd strips every trailing slash, so a URL ending in "//" loses both.
                    if (url.EndsWith("/"))
                        url = url.TrimEnd('/');

                    _logMessage += "URL: " + url + Environment.NewLine;

                    var result = _smartApp.HttpUtility.EXECUTE<VWToken>(url, "", "post", "token", headers, out Token, out string resultReason, out string resultMessage, "", "", 1200, System.Net.SecurityProtocolType.Tls12);

                    _logMessage += "Access_token: " + (Token != null && !string.IsNullOrEmpty(Token.access_token) ? "***" : string.Empty) + Environment.NewLine;

                    // Login fails on any reported reason or a missing or empty access_token; the
                    // service's resultMessage becomes TransactionMessage.
                    if (!string.IsNullOrEmpty(resultReason) || (Token == null) || string.IsNullOrEmpty(Token.access_token))
                    {
                        new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), resultMessage, Offline);
                        TransactionMessage = resultMessage;
                        return false;
                    }


                    //Validate POS
                    var pos = new VWValidatePOS { merchantId = vWSettingsModel.TerminalMerchantId };

                    headers = new Dictionary<string, string>();
                    // From here on requests use the freshly issued bearer token instead of the
                    // Basic credentials.
                    headers.Add("Authorization", "Bearer " + Token.access_token);

                    _logMessage += "POST: POST " + Newtonsoft.Json.JsonConvert.SerializeObject(pos) + Environment.NewLine;

                    result = _smartApp.HttpUtility.EXECUTE<List<VWValidatePOSReponse>>(vWSettingsModel.URLPOSValidate, 
                        "", 
                        "post", 
                        Newtonsoft.Json.JsonConvert.SerializeObject(pos), 
                        headers, 
                        out List<VWValidatePOSReponse> vwValidatePOSReponse, out resultReason, out resultMessage, "", 5000, System.Net.SecurityProtocolType.Tls12);

                    _logMessage += "ResultMessage: " + resultReason + Environment.NewLine;

                    // An HTTP-level failure of the validation call ends the connection attempt
                    // before the terminal list is examined.
                    if (!string.IsNullOrEmpty(resultReason))
                    {
                        new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), resultMessage, Offline);
                        TransactionMessage = resultMessage;
                        return false;
                    }

                    // The configured TPAID must equal a returned terminalId exactly
                    // (case-sensitive); with TPAID "T1", a list holding "t1" and "T2" fails. Token
                    // is already stored at this point, so later calls within its lifetime take the
                    // cached branch and skip this check.
                    if ((vwValidatePOSReponse == null) || (vwValidatePOSReponse.Where(posResponse => posResponse.terminalId == vWSettingsModel.TPAID).Count() == 0))
                    {
                        // The localized message has its {TPAID} placeholder replaced by the
                        // configured terminal ID.
                        var resultMessagePOS = Global.ErrorTerminalNotExist.Replace("{TPAID}", vWSettingsModel.TPAID);
                        new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), resultMessagePOS, Offline);
                        TransactionMessage = resultMessagePOS;
                        return false;
                    }

                    return true;
                }
                else
                {
                    // Cached-token path: no network call and no terminal check.
                    return true;
                }
            }
            catch (Exception ex)
            {
                _smartApp.Logger.Error(string.Format(Global.ErrorGeneric, ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty));
                // The exception text becomes the user-visible message.
                TransactionMessage = ex.Message;
                return false;
            }
            finally
            {
                if (_smartApp.Debug)
                    _smartApp.Logger.Info(_logMessage);
            }
        }

        public void Dispose()
        {
        }

        public void EOD()
        {
        }

        public bool Initialize()
        {
            return true;
        }
        /// <summary>
        /// Starts a sale for transactionAmount; on any failure it returns a fresh result whose
        /// Success was never set.
        /// </summary>
        public PerformTransactionResult Receive(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, ref bool exit, string tillID, string salesman, Form transactionForm, short tenderID, object transaction = null)
        {
            PerformTransactionResult performTransaction = new PerformTransactionResult();
            try
            {
                if (!Connection(tPAsSettingsModel))
                {
                    TransactionMessage = Global.ErrorTPATimeoutError;
                    return performTransaction;
                }

                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), string.Format(Global.TPAReceiveMessage, transactionAmount), Offline);

                // The same amount is sent unchanged as the order amount and also drives the ISV
                // fee tier.
                return CreatePayment((VWSettingsModel)tPAsSettingsModel, transactionAmount, transaction, tenderID);
            }
            catch (Exception ex)
            {
                _smartApp.Logger.Error(string.Format(Global.ErrorGeneric, ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, ex.StackTrace));
            }
            return performTransaction;
        }
        /// <summary>
        /// Posts a sale order, then blocks while the terminal session is polled; on success the
        /// session response is returned in ExtraData and Success is set.
        /// </summary>
        private PerformTransactionResult CreatePayment(VWSettingsModel vWSettingsModel, int transactionAmount, dynamic transaction, short tenderID)
        {
            PerformTransactionResult performTransaction = new PerformTransactionResult();
            try
            {
                // The session ID is created here on the client so the same value both labels the
                // order and is polled afterwards.
                string sessionId = System.Guid.NewGuid().ToString();
                if (!Connection(vWSettingsModel))
                {
                    // Connection has already set TransactionMessage, so nothing is added here.
                    return performTransaction;
                }

                string merchantReference = null;
                string customerTrans = null;

                // With a transaction, both reference fields get the same text; for example
                // Document "FT", Serie "A", DocNumber 12 give "Transaction:FT / A-12". Without
                // one, both stay null.
                if (transaction != null)
                {
                    merchantReference = $"Transaction:{transaction.Document} / {transaction.Serie}-{transaction.DocNumber}";
                    customerTrans = merchantReference;
                }
                // The currency code comes from the transaction's currency through the DTO; the
                // literal is used only when there is no transaction.
                string currencyCode = transaction != null ? _smartApp.DTO.GetISOCurrencyCode(transaction.Currency.CurrencyID) : "978";

                var saleData = JsonConvert.SerializeObject(new VWSaleRequest()
                {
                    sessionId = sessionId,
                    terminalId = vWSettingsModel.TPAID,
                    cashRegisterId = vWSettingsModel.Workstations?.FirstOrDefault()?.WorkstationID,
                    amount = transactionAmount,
                    currencyCode = currencyCode,
                    merchantReference = merchantReference,
                    customerTrns = customerTrans,
                    maxInstalments = 0,
                    tipAmount = 0,
                    isvDetails = new VWSaleRequestISV()
                    {
                        amount = GetIsvAmount(transactionAmount),
                        terminalMerchantId = vWSettingsModel.TerminalMerchantId
                    }
                });

                var headers = new Dictionary<string, string>();
                // Relies on Token having been filled by the Connection call above.
                headers.Add("Authorization", "Bearer " + Token.access_token);

                var result = _smartApp.HttpUtility.EXECUTE<VWPaymentOrderResponse>(vWSettingsModel.URLOrderSales, "", "post", saleData, headers, out VWPaymentOrderResponse paymentOrderResponse, out string resultReason, out string resultMessage, "", 5000, System.Net.SecurityProtocolType.Tls12);

                // Only a non-empty resultReason stops the flow; the order response body is not
                // inspected.
                if (!string.IsNullOrEmpty(resultReason))
                {
                    new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), resultMessage, Offline);
                    TransactionMessage = resultMessage;
                    return performTransaction;
                }

                // Blocks for up to 180 seconds while the session is polled.
                var resultSession = CreateTerminalSession(vWSettingsModel, sessionId);
                // A null session means CreateTerminalSession already recorded the timeout or error
                // in TransactionMessage.
                if (resultSession != null)
                {
                    if (resultSession.success == false)
                    {
                        new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), resultSession.message, Offline);
                        TransactionMessage = resultSession.message;
                        return performTransaction;
                    }
                    // The session response travels back to the caller; CreateRefundPayment later
                    // reads a VWSessionResponse's sessionId as a refund's parent.
                    performTransaction.ExtraData = resultSession;
                    performTransaction.Success = true;
                    return performTransaction;
                }
                return performTransaction;
            }
            catch (Exception ex)
            {
                _smartApp.Logger.Error(string.Format(Global.ErrorGeneric, ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, ex.StackTrace));
                return performTransaction;
            }
        }

        /// <summary>
        /// Refunds transactionAmount against an earlier sale identified by document, serial and
        /// number; failure handling matches Receive.
        /// </summary>
        public PerformTransactionResult Release(TPAsSettingsModel tPAsSettingsModel, int transactionAmount,
                                                string tillID, string salesman, Form transactionForm, string originTransDocument,
                                                string originTransSerial, string originTransDocNumber, short tenderID, object transaction, string originalPurchaseResult = null)
        {
            PerformTransactionResult performTransaction = new PerformTransactionResult();
            try
            {
                if (!Connection(tPAsSettingsModel))
                {
                    TransactionMessage = Global.ErrorTPATimeoutError;
                    return performTransaction;
                }

                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), string.Format(Global.TPAReleaseMessage, transactionAmount), Offline);

                return CreateRefundPayment((VWSettingsModel)tPAsSettingsModel, transactionAmount, originTransDocument, originTransSerial, originTransDocNumber, tenderID, transaction, originalPurchaseResult);
            }
            catch (Exception ex)
            {
                _smartApp.Logger.Error(string.Format(Global.ErrorGeneric, ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, ex.StackTrace));
            }
            return performTransaction;
        }

        /// <summary>
        /// Builds and posts a refund order linked to the original sale's session, then polls the
        /// new refund session the same way as a sale.
        /// </summary>
        private PerformTransactionResult CreateRefundPayment(VWSettingsModel vWSettingsModel, int transactionAmount, string originTransDocument, string originTransSerial,
                                                             string originTransDocNumber, short tenderID, dynamic transaction, string originalPurchaseResult = null)
        {
            PerformTransactionResult result = new PerformTransactionResult();

            try
            {
                // Without stored purchase data from the caller, the original sale's data is looked
                // up by document, serial, number and tender; a non-numeric number makes
                // Convert.ToInt64 throw, which the catch turns into an unsuccessful result.
                if (string.IsNullOrEmpty(originalPurchaseResult))
                {
                    originalPurchaseResult = new ProviderHelper(_smartApp).GetUX_SD_Cashless_Transaction_ExtraData(originTransDocument, originTransSerial, Convert.ToInt64(originTransDocNumber), tenderID);
                }

                // The original sale's sessionId becomes parentSessionId, which ties the refund to
                // that sale.
                var originalData = JsonConvert.DeserializeObject<VWSessionResponse>(originalPurchaseResult);

                // The refund gets its own new session ID, distinct from the parent's.
                var sessionId = System.Guid.NewGuid();

                if (!Connection(vWSettingsModel))
                {
                    return result;
                }

                // Same currency rule as for a sale.
                string currencyCode = transaction != null ? _smartApp.DTO.GetISOCurrencyCode(transaction.Currency.CurrencyID) : "978";

                var refundData = JsonConvert.SerializeObject(new VWSaleRefund
                {
                    sessionId = sessionId.ToString(),
                    parentSessionId = originalData.sessionId,
                    terminalId = vWSettingsModel.TPAID,
                    cashRegisterId = vWSettingsModel.Workstations?.FirstOrDefault()?.WorkstationID,
                    amount = transactionAmount,
                    currencyCode = currencyCode,
                    merchantReference = originTransDocument + "/" + originTransSerial + "/" + originTransDocNumber,
                    customerTrns = originTransDocument + "/" + originTransSerial + "/" + originTransDocNumber,
                    isvDetails = new VWSaleRequestISV()
                    {
                        terminalMerchantId = vWSettingsModel.TerminalMerchantId
                    }
                }
            );
                var headers = new Dictionary<string, string>();
                headers.Add("Authorization", "Bearer " + Token.access_token);

                // Only resultReason decides success here.
                _smartApp.HttpUtility.EXECUTE<VWPaymentOrderResponse>(vWSettingsModel.URLOrderRefund, "", "post", refundData, headers, out VWPaymentOrderResponse paymentOrderResponse, out string resultReason, out string resultMessage, "", 5000, System.Net.SecurityProtocolType.Tls12);

                if (!string.IsNullOrEmpty(resultReason))
                {
                    new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), resultMessage, Offline);
                    TransactionMessage = resultMessage;
                    return result;
                }

                // Polling stores this refund's session ID in _sessionId, so a later Cancel targets
                // the refund.
                var resultSession = CreateTerminalSession(vWSettingsModel, sessionId.ToString());
                if (resultSession != null)
                {
                    if (resultSession.success == false)
                    {
                        new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), resultSession.message, Offline);
                        TransactionMessage = resultSession.message;
                        return result;
                    }
                    // Unlike a sale, no ExtraData is returned.
                    result.Success = true;
                    return result;
                }
                return result;
            }
            catch (Exception ex)
            {
                _smartApp.Logger.Error(string.Format(Global.ErrorGeneric, ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, ex.StackTrace));
                return result;
            }
        }
        public void Reprint()
        {
        }

        public bool Terminate()
        {
            return true;
        }
        public Tuple<bool, string> OpenPeriod(TPAsSettingsModel tPAsSettingsModel)
        {
            // Periods cannot be opened with this terminal; callers get NotSupportedException.
            throw new NotSupportedException();
        }
        public Tuple<bool, string> ClosePeriod(TPAsSettingsModel tPAsSettingsModel, string iban = "")
        {
            // Same as OpenPeriod: closing periods is not supported.
            throw new NotSupportedException();
        }

        #region Properties
        public string HardwareID
        {
            get
            {
                // Combines brand and model with an underscore, giving the brand text followed by
                // "_VW".
                return HardwareBrand + "_" + HardwareModel;
            }
        }
        public string HardwareType
        {
            get
            {
                return "TPAs";
            }
        }

        public string HardwareBrand
        {
            get
            {
                return "Verifone";
            }
        }

        public string HardwareModel
        {
            get
            {
                return "VW";
            }
        }

        public Bitmap HardwareLogo
        {
            get
            {
                return null;
            }
        }
        private bool _canShowMessages = true;
        public bool CanShowMessages
        {
            get
            {
                return _canShowMessages;
            }
            set
            {
                _canShowMessages = value;
            }
        }
        public bool IsServer
        {
            get
            {
                return _isServer;
            }
            set
            {
                _isServer = value;
            }
        }
        public string TransactionMessage
        {
            get
            {
                return _transactionMessage;
            }
            set
            {
                _transactionMessage = value;
            }
        }
        public string ClientTicket
        {
            get
            {
                return _clientTicket;
            }
            set
            {
                _clientTicket = value;
            }
        }
        public string MerchantTicket
        {
            get
            {
                return _merchantTicket;
            }
            set
            {
                _merchantTicket = value;
            }
        }

        public string FederalTaxID
        {
            get { return _federalTaxID; }
            set
            {
                _federalTaxID = value;
            }
        }

        public string FederalTaxIDISO2Code
        {
            get { return _federalTaxIDISO2Code; }
            set { _federalTaxIDISO2Code = value; }
        }

        public int SatisfactionScore
        {
            get { return _satisfactionScore; }
            set { _satisfactionScore = value; }
        }
        #endregion

        public event EventHandler<TicketPrintedEventArgs> TicketPrinted;
        /// <summary>
        /// Set only in the constructor; reported to the sync log with each entry.
        /// </summary>
        private bool Offline
        {
            get { return _offline; }
            set { _offline = value; }
        }

        /// <summary>
        /// Maps an amount to an ISV fee tier: up to 1000 gives 1, 1001 to 5000 gives 2, 5001 to
        /// 10000 gives 5, above 10000 gives 8. For example 5000 gives 2 and 5001 gives 5; zero and
        /// negative amounts fall into the first tier.
        /// </summary>
        private int GetIsvAmount(int amount)
        {
            if (amount <= 1000)
            {
                return 1;
            }
            if ((amount > 1000) && (amount <= 5000))
            {
                return 2;
            }
            else if ((amount > 5000) && (amount <= 10000))
            {
                return 5;
            }
            else if (amount > 10000)
            {
                return 8;
            }
            return 0;
        }

        /// <summary>
        /// Sends a delete for the last session ID; if no session was started on this instance,
        /// _sessionId is null and the URL ends in a bare slash.
        /// </summary>
        private bool CancelSession(VWSettingsModel vWSettingsModel)
        {
            try
            {
                if (!Connection(vWSettingsModel))
                {
                    return false;
                }

                var headers = new Dictionary<string, string>();
                headers.Add("Authorization", "Bearer " + Token.access_token);

                var result = _smartApp.HttpUtility.EXECUTE<VWPaymentOrderResponse>(vWSettingsModel.URLSession + "/" + _sessionId, "", "delete", string.Empty, headers, out VWPaymentOrderResponse response, out string resultReason, out string resultMessage, "", 5000, System.Net.SecurityProtocolType.Tls12);

                // The delete counts as successful when no reason is returned; its response body is
                // not inspected.
                if (!string.IsNullOrEmpty(resultReason))
                {
                    new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), resultMessage, Offline);
                    TransactionMessage = resultMessage;
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                _smartApp.Logger.Error(string.Format(Global.ErrorGeneric, ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, ex.StackTrace));
                return false;
            }
        }

        /// <summary>
        /// Polls GET URLSession/sessionId until the response carries a non-empty sessionId,
        /// returning that response, or null on timeout, HTTP error or exception, with
        /// TransactionMessage set in each null case.
        /// </summary>
        private VWSessionResponse CreateTerminalSession(VWSettingsModel vWSettingsModel, string sessionId)
        {
            // A new response has no sessionId, so the loop always makes at least one request.
            var resultSession = new VWSessionResponse();
            try
            {
                var headers = new Dictionary<string, string>();
                headers.Add("Authorization", "Bearer " + Token.access_token);

                // Stored before polling starts, so a Cancel can target this session even when the
                // polling fails.
                _sessionId = sessionId;
                // The deadline is checked before each request, so the total wait can exceed 180
                // seconds by up to one request's duration.
                var deadline = DateTime.Now.AddSeconds(_sessionTimeoutSeconds);
                while (string.IsNullOrEmpty(resultSession.sessionId))
                {
                    if (DateTime.Now >= deadline)
                    {
                        new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), Global.ErrorTPATimeoutError, Offline);
                        TransactionMessage = Global.ErrorTPATimeoutError;
                        return null;
                    }

                    var result = _smartApp.HttpUtility.EXECUTE<VWSessionResponse>(vWSettingsModel.URLSession + "/" + sessionId, "", "get", string.Empty, headers, out VWSessionResponse sessionResponse, out string resultReason, out string resultMessage, "", 5000, System.Net.SecurityProtocolType.Tls12);

                    try
                    {
                        // Any HTTP failure ends polling at once instead of retrying until the
                        // deadline.
                        if (!string.IsNullOrEmpty(resultReason))
                        {
                            new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), resultMessage, Offline);
                            TransactionMessage = resultMessage;
                            return null;
                        }

                        // If the body comes back null, the next while test throws and the outer
                        // catch returns null.
                        resultSession = sessionResponse;
                    }
                    catch (Exception)
                    {
                        new SyncLogsUtility(_smartApp).AddLog(HardwareModel, Global.InformationExecuting, SyncLogsUtility.GetCurrentMethod(), Global.ErrorTPATimeoutError, Offline);
                        TransactionMessage = Global.ErrorTPATimeoutError;
                        return null;
                    }

                    // The pause follows every poll, including the one that succeeded, so a
                    // successful session returns about a second after it is seen.
                    Thread.Sleep(1000);
                }

                return resultSession;
            }
            catch (Exception ex)
            {
                _smartApp.Logger.Error(string.Format(Global.ErrorGeneric, ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, ex.StackTrace));
                return null;
            }
        }

        public void WorkstationVisible(bool visible)
        {
            // Callers get NotSupportedException for any value of visible.
            throw new NotSupportedException();
        }
    }
}
