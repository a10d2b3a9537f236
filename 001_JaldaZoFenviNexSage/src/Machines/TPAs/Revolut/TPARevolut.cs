/*
 * Card payments and refunds on a smart payment terminal are driven through the provider's merchant
 * HTTP API. A sale creates an order, then posts a payment intent for the configured terminal. It
 * polls that intent until it reaches a terminal state, then reads the resulting payment to decide
 * between approval, decline and unknown outcome. A refund rebuilds the original order id from
 * stored JSON extra data and posts a refund against that order. Every call goes through
 * executeRequest, which also records the last error in TransactionMessage.
 * _transactionPaymentIntentID is the one piece of state shared between Receive and Cancel.
 */
using Newtonsoft.Json;
using JaldaZo.FenviNex.Sage.Localization;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using JaldaZo.FenviNex.Sage.Models.TPAs.Revolut;
using JaldaZo.FenviNex.Sage.Utilities;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Revolut
{
    /// <summary>
    /// Card-present payments on a Revolut smart terminal: an order is created, a terminal payment intent is
    /// posted to the terminal and the resulting payment is observed through the Revolut merchant API.
    /// </summary>
    public class TPARevolut : IPDQ, IHardware, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Host application services: logger, HTTP utility and the context needed by the sync log
        /// and provider helpers.
        /// </summary>
        private ISmartApp _smartApp;
        private bool _isServer;
        /// <summary>
        /// Status text for the caller. Any failed request overwrites it through executeRequest, so
        /// later steps check it before setting a fallback message.
        /// </summary>
        private string _transactionMessage;
        private string _clientTicket;
        private string _merchantTicket;
        private string _federalTaxID;
        private string _federalTaxIDISO2Code;
        /// <summary>
        /// Starts at -1 and is only stored and returned here; nothing in this class sets it.
        /// </summary>
        private int _satisfactionScore = -1;
        /// <summary>
        /// Passed as the last argument to every sync log entry this class writes.
        /// </summary>
        private bool _offline;

        /// <summary>
        /// Pause between successive polls of a payment intent or a payment.
        /// </summary>
        private const int ONLINE_POLL_INTERVAL_MILLISECONDS = 1000;
        /// <summary>
        /// Extra time after the payment deadline, or after an abort request, during which the
        /// intent is still polled for a final state.
        /// </summary>
        private const int ONLINE_GRACE_PERIOD_SECONDS = 60;
        /// <summary>
        /// Consecutive failed intent polls tolerated before the wait loop gives up and returns the
        /// last known intent.
        /// </summary>
        private const int INTERACTION_OFFLINE_GRACE_ATTEMPTS = 10;
        /// <summary>
        /// Maximum number of payment reads in retrievePayment.
        /// </summary>
        private const int STATE_CORRECTION_ATTEMPTS = 10;
        /// <summary>
        /// Passed to every HTTP call as its timeout in milliseconds, not only to cancellation
        /// requests.
        /// </summary>
        private const int PAYMENT_CANCEL_TIMEOUT_MILLISECONDS = 15000;

        /// <summary>
        /// Reset at the start of each authorisation and set once the terminal intent has been
        /// created, so Cancel never targets an intent from an earlier sale.
        /// </summary>
        private string _transactionPaymentIntentID = null;

        /// <summary>
        /// Intent states that end the polling loop. Array Contains compares ordinally and is
        /// case-sensitive, so only these exact lowercase spellings match.
        /// </summary>
        private static readonly string[] TERMINAL_PAYMENT_INTENT_STATES = new string[] { "cancelled", "failed", "completed" };
        /// <summary>
        /// Payment states counted as approved. Both upper and lower case forms are listed because
        /// the lookup is case-sensitive.
        /// </summary>
        private static readonly string[] APPROVED_PAYMENT_STATES = new string[] { "AUTHORISED", "AUTHORIZED", "CAPTURED", "completed" };
        /// <summary>
        /// Payment states counted as declined. A state found in neither this list nor the approved
        /// list is reported as an unknown outcome.
        /// </summary>
        private static readonly string[] DECLINED_PAYMENT_STATES = new string[] { "DECLINED", "FAILED", "CANCELLED", "failed", "REFUNDED", "cancelled", "ERROR_AFTER_AUTHORISED" };
        /// <summary>
        /// Refund order states treated as a failed refund. Any other state, including none, is
        /// treated as a requested refund.
        /// </summary>
        private static readonly string[] REFUND_ERROR_ORDER_STATES = new string[] { "cancelled", "failed" };

        #endregion

        #region Constructors

        public TPARevolut(ISmartApp smartApp, bool offline)
        {
            _smartApp = smartApp;
            _offline = offline;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Composed from brand and model with a space separator.
        /// </summary>
        public string HardwareID
        {
            get
            {
                return HardwareBrand + Global.SpaceSplit + HardwareModel;
            }
        }

        public string HardwareType
        {
            get
            {
                return HardwareTypes.IntelligentPDQ;
            }
        }

        public string HardwareBrand
        {
            get
            {
                return HardwareBrands.Revolut;
            }
        }

        public string HardwareModel
        {
            get
            {
                return HardwareModels.RevolutSmart;
            }
        }

        /// <summary>
        /// No logo is supplied for this device.
        /// </summary>
        public System.Drawing.Bitmap HardwareLogo
        {
            get
            {
                return null;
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
            get
            {
                return _federalTaxID;
            }
            set
            {
                _federalTaxID = value;
            }
        }

        public string FederalTaxIDISO2Code
        {
            get
            {
                return _federalTaxIDISO2Code;
            }
            set
            {
                _federalTaxIDISO2Code = value;
            }
        }

        public int SatisfactionScore
        {
            get
            {
                return _satisfactionScore;
            }
            set
            {
                _satisfactionScore = value;
            }
        }

        /// <summary>
        /// Private mirror of the constructor's offline flag, read whenever a sync log entry is
        /// written.
        /// </summary>
        private bool Offline
        {
            get
            {
                return _offline;
            }
            set
            {
                _offline = value;
            }
        }

        /// <summary>
        /// Identifier of the last launched terminal payment intent; used to request cancellation of an
        /// in-flight card presentation should the transaction be aborted.
        /// </summary>
        public string LastPaymentIntentId
        {
            get
            {
                return _transactionPaymentIntentID;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// No device session has to be opened or closed; connectivity is checked on demand by
        /// Connection.
        /// </summary>
        public bool Initialize()
        {
            return true;
        }

        public bool BackOffice(string accessLevel)
        {
            return true;
        }

        public bool Terminate()
        {
            return true;
        }

        public void Reprint()
        {
        }

        public void EOD()
        {
        }

        public void WorkstationVisible(bool visible)
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Shift opening and closing are not offered by this device and throw
        /// NotSupportedException.
        /// </summary>
        public Tuple<bool, string> OpenPeriod(TPAsSettingsModel tPAsSettingsModel)
        {
            throw new NotSupportedException();
        }

        public Tuple<bool, string> ClosePeriod(TPAsSettingsModel tPAsSettingsModel, string iban = "")
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Verifies connectivity with the Revolut merchant APIs and checks that the configured terminal is
        /// available and online.
        /// </summary>
        public bool Connection(TPAsSettingsModel tPAsSettingsModel, bool autoStartServer = false, bool showForm = false)
        {
            // The cast throws InvalidCastException for any other settings type. That happens
            // outside the try, so it reaches the caller.
            RevolutSettingsModel settings = (RevolutSettingsModel)tPAsSettingsModel;

            new SyncLogsUtility(_smartApp).AddLog(HardwareBrands.Revolut, Global.SyncLogsBrandNames.Revolut, SyncLogsUtility.GetCurrentMethod(), Global.ConnectionString, Offline);

            try
            {
                // A missing secret, location or terminal fails here without any network call, with
                // the reason already in TransactionMessage.
                if (!ValidateTerminalSettings(settings))
                {
                    return false;
                }

                // A null list means the request itself failed. An empty list means no terminal was
                // returned, and the lookup below then fails with "not found".
                List<RevolutTerminal> terminals = GetTerminals(settings, settings.LocationID);

                if (terminals == null)
                {
                    return false;
                }

                // Terminal ids are matched case-insensitively against the configured TerminalID.
                RevolutTerminal terminal = terminals.FirstOrDefault(item => string.Equals(item.id, settings.TerminalID, StringComparison.OrdinalIgnoreCase));

                if (terminal == null)
                {
                    TransactionMessage = Global.RevolutTerminalNotFound.Replace(Global.TerminalIDTag, settings.TerminalID);

                    return false;
                }

                // A terminal can be listed yet offline; that also counts as no connection.
                if (!terminal.online)
                {
                    TransactionMessage = Global.RevolutTerminalOffline.Replace(Global.TerminalIDTag, TerminalDescription(terminal));

                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged with inner message and stack trace, and the message is
                // surfaced to the caller.
                _smartApp.Logger.Error(string.Format(Global.ErrorMessage, ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, ex.StackTrace));

                TransactionMessage = ex.Message;

                return false;
            }
        }

        /// <summary>
        /// Performs a card-present authorisation. An order terminal payment intent is posted to the Revolut smart
        /// terminal, which collects the card on its PIN-pad; the resulting payment is then observed through the
        /// Revolut Order API.
        /// </summary>
        public PerformTransactionResult Receive(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, ref bool exit, string tillID, string salesman, System.Windows.Forms.Form transactionForm, short tenderID, object transaction = null)
        {
            // Returned as is on validation failure or on any exception, so the caller gets a
            // default result rather than an exception.
            PerformTransactionResult result = new PerformTransactionResult();

            try
            {
                RevolutSettingsModel settings = (RevolutSettingsModel)tPAsSettingsModel;

                if (!ValidateTerminalSettings(settings))
                {
                    return result;
                }

                // The amount is in minor units, as sent unchanged to the order request (for
                // example 1250 for 12.50).
                new SyncLogsUtility(_smartApp).AddLog(HardwareBrands.Revolut, Global.SyncLogsBrandNames.Revolut, SyncLogsUtility.GetCurrentMethod(), string.Format("TransactionAmount: {0}", transactionAmount), Offline);

                // exit is passed by reference so the caller can flag an abort while the terminal
                // is waiting for the card.
                result = performAuthorization(settings, transactionAmount, ref exit, transaction);
            }
            catch (Exception ex)
            {
                _smartApp.Logger.Error(string.Format(Global.ErrorMessage, ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, ex.StackTrace));
            }

            return result;
        }

        /// <summary>
        /// Performs a refund over an original Revolut order, identified through the extra data stored when the
        /// original transaction was executed.
        /// </summary>
        public PerformTransactionResult Release(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, string tillID, string salesman, System.Windows.Forms.Form transactionForm, string originTransDocument, string originTransSerial, string originTransDocNumber, short tenderID, object transaction, string originalPurchaseResult = null)
        {
            // Same contract as Receive: invalid settings and exceptions yield the default result.
            PerformTransactionResult result = new PerformTransactionResult();

            try
            {
                RevolutSettingsModel settings = (RevolutSettingsModel)tPAsSettingsModel;

                if (!ValidateTerminalSettings(settings))
                {
                    return result;
                }

                new SyncLogsUtility(_smartApp).AddLog(HardwareBrands.Revolut, Global.SyncLogsBrandNames.Revolut, SyncLogsUtility.GetCurrentMethod(), string.Format("TransactionAmount: {0}", transactionAmount), Offline);

                // Stored extra data is fetched only when the caller supplied none and an original
                // document number exists. Otherwise performRefund gets null or empty data and
                // reports that the original was not found.
                if (string.IsNullOrEmpty(originalPurchaseResult))
                {
                    if (!string.IsNullOrEmpty(originTransDocNumber))
                    {
                        // Convert.ToInt64 throws on a non-numeric document number; the outer catch
                        // logs it and the default result is returned.
                        originalPurchaseResult = new Helpers.ProviderHelper(_smartApp).GetUX_SD_Cashless_Transaction_ExtraData(originTransDocument, originTransSerial, Convert.ToInt64(originTransDocNumber), tenderID);
                    }
                }

                result = performRefund(settings, transactionAmount, originalPurchaseResult, originTransDocument, originTransSerial, originTransDocNumber, transaction);
            }
            catch (Exception ex)
            {
                _smartApp.Logger.Error(string.Format(Global.ErrorMessage, ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, ex.StackTrace));
            }

            return result;
        }

        /// <summary>
        /// Cancels the last presented terminal payment intent (a card presentation still awaiting tap/PIN).
        /// </summary>
        public bool Cancel(TPAsSettingsModel tPAsSettingsModel, object transaction)
        {
            RevolutSettingsModel settings = (RevolutSettingsModel)tPAsSettingsModel;

            try
            {
                // Without an intent from the current authorisation there is nothing to cancel.
                if (string.IsNullOrEmpty(_transactionPaymentIntentID))
                {
                    TransactionMessage = Global.RevolutCancelNoIntent;

                    return false;
                }

                // Null here means the cancel request failed; the error text is already in
                // TransactionMessage.
                RevolutPaymentIntent paymentIntent = cancelPaymentIntent(settings, _transactionPaymentIntentID);

                if (paymentIntent == null)
                {
                    return false;
                }

                // Success requires the returned intent to be in the cancelled state, compared
                // case-insensitively; any other state counts as not cancelled.
                return string.Equals(paymentIntent.state, "cancelled", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                _smartApp.Logger.Error(string.Format(Global.ErrorMessage, ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, ex.StackTrace));

                return false;
            }
        }

        /// <summary>
        /// Lists the merchant locations available to the merchant-bound API key.
        /// </summary>
        public List<RevolutLocation> GetLocations(RevolutSettingsModel settings)
        {
            RevolutError err;
            bool networkError;

            // The final true logs the request with its masked Authorization header.
            if (!executeRequest(settings, SyncLogsBrands.RevolutBackOffice, Methods.GET, settings.URLLocations, Reference.LocationsPath, null, out List<RevolutLocation> result, out err, out networkError, null, true))
            {
                return null;
            }

            // Null signals a failed request; an empty list signals a successful response with no
            // locations.
            return result ?? new List<RevolutLocation>();
        }

        /// <summary>
        /// Lists the smart terminals available to the merchant-bound API key.
        /// </summary>
        /// <param name="locationID">Optional location used to filter the returned terminals.</param>
        public List<RevolutTerminal> GetTerminals(RevolutSettingsModel settings, string locationID = null)
        {
            // Null from any fetch means a request error and is returned at once, without fallback.
            List<RevolutTerminal> terminals = fetchTerminals(settings, buildTerminalsRequestPath(locationID));

            // Should no terminal be returned for the configured location, fall back to the request without
            // a location filter and then to an empty request path.
            if (terminals != null && terminals.Count <= 0 && !string.IsNullOrEmpty(locationID))
            {
                // Retried without the location filter only when the filtered request succeeded but
                // returned no terminals.
                List<RevolutTerminal> terminalsWithoutLocationFilter = fetchTerminals(settings, buildTerminalsRequestPath(null));

                // Returns the unfiltered result when it failed (null) or found terminals. Only an
                // empty unfiltered result leads to the third request with an empty path.
                if (terminalsWithoutLocationFilter == null || terminalsWithoutLocationFilter.Count > 0)
                {
                    return terminalsWithoutLocationFilter;
                }

                return fetchTerminals(settings, string.Empty);
            }

            return terminals;
        }

        /// <summary>
        /// Builds the path for a terminals request, optionally filtered by location.
        /// </summary>
        private static string buildTerminalsRequestPath(string locationID)
        {
            // Every terminals request starts from this path; a location id is appended as a query
            // value.
            string requestPath = Reference.GetTimeLimitedOrderPath;

            if (!string.IsNullOrEmpty(locationID))
            {
                // The location id is URI-escaped so any reserved characters stay inside the
                // parameter value.
                requestPath += Reference.MerchantLocationIDParameter + Uri.EscapeDataString(locationID);
            }

            return requestPath;
        }

        /// <summary>
        /// Lists the smart terminals available for the supplied path.
        /// </summary>
        private List<RevolutTerminal> fetchTerminals(RevolutSettingsModel settings, string requestPath)
        {
            RevolutError err;
            bool networkError;

            // Called with settings.URLTerminals as the base address and requestPath appended by
            // the HTTP utility.
            if (!executeRequest(settings, SyncLogsBrands.RevolutBackOffice, Methods.GET, settings.URLTerminals, requestPath, null, out RevolutTerminalsResponse result, out err, out networkError, null, true))
            {
                return null;
            }

            // A response without a terminals array becomes an empty list, so callers can tell
            // "none" (empty) from "request failed" (null).
            return result?.terminals ?? new List<RevolutTerminal>();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs the whole sale: create order, post the terminal intent, wait for a final intent
        /// state, then read the payment to classify it. Every exit path returns a result; Success
        /// is set only for an approved payment.
        /// </summary>
        private PerformTransactionResult performAuthorization(RevolutSettingsModel settings, int transactionAmount, ref bool exit, object transaction)
        {
            PerformTransactionResult result = new PerformTransactionResult();

            // Cleared first so that, if order or intent creation fails, a later Cancel reports no
            // intent instead of cancelling an older one.
            _transactionPaymentIntentID = null;

            // Null when no transaction object is given or it lacks the expected members. The order
            // then carries only the generic description and no merchant reference.
            string description = BuildVendorReference(transaction);

            RevolutOrderRequest order = new RevolutOrderRequest()
            {
                amount = transactionAmount,
                currency = settings.Currency,
                location_id = settings.LocationID,
                description = string.IsNullOrEmpty(description) ? Global.Revolut : Global.Revolut + " " + description,
                merchant_order_data = string.IsNullOrEmpty(description) ? null : new RevolutMerchantOrderData() { reference = description }
            };

            RevolutError err;
            bool networkError;

            // Fails either on a request error or on a response without an order id.
            // TransactionMessage keeps the HTTP error text if executeRequest set one.
            if (!executeRequest(settings, SyncLogsBrands.RevolutBackOffice, Methods.POST, settings.URLOrders, string.Empty, JsonConvert.SerializeObject(order), out RevolutOrder createdOrder, out err, out networkError, null, true) || string.IsNullOrEmpty(createdOrder?.id))
            {
                if (string.IsNullOrEmpty(TransactionMessage))
                {
                    TransactionMessage = Global.RevolutCreateOrderFailed;
                }

                return result;
            }

            // The intent carries the same amount as the order and targets the configured terminal.
            RevolutPaymentIntentRequest intent = new RevolutPaymentIntentRequest()
            {
                amount = transactionAmount,
                terminal_id = settings.TerminalID
            };

            // The intent endpoint is built from the orders URL, the created order id and the
            // payment intents segment.
            if (!executeRequest(settings, SyncLogsBrands.RevolutBackOffice, Methods.POST, settings.URLOrders + Reference.PaymentIntentSegment + createdOrder.id + Reference.PaymentIntentsSegment, string.Empty, JsonConvert.SerializeObject(intent), out RevolutPaymentIntent paymentIntent, out err, out networkError, null, true) || string.IsNullOrEmpty(paymentIntent?.id))
            {
                // On a network-level failure the terminal may or may not have received the intent,
                // so the outcome is flagged unknown rather than failed.
                if (networkError)
                {
                    result.OutcomeUnknown = true;

                    TransactionMessage = Global.RevolutOutcomeUnknown;
                }

                // The order id is returned even on failure, so the caller still has a reference to
                // the created order.
                result.ExtraData = new RevolutTransactionResult() { order_id = createdOrder.id, terminal_id = settings.TerminalID };

                return result;
            }

            // Stored before waiting so Cancel can target this intent while the terminal is still
            // waiting for the card.
            _transactionPaymentIntentID = paymentIntent.id;

            // Blocks the calling thread until the intent reaches cancelled, failed or completed,
            // or the wait gives up. Any other returned state falls into the default case below.
            paymentIntent = awaitPaymentIntentState(settings, paymentIntent, ref exit, out bool timedOut);

            // The terminal id falls back to the configured one when the intent omits it.
            RevolutTransactionResult transactionResult = new RevolutTransactionResult()
            {
                order_id = createdOrder.id,
                payment_intent_id = paymentIntent.id,
                payment_id = paymentIntent.payment_id,
                terminal_id = paymentIntent.terminal_id ?? settings.TerminalID,
                amount = transactionAmount,
                currency = settings.Currency,
                reference = description,
                created_at = paymentIntent.created_at
            };

            result.ExtraData = transactionResult;

            // Matching is exact and case-sensitive, so a state in another casing lands in the
            // default branch as an unknown outcome.
            switch (paymentIntent.state)
            {
                // A completed intent only means the terminal finished; approval depends on the
                // state of the payment it produced.
                case "completed":

                    // Without a payment id the payment cannot be read, so approval cannot be
                    // confirmed either way.
                    if (string.IsNullOrEmpty(paymentIntent.payment_id))
                    {
                        result.OutcomeUnknown = true;

                        TransactionMessage = Global.RevolutOutcomeUnknown;

                        return result;
                    }

                    // Polls the payment up to ten times until its state is approved or declined.
                    // Null means every read failed.
                    RevolutPayment payment = retrievePayment(settings, paymentIntent.payment_id);

                    if (payment == null)
                    {
                        result.OutcomeUnknown = true;

                        TransactionMessage = Global.RevolutOutcomeUnknown;

                        return result;
                    }

                    // Card and authorisation details are copied from the payment method; each
                    // stays null when the payment has no method.
                    transactionResult.payment_state = payment.state;
                    transactionResult.decline_reason = payment.decline_reason;
                    transactionResult.payment_method_type = payment.payment_method?.type;
                    transactionResult.card_brand = payment.payment_method?.card_brand;
                    transactionResult.card_last_four = payment.payment_method?.card_last_four;
                    transactionResult.authorisation_code = payment.payment_method?.authorisation_code;
                    transactionResult.arn = payment.payment_method?.arn;
                    // The payment's timestamp takes precedence over the intent's when present.
                    transactionResult.created_at = payment.created_at ?? transactionResult.created_at;

                    // Only an approved payment builds receipts and sets Success. The approval
                    // message embeds the authorisation code in place of the receipt number tag.
                    if (APPROVED_PAYMENT_STATES.Contains(payment.state))
                    {
                        TransactionMessage = Global.RevolutPaymentApproved.Replace(Global.ReceiptNumberTag, transactionResult.authorisation_code);
                        ClientTicket = ReceiptBuilder(transactionResult, true, false);
                        MerchantTicket = ReceiptBuilder(transactionResult, false, false);
                        result.Success = true;
                    }
                    else if (DECLINED_PAYMENT_STATES.Contains(payment.state))
                    {
                        // The decline reason comes from the bank message first, then from the
                        // decline code with underscores as spaces, and finally from the raw state.
                        TransactionMessage = Global.RevolutPaymentDeclined.Replace(Global.FailureReasonTag, FriendlyDeclineReason(payment));
                    }
                    else
                    {
                        // A payment still in an intermediate state after all retries is left
                        // undecided for the caller to resolve.
                        result.OutcomeUnknown = true;

                        TransactionMessage = Global.RevolutOutcomeUnknown;
                    }

                    // Logged for every completed intent whose payment was read, whether it was
                    // approved, declined or undecided.
                    logError(Global.OperationSuccessfull, string.Format("OrderID: {0} - PaymentIntentID: {1} - PaymentID: {2} - State: {3} - DeclineReason: {4} - AuthorisationCode: {5}", createdOrder.id, paymentIntent.id, payment.id, payment.state, payment.decline_reason, transactionResult.authorisation_code));

                    break;

                // timedOut is true only when the payment deadline passed without the caller
                // setting exit, which separates a timeout from an operator cancel.
                case "cancelled":

                    TransactionMessage = timedOut ? Global.RevolutPaymentTimeout : Global.RevolutPaymentCancelled;

                    return result;
                // The cancelled, failed and default branches return before result.Message is set.
                // Only the completed path copies TransactionMessage into the result.
                case "failed":

                    TransactionMessage = Global.RevolutPaymentFailed;

                    return result;
                default:

                    result.OutcomeUnknown = true;

                    TransactionMessage = Global.RevolutOutcomeUnknown;

                    return result;
            }

            result.Message = TransactionMessage;

            return result;
        }

        /// <summary>
        /// Refunds through the order API without the terminal. Success means the refund was
        /// accepted and its order is not in a failed or cancelled state.
        /// </summary>
        private PerformTransactionResult performRefund(RevolutSettingsModel settings, int transactionAmount, string extraData, string originTransDocument, string originTransSerial, string originTransDocNumber, object transaction)
        {
            PerformTransactionResult result = new PerformTransactionResult();

            RevolutTransactionResult originalResult = null;

            // Unparseable extra data is logged and treated as missing, which makes the refund fail
            // with "original not found".
            if (!string.IsNullOrEmpty(extraData))
            {
                try
                {
                    originalResult = JsonConvert.DeserializeObject<RevolutTransactionResult>(extraData);
                }
                catch (JsonException ex)
                {
                    _smartApp.Logger.Error(Global.RevolutExtraDataParseError + ex.Message + ".");
                }
            }

            // The original order id is the only field the refund strictly needs.
            if (string.IsNullOrEmpty(originalResult?.order_id))
            {
                TransactionMessage = Global.RevolutRefundOriginalNotFound;

                return result;
            }

            // Combines the original document reference with the refund transaction's own
            // reference, or uses whichever one exists.
            string description = BuildRefundVendorReference(originTransDocument, originTransSerial, originTransDocNumber, transaction);

            // The currency of the original payment wins over the configured currency when it was
            // stored.
            RevolutRefundRequest refund = new RevolutRefundRequest()
            {
                amount = transactionAmount,
                currency = string.IsNullOrEmpty(originalResult.currency) ? settings.Currency : originalResult.currency,
                description = string.IsNullOrEmpty(description) ? Global.Revolut : Global.Revolut + " " + description,
                merchant_order_data = string.IsNullOrEmpty(description) ? null : new RevolutMerchantOrderData() { reference = description }
            };

            string vendorReference = BuildVendorReference(transaction);
            // Only the refund transaction's own reference feeds the key, not the combined
            // description. Two refunds of the same amount for the same order and sale reference
            // therefore get the same key.
            string idempotencyKey = BuildRefundIdempotencyKey(originalResult.order_id, vendorReference, transactionAmount);

            RevolutError err;
            bool networkError;

            // The idempotency key is sent as a header, so resending the same refund carries the
            // same key.
            if (!executeRequest(settings, SyncLogsBrands.RevolutBackOffice, Methods.POST, settings.URLOrders + Reference.PaymentIntentSegment + originalResult.order_id + Reference.RefundsSegment, string.Empty, JsonConvert.SerializeObject(refund), out RevolutOrder refundOrder, out err, out networkError, idempotencyKey, true))
            {
                // A network failure leaves it unknown whether the refund was created; an API error
                // is reported as a failed refund.
                if (networkError)
                {
                    result.OutcomeUnknown = true;

                    TransactionMessage = Global.RevolutOutcomeUnknown;
                }
                else
                {
                    // Falls back to the text executeRequest already stored when the error body has
                    // no message.
                    TransactionMessage = Global.RevolutRefundFailed.Replace(Global.FailureReasonTag, err?.message ?? TransactionMessage);
                }

                return result;
            }

            // Card brand and last four come from the original payment, since the refund response
            // carries no card data.
            RevolutTransactionResult transactionResult = new RevolutTransactionResult()
            {
                order_id = originalResult.order_id,
                refund_order_id = refundOrder?.id,
                refund_state = refundOrder?.state,
                terminal_id = originalResult.terminal_id,
                amount = transactionAmount,
                currency = refund.currency,
                reference = description,
                card_brand = originalResult.card_brand,
                card_last_four = originalResult.card_last_four,
                created_at = refundOrder?.created_at
            };

            result.ExtraData = transactionResult;

            // Logged before the state check, so failed refund orders are also recorded.
            logError(SyncLogsBrands.RevolutBackOffice, string.Format("OrderID: {0} - RefundOrderID: {1} - State: {2}", originalResult.order_id, refundOrder?.id, refundOrder?.state));

            // A response without a state passes this check and is reported as a requested refund.
            if (REFUND_ERROR_ORDER_STATES.Contains(refundOrder?.state))
            {
                TransactionMessage = Global.RevolutRefundFailed.Replace(Global.FailureReasonTag, refundOrder.state);

                return result;
            }

            // The refund is reported as requested rather than completed, using the state returned
            // at creation.
            TransactionMessage = Global.RevolutRefundRequested;
            ClientTicket = ReceiptBuilder(transactionResult, true, true);
            MerchantTicket = ReceiptBuilder(transactionResult, false, true);
            result.Success = true;
            result.Message = TransactionMessage;

            return result;
        }

        /// <summary>
        /// Waits for a terminal payment intent to reach a terminal state, honouring the configured overall
        /// timeout and an additional grace period after a cancellation has been requested.
        /// </summary>
        private RevolutPaymentIntent awaitPaymentIntentState(RevolutSettingsModel settings, RevolutPaymentIntent paymentIntent, ref bool exit, out bool timedOut)
        {
            // Stays false unless the grace period was entered because the deadline passed rather
            // than because exit was set.
            timedOut = false;

            // The configured timeout is raised to at least 30 seconds. For example, a setting of
            // 20 gives a deadline 30 seconds from now, and a setting of 90 gives 90 seconds.
            DateTime paymentDeadline = DateTime.UtcNow.AddSeconds(Math.Max(settings.PaymentTimeoutSeconds, 30));
            // With a 30-second deadline the polling stops at most 90 seconds from now, once the
            // 60-second grace is added.
            DateTime extendedDeadline = paymentDeadline.AddSeconds(ONLINE_GRACE_PERIOD_SECONDS);
            bool graceActive = false;
            int consecutiveRetrieveErrors = 0;

            // The loop ends when the intent reaches a terminal state, when the extended deadline
            // passes, or after ten consecutive failed polls.
            while (!TERMINAL_PAYMENT_INTENT_STATES.Contains(paymentIntent.state))
            {
                DateTime now = DateTime.UtcNow;

                // The abort/deadline branch runs at most once; after it, the loop only polls until
                // a terminal state or the extended deadline.
                if (!graceActive)
                {
                    // exit is read on every pass, so the caller can abort from another thread
                    // while the terminal waits.
                    if (exit || now >= paymentDeadline)
                    {
                        // Cancellation is attempted only while the intent is still pending. In any
                        // other non-terminal state the loop keeps polling until the extended
                        // deadline without requesting a cancel.
                        if (string.Equals(paymentIntent.state, "pending", StringComparison.OrdinalIgnoreCase))
                        {
                            graceActive = true;
                            // For example, exit set at 10 seconds with a 30-second deadline:
                            // timedOut stays false and the grace window runs from 10 s to 70 s,
                            // not to the original 90 s.
                            timedOut = !exit;

                            if (exit)
                            {
                                // An abort can only shorten the grace window, never extend it past
                                // deadline plus 60 seconds.
                                if (now.AddSeconds(ONLINE_GRACE_PERIOD_SECONDS) < extendedDeadline)
                                {
                                    extendedDeadline = now.AddSeconds(ONLINE_GRACE_PERIOD_SECONDS);
                                }
                            }

                            // The cancel response replaces the intent. If it is already cancelled
                            // the loop condition ends the wait without a further poll.
                            RevolutPaymentIntent retrieved = cancelPaymentIntent(settings, paymentIntent.id);

                            // When the cancel request fails, the grace stays active and the loop
                            // falls through to normal polling until the extended deadline.
                            if (retrieved != null)
                            {
                                paymentIntent = retrieved;

                                continue;
                            }
                        }
                    }
                }

                // Checked before sleeping, so the loop never sleeps past the extended deadline.
                if (now >= extendedDeadline)
                {
                    break;
                }

                // Sleeps on the calling thread for one second between polls.
                Thread.Sleep(ONLINE_POLL_INTERVAL_MILLISECONDS);

                // Polls are not logged (last argument false), which keeps one-second polling out
                // of the request log. Errors still go to the error log.
                if (!executeRequest(settings, SyncLogsBrands.RevolutBackOffice, Methods.GET, settings.URLPaymentIntents + Reference.PaymentIntentSegment + paymentIntent.id, string.Empty, null, out RevolutPaymentIntent retrievedIntent, out RevolutError err, out bool networkError, null, false) || retrievedIntent == null)
                {
                    // A successful poll resets the counter, so only ten failures in a row, about
                    // ten seconds plus request time, end the wait early.
                    if (++consecutiveRetrieveErrors >= INTERACTION_OFFLINE_GRACE_ATTEMPTS)
                    {
                        break;
                    }

                    continue;
                }

                consecutiveRetrieveErrors = 0;
                paymentIntent = retrievedIntent;
            }

            // The intent returned may still be non-terminal when the wait ended on a deadline or
            // on repeated poll failures.
            logError(SyncLogsBrands.RevolutBackOffice, string.Format("PaymentIntentID: {0} - State: {1} - PaymentID: {2}", paymentIntent.id, paymentIntent.state, paymentIntent.payment_id));

            return paymentIntent;
        }

        /// <summary>
        /// Requests the cancellation of a terminal payment intent and returns the updated intent.
        /// </summary>
        private RevolutPaymentIntent cancelPaymentIntent(RevolutSettingsModel settings, string paymentIntentID)
        {
            // Every cancellation request is recorded with the intent id before it is sent, whether
            // it comes from Cancel or from the wait loop.
            new SyncLogsUtility(_smartApp).AddLog(HardwareBrands.Revolut, Global.SyncLogsBrandNames.Revolut, SyncLogsUtility.GetCurrentMethod(), "PaymentIntentID:" + paymentIntentID, Offline);

            // The POST body is an empty string. On failure, TransactionMessage already holds the
            // error.
            if (!executeRequest(settings, SyncLogsBrands.RevolutBackOffice, Methods.POST, settings.URLPaymentIntents + Reference.PaymentIntentSegment + paymentIntentID + Reference.CancelSegment, string.Empty, string.Empty, out RevolutPaymentIntent result, out RevolutError err, out bool networkError, null, true))
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Retrieves a payment, retrying a bounded number of times until it reaches an approved or declined state;
        /// returns the last retrieved payment otherwise.
        /// </summary>
        private RevolutPayment retrievePayment(RevolutSettingsModel settings, string paymentID)
        {
            // Stays null only when every attempt failed or returned nothing. Otherwise it keeps
            // the most recent payment, even in an intermediate state.
            RevolutPayment lastPayment = null;

            // With ten attempts and a one-second pause, a still-pending payment costs about nine
            // seconds plus request time before its last known state is returned.
            for (int attempt = 1; attempt <= STATE_CORRECTION_ATTEMPTS; attempt++)
            {
                if (!executeRequest(settings, SyncLogsBrands.RevolutBackOffice, Methods.GET, settings.URLPayments + Reference.PaymentIntentSegment + paymentID, string.Empty, null, out RevolutPayment result, out RevolutError err, out bool networkError, null, true))
                {
                    // No pause follows the final attempt, failed or not.
                    if (attempt < STATE_CORRECTION_ATTEMPTS)
                    {
                        Thread.Sleep(ONLINE_POLL_INTERVAL_MILLISECONDS);
                    }

                    continue;
                }

                if (result != null)
                {
                    lastPayment = result;

                    // Both approved and declined states end the retries; any other state keeps
                    // polling.
                    if (APPROVED_PAYMENT_STATES.Contains(result.state) || DECLINED_PAYMENT_STATES.Contains(result.state))
                    {
                        return result;
                    }
                }

                if (attempt < STATE_CORRECTION_ATTEMPTS)
                {
                    Thread.Sleep(ONLINE_POLL_INTERVAL_MILLISECONDS);
                }
            }

            // Approval is still judged by the caller's state lists, so an intermediate state here
            // ends as an unknown outcome.
            return lastPayment;
        }

        #endregion

        #region Methods HTTP

        /// <summary>
        /// Performs a Revolut HTTP request with the secret key in the Authorization header and an optional
        /// idempotency key.
        /// </summary>
        private bool executeRequest<TRes>(RevolutSettingsModel settings, string syncLogsBrand, string method, string requestURL, string requestPath, string body, out TRes responseContent, out RevolutError errorContent, out bool networkError, string idempotencyKey = null, bool logRequest = true)
        {
            // The Authorization value is the bearer prefix followed by the decrypted key;
            // logHeaders relies on that prefix when it masks the key.
            Dictionary<string, string> headers = new Dictionary<string, string>()
            {
                { Reference.AuthorizationHeader, Reference.BearerPrefix + decryptKey(settings.SecretKey, settings.SecretKeyEncrypted) },
                { Reference.ApiVersionHeader, settings.ApiVersion }
            };

            // Only refund creation passes a key, so other requests carry no idempotency header.
            if (!string.IsNullOrEmpty(idempotencyKey))
            {
                headers.Add(Reference.IdempotencyHeader, idempotencyKey);
            }

            // The logged address joins URL and path with a separator only when a path exists.
            if (logRequest)
            {
                logHeaders(syncLogsBrand, method, string.IsNullOrEmpty(requestPath) ? requestURL : requestURL + Reference.RequestPathSeparator + requestPath, headers, body);
            }

            string httpError;
            string rawError;

            // The request is forced to TLS 1.2 and given the 15-second timeout. Success or error
            // bodies are deserialised into the typed outputs.
            _smartApp.HttpUtility.EXECUTE<TRes, RevolutError>(requestURL, requestPath ?? string.Empty, method, body ?? string.Empty, headers, out responseContent, out errorContent, out httpError, out rawError, Global.Revolut, PAYMENT_CANCEL_TIMEOUT_MILLISECONDS, System.Net.SecurityProtocolType.Tls12);

            // Success is decided only by the absence of an HTTP error string. responseContent may
            // still be null, which is why callers test it themselves.
            if (string.IsNullOrEmpty(httpError))
            {
                networkError = false;

                return true;
            }

            // A failure counts as network-level when there is no parsable error body, or the body
            // has neither code nor message. Callers use this to report an unknown outcome instead
            // of a failure.
            networkError = errorContent == null || (errorContent.code == null && string.IsNullOrEmpty(errorContent.message));

            // Every failed request overwrites TransactionMessage with the API message when
            // present, or with the raw response text.
            TransactionMessage = string.IsNullOrEmpty(errorContent?.message) ? rawError : errorContent.message;

            // The error log records the HTTP error, the API code and the resulting message.
            logError(syncLogsBrand, string.Format("HTTP error: {0} - Code: {1} - Message: {2}", httpError, errorContent?.code, TransactionMessage));

            return false;
        }

        private void logHeaders(string syncLogsBrand, string method, string address, Dictionary<string, string> headers, string body)
        {
            // The Authorization value has the bearer prefix removed before masking, so only the
            // first and last four characters of a long key are logged. Other headers are logged
            // verbatim.
            string headersDescription = string.Join(Environment.NewLine, headers.Select(item => string.Equals(item.Key, Reference.AuthorizationHeader, StringComparison.OrdinalIgnoreCase) ? item.Key + Global.Colon + MaskKey(item.Value.Substring(Reference.BearerPrefix.Length)) : item.Key + Global.Colon + item.Value));

            new SyncLogsUtility(_smartApp).AddLog(HardwareBrands.Revolut, Global.SyncLogsBrandNames.Revolut, syncLogsBrand, Methods.MethodLabel + method + Reference.AddressLabel + address + Environment.NewLine + Reference.HeadersLabel + headersDescription + Environment.NewLine + Reference.BodyLabel + body, Offline);
        }

        /// <summary>
        /// Used for outcome records as well as HTTP errors; the first argument is written as the
        /// log's method field.
        /// </summary>
        private void logError(string syncLogsBrand, string details)
        {
            new SyncLogsUtility(_smartApp).AddLog(HardwareBrands.Revolut, Global.SyncLogsBrandNames.Revolut, syncLogsBrand, Reference.DetailsLabel + details, Offline);
        }

        #endregion

        #region Methods utilitaries

        /// <summary>
        /// Checks configuration only; terminal reachability is checked separately by Connection.
        /// </summary>
        private bool ValidateTerminalSettings(RevolutSettingsModel settings)
        {
            // An encrypted key that decrypts to an empty value also counts as missing.
            if (string.IsNullOrEmpty(decryptKey(settings.SecretKey, settings.SecretKeyEncrypted)))
            {
                TransactionMessage = Global.RevolutSecretKeyMissing;

                return false;
            }

            // Both location and terminal are required, since every order uses the location and
            // every intent uses the terminal.
            if (string.IsNullOrEmpty(settings.LocationID) || string.IsNullOrEmpty(settings.TerminalID))
            {
                TransactionMessage = Global.RevolutTerminalNotConfigured;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Masks a secret key for display, exposing only a leading and trailing boundary.
        /// </summary>
        private static string MaskKey(string secretKey)
        {
            if (string.IsNullOrEmpty(secretKey))
            {
                return Global.Emptiness;
            }

            // For example, a 12-character key "abcdefghijkl" is shown as "abcd", the crossed
            // hyphen, then "ijkl". Keys of 8 characters or fewer show only the hyphen, so no part
            // of a short key is revealed.
            if (secretKey.Length > 8)
            {
                return secretKey.Substring(0, 4) + Global.CrossedHyphen + secretKey.Substring(secretKey.Length - 4);
            }

            return Global.CrossedHyphen;
        }

        /// <summary>
        /// Returns null or empty input as is, and plain keys unchanged. Only a key flagged as
        /// encrypted goes through CryptoUtility with the generic key.
        /// </summary>
        private string decryptKey(string secretKey, bool encrypted)
        {
            if (string.IsNullOrEmpty(secretKey))
            {
                return secretKey;
            }

            if (!encrypted)
            {
                return secretKey;
            }

            return CryptoUtility.Decrypt(secretKey, CryptoUtility.GenericKey);
        }

        /// <summary>
        /// Gives "name (serial)" when the terminal has a name, otherwise the bare terminal id.
        /// </summary>
        private static string TerminalDescription(RevolutTerminal terminal)
        {
            if (!string.IsNullOrEmpty(terminal.name))
            {
                return terminal.name + Global.SpaceParenthesesOpen + terminal.serial_number + Global.ParenthesesClosed;
            }

            return terminal.id;
        }

        /// <summary>
        /// The bank's own message takes precedence over the coded reason; the payment state is the
        /// last resort.
        /// </summary>
        private static string FriendlyDeclineReason(RevolutPayment payment)
        {
            if (!string.IsNullOrEmpty(payment.bank_message))
            {
                return payment.bank_message;
            }

            if (!string.IsNullOrEmpty(payment.decline_reason))
            {
                // A code such as "insufficient_funds" would read "insufficient funds".
                return payment.decline_reason.Replace('_', ' ');
            }

            return payment.state;
        }

        /// <summary>
        /// Builds a vendor reference from the application transaction, used to correlate the Revolut transaction
        /// with the application transaction.
        /// </summary>
        private static string BuildVendorReference(dynamic transaction)
        {
            // Typed as dynamic so any transaction object exposing Document, Sign and
            // DocumentSuffix can be used without a shared interface.
            if (transaction == null)
            {
                return null;
            }

            // A missing member raises a runtime binder exception, which is swallowed; the sale
            // then goes without a merchant reference.
            try
            {
                return string.Format(Reference.VendorReferenceFormat, transaction.Document, transaction.Sign, transaction.DocumentSuffix);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a vendor reference for a refund from the original document reference and the refund transaction.
        /// </summary>
        private static string BuildRefundVendorReference(string originTransDocument, string originTransSerial, string originTransDocNumber, object transaction)
        {
            // The original reference exists only when the original document is known. Serial and
            // number are joined with their separators even if they are empty.
            string result = string.IsNullOrEmpty(originTransDocument) ? null : originTransDocument + Reference.VendorReferenceSeparator + originTransSerial + Reference.VendorReferenceSegment + originTransDocNumber;

            string refundVendorReference = BuildVendorReference(transaction);

            if (result == null)
            {
                return refundVendorReference;
            }

            // With both parts present they are merged by the refund format; with only one, that
            // one is used.
            return refundVendorReference == null ? result : string.Format(Reference.RefundVendorReferenceFormat, result, refundVendorReference);
        }

        /// <summary>
        /// Builds the idempotency key of a refund from the order, vendor reference and amount, so that the same
        /// refund yields the same key; a random key is used when no vendor reference is available.
        /// </summary>
        private static string BuildRefundIdempotencyKey(string orderID, string vendorReference, int transactionAmount)
        {
            // Without a reference a new GUID is produced each time, so a resent refund of this
            // kind is not deduplicated.
            if (string.IsNullOrEmpty(vendorReference))
            {
                Guid randomGuid = Guid.NewGuid();

                return randomGuid.ToString(Reference.GuidFormat);
            }

            // SHA-1 here serves only to turn the formatted order, reference and amount into a
            // fixed-length deterministic key.
            using (System.Security.Cryptography.SHA1CryptoServiceProvider sha = new System.Security.Cryptography.SHA1CryptoServiceProvider())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(string.Format(Reference.RefundIdempotencyFormat, orderID, vendorReference, transactionAmount)));

                // Each of the 20 hash bytes is written in the hex format and the result is
                // prefixed, giving the same key for the same inputs.
                return Reference.IdempotencyPrefix + string.Concat(hash.Select(value => value.ToString(Reference.HexFormat)));
            }
        }

        /// <summary>
        /// Builds the same layout for customer and merchant copies. The client flag selects the
        /// copy label and the refund flag swaps the authorisation line for the refund order id.
        /// </summary>
        private string ReceiptBuilder(RevolutTransactionResult result, bool client, bool refund)
        {
            string type = client ? Global.RevolutCustomerReceipt : Global.RevolutMerchantReceipt;

            string operation = refund ? Global.RevolutReceiptRefund : Global.RevolutReceiptPayment;

            StringBuilder printBuilder = new StringBuilder();

            printBuilder.AppendLine(Global.RevolutStoneLine);
            printBuilder.AppendLine(Global.RightLeftArrow + Global.RevolutReceiptTitle + Global.RightLeftArrow);
            printBuilder.AppendLine(Global.RevolutStoneLine);
            printBuilder.AppendLine(string.Format(Global.RevolutReceiptHeader, operation, type));
            printBuilder.AppendLine(string.Empty);
            printBuilder.AppendLine(Global.RevolutReceiptDateTime + result.created_at);
            printBuilder.AppendLine(Global.RevolutReceiptPaymentMethod + CardDescription(result));
            printBuilder.AppendLine(Global.RevolutReceiptOrderID + result.order_id);

            if (refund)
            {
                printBuilder.AppendLine(Global.RevolutReceiptRefundOrderID + result.refund_order_id);
            }
            else
            {
                printBuilder.AppendLine(Global.RevolutReceiptAuthorisation + result.authorisation_code);
            }

            printBuilder.AppendLine(string.Empty);
            // The amount is held in minor units and divided by 100 for display; 1250 prints as
            // 12.50 in the stored currency.
            printBuilder.AppendLine(string.Format(Global.RevolutReceiptAmount, ((decimal)result.amount) / 100, result.currency));
            printBuilder.AppendLine(Global.RevolutStoneLine);

            return printBuilder.ToString();
        }

        /// <summary>
        /// Without the last four digits no card line is printed, even when the brand is known.
        /// </summary>
        private static string CardDescription(RevolutTransactionResult result)
        {
            if (string.IsNullOrEmpty(result.card_last_four))
            {
                return Global.RevolutNotAvailable;
            }

            // A brand such as "visa_debit" becomes "VISA DEBIT" followed by a hyphen, the number
            // sign and the last four digits.
            return (string.IsNullOrEmpty(result.card_brand) ? string.Empty : result.card_brand.Replace('_', ' ').ToUpperInvariant() + Global.Hyphen) + Global.RevolutNumberSign + result.card_last_four;
        }

        #endregion
    }
}
