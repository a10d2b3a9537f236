/*
 * Drives card sales, refunds, cancellations, invoice lookups and receipt printing against the
 * Shift4 payment host, using JSON calls made through the app's HTTP utility. Before sending any
 * request, each of these operations calls Connection. Connection returns at once when the settings
 * already hold an access token; otherwise it trades the configured auth token for one, encrypts it
 * and saves the settings. Receive and Release log the call and hand off to CreateSale and
 * CreateRefund, which build the request from the settings and from a loosely typed transaction
 * read through dynamic helpers, post it, map the response code to a message and fill the client
 * and store tickets. Per-instance fields link the calls: the last invoice feeds Cancel, the last
 * sale request lets GetInvoiceInformation resend it, and the last receipt texts feed terminal
 * printing.
 */
using Newtonsoft.Json;
using JaldaZo.FenviNex.Sage.Helpers;
using JaldaZo.FenviNex.Sage.Machines;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using JaldaZo.FenviNex.Sage.Models.TPAs.Shift4;
using JaldaZo.FenviNex.Sage.Utilities;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Adapter behind the app's payment-terminal interfaces; it holds no open connection, so one
    /// instance serves many operations while its last-invoice, last-request and last-receipt fields
    /// carry context from one call to the next.
    /// </summary>
    public class TPAShift4 : IPDQ, IHardware, IDisposable
    {
        /// <summary>
        /// Appended only to the customer copy before terminal printing; the merchant copy is sent
        /// exactly as received.
        /// </summary>
        private const string Shift4ReceiptPadding = "\n\n\n";

        /// <summary>
        /// App services used here for HTTP calls, error logging and persisting the updated
        /// settings.
        /// </summary>
        private ISmartApp _SmartApp;
        private bool _IsServer = false;
        /// <summary>
        /// Starts at -1; this class only stores and returns it.
        /// </summary>
        private int _SatisfactionScore = -1;
        private string _TransactionMessage;
        private string _ClientTicket;
        private string _MerchantTicket;
        private string _FederalTaxID;
        private string _FederalTaxIDISO2Code;
        private bool _Offline = false;

        /// <summary>
        /// Backing delegate for TicketPrinted, combined and detached through the explicit add and
        /// remove accessors.
        /// </summary>
        private EventHandler<TicketPrintedEventArgs> _TicketPrinted;
        public event EventHandler<TicketPrintedEventArgs> TicketPrinted
        {
            add { _TicketPrinted += value; }
            remove { _TicketPrinted -= value; }
        }

        /// <summary>
        /// Receipt texts from the last sale or refund reply; both are cleared before each new
        /// request so a failed one leaves nothing from the previous card to print.
        /// </summary>
        private string _LastCustomerReceiptText;
        private string _LastMerchantReceiptText;
        /// <summary>
        /// Invoice generated for the last sale or refund; Cancel sends it as the reference to
        /// cancel and refuses to run while it is empty.
        /// </summary>
        private string _LastInvoice;
        private string _PrintMessage;
        /// <summary>
        /// Set only by CreateSale, never by CreateRefund, so GetInvoiceInformation can resend a
        /// sale but never a refund.
        /// </summary>
        private Shift4SaleRequest _LastPerformTransactionRequest;

        public string LastCustomerReceiptText => _LastCustomerReceiptText;
        public string LastMerchantReceiptText => _LastMerchantReceiptText;
        public string PrintMessage { get => _PrintMessage; private set => _PrintMessage = value; }
        public string LastInvoice => _LastInvoice;

        /// <summary>
        /// The offline flag is passed to every sync log entry and to the settings save in
        /// Connection.
        /// </summary>
        public TPAShift4(ISmartApp smartApp, bool offline)
        {
            _SmartApp = smartApp;
            Offline = offline;
        }

        /// <summary>
        /// Yields "SHIFT4_C82".
        /// </summary>
        public string HardwareID { get { return HardwareBrand + "_" + HardwareModel; } }
        public string HardwareType { get { return TPATypeText.TPA; } }
        public string HardwareBrand { get { return "SHIFT4"; } }
        public string HardwareModel { get { return "C82"; } }
        public Bitmap HardwareLogo => null;

        public bool IsServer
        {
            get { return _IsServer; }
            set { _IsServer = value; }
        }

        public string TransactionMessage
        {
            get { return _TransactionMessage; }
            set { _TransactionMessage = value; }
        }

        public string ClientTicket
        {
            get { return _ClientTicket; }
            set { _ClientTicket = value; }
        }

        public string MerchantTicket
        {
            get { return _MerchantTicket; }
            set { _MerchantTicket = value; }
        }

        public string FederalTaxID
        {
            get { return _FederalTaxID; }
            set { _FederalTaxID = value; }
        }

        public string FederalTaxIDISO2Code
        {
            get { return _FederalTaxIDISO2Code; }
            set { _FederalTaxIDISO2Code = value; }
        }

        public int SatisfactionScore
        {
            get { return _SatisfactionScore; }
            set { _SatisfactionScore = value; }
        }

        private bool Offline { get => _Offline; set => _Offline = value; }

        /// <summary>
        /// Reports success without work; the token exchange happens in Connection, which each
        /// terminal operation calls for itself.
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
        /// Ensures the settings hold an access token and returns true when they do. It posts the
        /// auth token and client GUID to URLCredentials only when no token is stored, then writes
        /// the returned token, encrypted, into the same settings object the caller passed in and
        /// persists it. autoStartServer and showForm are not read.
        /// </summary>
        public bool Connection(
            TPAsSettingsModel tPAsSettingsModel,
            bool autoStartServer = false,
            bool showForm = false
        )
        {
            // Every caller must pass a Shift4SettingsModel; any other settings type makes this
            // cast throw.
            Shift4SettingsModel settings = (Shift4SettingsModel)tPAsSettingsModel;
            new SyncLogsUtility(_SmartApp).AddLog(
                "TPA_START",
                HardwareBrand,
                SyncLogsUtility.GetCurrentMethod(),
                "Connection",
                _Offline
            );

            try
            {
                // The stored token is decrypted first when AccessTokenEncrypted is set; any
                // non-empty value counts as connected and skips the host call.
                if (!string.IsNullOrEmpty(GetSecretValue(settings.AccessToken, settings.AccessTokenEncrypted)))
                    return true;

                // Without an auth token no exchange is possible, so the method fails with a
                // configuration message instead of calling the host.
                string authToken = GetSecretValue(settings.AuthToken, settings.AuthTokenEncrypted);
                if (string.IsNullOrEmpty(authToken))
                {
                    TransactionMessage = "Shift4 AuthToken is missing. Configure the TPA settings before initializing.";
                    return false;
                }

                Shift4AccessTokenRequest request = new Shift4AccessTokenRequest
                {
                    dateTime = GetShift4DateTime(),
                    credential = new Shift4Credential
                    {
                        authToken = authToken,
                        clientGuid = settings.ClientGuid
                    }
                };

                Dictionary<string, string> headers = BuildHeaders(settings, false);
                // The logged body is a summary with the auth token masked, not the serialized
                // request, so the plain token never reaches the sync log.
                LogRequest(
                    "TPA_CONNECTION_FINALIZE",
                    METHOD_POST,
                    settings.URLCredentials,
                    headers,
                    $"DateTime: {request.dateTime}, ClientGuid: {settings.ClientGuid}, AuthReference: {MaskSecret(authToken)}"
                );

                // The token exchange uses a 15-second timeout and TLS 1.2; the error body, when
                // present, is read into the second type argument.
                _SmartApp.HttpUtility.EXECUTE<Shift4AccessTokenResponse, Shift4ErrorResponse>(
                    settings.URLCredentials,
                    string.Empty,
                    METHOD_POST,
                    JsonConvert.SerializeObject(request),
                    headers,
                    out Shift4AccessTokenResponse response,
                    out Shift4ErrorResponse errorResponse,
                    out string error,
                    out string jsonResult,
                    CONTENT_TYPE_JSON,
                    15000,
                    SecurityProtocolType.Tls12
                );

                // A transport or HTTP error, a missing result list and an empty list all count as
                // failure.
                if (!string.IsNullOrEmpty(error) || response?.result == null || response.result.Count == 0)
                {
                    // Prefers the host's long error text and falls back to the raw response body.
                    string detailedError = errorResponse?.result?.FirstOrDefault()?.error?.longText ?? jsonResult;
                    LogShift4Result("TPA_CONNECTION_FINALIZE", detailedError);
                    TransactionMessage = detailedError;
                    return false;
                }

                // Only the first result entry is read; its server name is logged beside the masked
                // token.
                string accessToken = response?.result?.First().credential?.accessToken;
                if (string.IsNullOrEmpty(accessToken))
                {
                    TransactionMessage = "Shift4 GetAccessToken did not return an access token.";
                    return false;
                }

                LogShift4Result(
                    "TPA_CONNECTION_FINALIZE",
                    $"AccessReference: {MaskSecret(accessToken)}, Device: {response.result.First().server?.name}"
                );

                // Stored encrypted with the generic key and flagged, so GetSecretValue decrypts it
                // in BuildHeaders and in later Connection calls.
                settings.AccessToken = CryptoUtility.Encrypt(accessToken, CryptoUtility.GenericKey);
                settings.AccessTokenEncrypted = true;

                // Persists the settings under their profile name so the token outlives this
                // instance; the next Connection call then takes the early return.
                new ProviderHelper(_SmartApp).SaveProvider(settings, settings.ProfileName, Offline);

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from decryption or the save, is logged and its
                // message handed back through TransactionMessage.
                _SmartApp.Logger.Error(string.Format("Message: {0}, InnerException: {1}, Stack: {2}", ex.Message, ex.InnerException == null ? string.Empty : ex.InnerException.Message, ex.StackTrace));
                TransactionMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs a card sale for transactionAmount in cents. exit, transactionForm and tenderID are
        /// not read here. On connection failure or an exception, the method returns the newly built
        /// result with no field set by this method.
        /// </summary>
        public PerformTransactionResult Receive(
            TPAsSettingsModel tPAsSettingsModel,
            int transactionAmount,
            ref bool exit,
            string tillID,
            string salesman,
            Form transactionForm,
            short tenderID,
            object transaction = null
        )
        {
            PerformTransactionResult performTransactionResult = new PerformTransactionResult();
            try
            {
                // Connection has already put its detailed error in TransactionMessage, and this
                // generic text replaces it.
                if (!Connection(tPAsSettingsModel))
                {
                    TransactionMessage = "Could not connect to the terminal.";
                    return performTransactionResult;
                }

                new SyncLogsUtility(_SmartApp).AddLog(
                    "TPA_START",
                    HardwareBrand,
                    SyncLogsUtility.GetCurrentMethod(),
                    $"Transaction Amount: {transactionAmount}",
                    _Offline
                );

                // A settings object of another type already fails at the cast inside Connection,
                // which throws into this method's catch.
                return CreateSale(
                    (Shift4SettingsModel)tPAsSettingsModel,
                    transactionAmount,
                    tillID,
                    salesman,
                    transaction
                );
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here; TransactionMessage keeps whatever the failing
                // step last set.
                _SmartApp.Logger.Error(string.Format("Message: {0}, InnerException: {1}, Stack: {2}", ex.Message, ex.InnerException == null ? string.Empty : ex.InnerException.Message, ex.StackTrace));
            }
            return performTransactionResult;
        }

        /// <summary>
        /// Refunds transactionAmount cents against an earlier sale identified by its document,
        /// serial and number. originalPurchaseResult is the JSON of the original
        /// Shift4TransactionResult and is loaded from the stored cashless data when absent.
        /// </summary>
        public PerformTransactionResult Release(
            TPAsSettingsModel tPAsSettingsModel,
            int transactionAmount,
            string tillID,
            string salesman,
            Form transactionForm,
            string originTransDocument,
            string originTransSerial,
            string originTransDocNumber,
            short tenderID,
            object transaction,
            string originalPurchaseResult = null
        )
        {
            PerformTransactionResult performTransactionResult = new PerformTransactionResult();
            try
            {
                if (!Connection(tPAsSettingsModel))
                {
                    TransactionMessage = "Could not connect to the terminal.";
                    return performTransactionResult;
                }

                new SyncLogsUtility(_SmartApp).AddLog(
                    "TPA_START",
                    HardwareBrand,
                    SyncLogsUtility.GetCurrentMethod(),
                    $"Transaction Amount: {transactionAmount}",
                    _Offline
                );

                if (string.IsNullOrEmpty(originalPurchaseResult))
                {
                    // originTransDocNumber must parse as a 64-bit integer; a non-numeric value
                    // throws FormatException and ends in the catch with an empty result.
                    originalPurchaseResult = new ProviderHelper(_SmartApp).GetUX_SD_Cashless_Transaction_ExtraData(originTransDocument, originTransSerial, Convert.ToInt64(originTransDocNumber), tenderID);
                }

                return CreateRefund(
                    (Shift4SettingsModel)tPAsSettingsModel,
                    transactionAmount,
                    tillID,
                    salesman,
                    originalPurchaseResult,
                    originTransDocument,
                    originTransSerial,
                    originTransDocNumber,
                    transaction
                );
            }
            catch (Exception ex)
            {
                _SmartApp.Logger.Error(string.Format("Message: {0}, InnerException: {1}, Stack: {2}", ex.Message, ex.InnerException == null ? string.Empty : ex.InnerException.Message, ex.StackTrace));
            }
            return performTransactionResult;
        }

        /// <summary>
        /// Cancels the last sale or refund made by this instance by sending a DELETE to URLInvoice
        /// with its invoice in the reference header. The transaction argument is not read. True
        /// means only that the HTTP call reported no error; the reply body is not inspected.
        /// </summary>
        public bool Cancel(TPAsSettingsModel tPAsSettingsModel, object transaction)
        {
            Shift4SettingsModel settings = (Shift4SettingsModel)tPAsSettingsModel;
            try
            {
                if (!Connection(settings))
                {
                    TransactionMessage = "Could not connect to the terminal.";
                    return false;
                }

                // _LastInvoice is set only by CreateSale and CreateRefund, so an instance that has
                // run neither cannot cancel anything.
                if (string.IsNullOrEmpty(_LastInvoice))
                {
                    TransactionMessage = "Shift4 transaction invoice is missing. Cancel the pumping after a valid sale or refund.";
                    return false;
                }

                new SyncLogsUtility(_SmartApp).AddLog(
                    "TPA_START",
                    HardwareBrand,
                    SyncLogsUtility.GetCurrentMethod(),
                    $"Invoice: {_LastInvoice}",
                    _Offline
                );

                // A new dictionary is built for each call, so adding the reference and action keys
                // cannot clash with keys left from an earlier call.
                Dictionary<string, string> headers = BuildHeaders(settings, true);
                headers.Add("venderreference", _LastInvoice);
                headers.Add("action", "Cancel");

                LogRequest(
                    "TPA_CANCEL_FINALIZE",
                    "DELETE",
                    settings.URLInvoice,
                    headers,
                    string.Empty
                );

                _SmartApp.HttpUtility.EXECUTE<Shift4TransactionResponse, Shift4ErrorResponse>(
                    settings.URLInvoice,
                    string.Empty,
                    "DELETE",
                    string.Empty,
                    headers,
                    out Shift4TransactionResponse response,
                    out Shift4ErrorResponse errorResponse,
                    out string error,
                    out string jsonResult,
                    CONTENT_TYPE_JSON,
                    15000,
                    SecurityProtocolType.Tls12
                );

                if (!string.IsNullOrEmpty(error))
                {
                    string detailedError = errorResponse?.result?.FirstOrDefault()?.error?.longText ?? jsonResult;
                    LogShift4Result("TPA_CANCEL_FINALIZE", detailedError);
                    TransactionMessage = detailedError;
                    return false;
                }

                LogShift4Result(
                    "TPA_CANCEL_FINALIZE",
                    $"Invoice: {_LastInvoice}"
                );
                return true;
            }
            catch (Exception ex)
            {
                _SmartApp.Logger.Error(string.Format("Message: {0}, InnerException: {1}, Stack: {2}", ex.Message, ex.InnerException == null ? string.Empty : ex.InnerException.Message, ex.StackTrace));
                return false;
            }
        }

        /// <summary>
        /// Looks an invoice up on the host, first waiting and then polling until the transaction
        /// carries a response code. Returns the first result entry, or null on connection failure,
        /// HTTP error or exception. With resendIfNotFound set, a not-found error for the invoice of
        /// this instance's last sale resends that sale and returns its result.
        /// </summary>
        public Shift4TransactionResult GetInvoiceInformation(
            TPAsSettingsModel tPAsSettingsModel,
            string invoice,
            bool resendIfNotFound = true
        )
        {
            Shift4SettingsModel settings = (Shift4SettingsModel)tPAsSettingsModel;
            try
            {
                if (!Connection(settings))
                {
                    TransactionMessage = "Could not connect to the terminal.";
                    return null;
                }

                // The invoice travels in the venderreference header; the GET has no body.
                Dictionary<string, string> headers = BuildHeaders(settings, true);
                headers.Add("venderreference", invoice);

                // Give Shift4 host sufficient time to register the transaction before querying
                System.Threading.Thread.Sleep(settings.IsSandbox ? 4000 : 2000);

                // With a sandbox, the 4 s wait plus two 3 s pauses add 10 s of sleeping when no
                // code ever appears, 8 s outside the sandbox, on top of up to 15 s per request.
                const int maxRetries = 3;
                Shift4TransactionResult result = null;

                for (int attempt = 1; attempt <= maxRetries; attempt++)
                {
                    LogRequest(
                        "TPA_INVOICE_GET_FINALIZE",
                        METHOD_GET,
                        settings.URLInvoice,
                        headers,
                        string.Empty
                    );

                    _SmartApp.HttpUtility.EXECUTE<Shift4TransactionResponse, Shift4ErrorResponse>(
                        settings.URLInvoice,
                        string.Empty,
                        METHOD_GET,
                        string.Empty,
                        headers,
                        out Shift4TransactionResponse response,
                        out Shift4ErrorResponse errorResponse,
                        out string error,
                        out string jsonResult,
                        CONTENT_TYPE_JSON,
                        15000,
                        SecurityProtocolType.Tls12
                    );

                    if (!string.IsNullOrEmpty(error))
                    {
                        string detailedError = errorResponse?.result?.FirstOrDefault()?.error?.longText ?? jsonResult;
                        LogShift4Result("TPA_INVOICE_GET_FINALIZE", detailedError);

                        TransactionMessage = detailedError;

                        // Any HTTP error returns at once without further attempts; only a
                        // successful reply lacking a response code is retried.
                        if (resendIfNotFound && detailedError != null)
                        {
                            // Resending needs three things: the error text contains NOT FOUND in
                            // any letter case, a sale request is stored, and that request's
                            // invoice matches the queried one exactly.
                            if (detailedError.IndexOf("NOT FOUND", StringComparison.OrdinalIgnoreCase) >= 0 && _LastPerformTransactionRequest != null)
                            {
                                if (string.Equals(_LastPerformTransactionRequest.transaction?.invoice, invoice, StringComparison.Ordinal))
                                {
                                    return ResendLastSaleTransaction(settings);
                                }
                            }
                        }

                        return null;
                    }

                    // An empty or missing result list gives null here and leads to another
                    // attempt.
                    result = response?.result?.FirstOrDefault();
                    LogShift4Result("TPA_INVOICE_GET_FINALIZE", $"Response: {result?.transaction?.responseCode}, Invoice: {result?.transaction?.invoice}, Attempt: {attempt}");

                    // A non-empty code of any value, approved or declined, ends the polling.
                    if (!string.IsNullOrEmpty(result?.transaction?.responseCode))
                        break;

                    if (attempt < maxRetries)
                        System.Threading.Thread.Sleep(3000);
                }

                // After three attempts without a code, result holds the last reply, so the message
                // becomes "Response Code: " with nothing after it; only a null result gets the
                // fixed text.
                TransactionMessage = result != null
                    ? GetShift4ResponseMessage(result)
                    : "Shift4 transaction response did not return a result.";
                return result;
            }
            catch (Exception ex)
            {
                _SmartApp.Logger.Error(string.Format("Message: {0}, InnerException: {1}, Stack: {2}", ex.Message, ex.InnerException == null ? string.Empty : ex.InnerException.Message, ex.StackTrace));
                return null;
            }
        }

        /// <summary>
        /// Posts the stored sale request again unchanged, with the same invoice and dateTime, to
        /// URLSale with the same 3-minute timeout as CreateSale. Unlike CreateSale it does not
        /// refresh receipts, tickets or terminal printing; it only sets TransactionMessage and
        /// returns the first result.
        /// </summary>
        private Shift4TransactionResult ResendLastSaleTransaction(Shift4SettingsModel settings)
        {
            Dictionary<string, string> headers = BuildHeaders(settings, true);
            string bodyStr = JsonConvert.SerializeObject(_LastPerformTransactionRequest);

            LogRequest(
                "TPA_TRANSACTION_SALE_FINALIZE",
                METHOD_POST,
                settings.URLSale,
                headers,
                bodyStr
            );

            _SmartApp.HttpUtility.EXECUTE<Shift4TransactionResponse, Shift4ErrorResponse>(
                settings.URLSale,
                string.Empty,
                METHOD_POST,
                bodyStr,
                headers,
                out Shift4TransactionResponse response,
                out Shift4ErrorResponse errorResponse,
                out string error,
                out string jsonResult,
                CONTENT_TYPE_JSON,
                180000,
                SecurityProtocolType.Tls12
            );

            if (!string.IsNullOrEmpty(error))
            {
                string detailedError = errorResponse?.result?.FirstOrDefault()?.error?.longText ?? jsonResult;
                LogShift4Result("TPA_TRANSACTION_SALE_FINALIZE", detailedError);
                TransactionMessage = detailedError;
                return null;
            }

            Shift4TransactionResult result = response?.result?.FirstOrDefault();
            LogShift4Result("TPA_TRANSACTION_SALE_FINALIZE", $"Response: {result?.transaction?.responseCode}, Invoice: {result?.transaction?.invoice}");

            TransactionMessage = result != null
                ? GetShift4ResponseMessage(result)
                : "Shift4 transaction response did not return a result.";
            return result;
        }

        /// <summary>
        /// Sends text to the terminal printer as one print line. Empty or whitespace text is
        /// rejected before any connection attempt. The outcome goes to PrintMessage rather than
        /// TransactionMessage, and only the error string is checked, not the reply body.
        /// </summary>
        public bool PrintReceipt(TPAsSettingsModel tPAsSettingsModel, string receiptText)
        {
            Shift4SettingsModel settings = (Shift4SettingsModel)tPAsSettingsModel;
            if (string.IsNullOrWhiteSpace(receiptText))
            {
                PrintMessage = "Shift4 receipt text is empty.";
                return false;
            }

            try
            {
                if (!Connection(settings))
                {
                    PrintMessage = "Could not connect to the terminal.";
                    return false;
                }

                // The device block is null for on-premise setups, as GetShift4Device decides.
                Shift4PrintRequest request = new Shift4PrintRequest
                {
                    dateTime = GetShift4DateTime(),
                    device = GetShift4Device(settings),
                    receipt = new List<Shift4PrintLine>
                    {
                        new Shift4PrintLine
                        {
                            printValue = receiptText
                        }
                    }
                };

                Dictionary<string, string> headers = BuildHeaders(settings, true);
                string body = JsonConvert.SerializeObject(request);

                LogRequest(
                    "TPA_PRINT_FINALIZE",
                    METHOD_POST,
                    settings.URLPrint,
                    headers,
                    body
                );

                // Uses a 30-second timeout, between the 15 s of lookups and the 3 minutes of card
                // operations.
                _SmartApp.HttpUtility.EXECUTE<Shift4TransactionResponse, Shift4ErrorResponse>(
                    settings.URLPrint,
                    string.Empty,
                    METHOD_POST,
                    body,
                    headers,
                    out Shift4TransactionResponse response,
                    out Shift4ErrorResponse errorResponse,
                    out string error,
                    out string jsonResult,
                    CONTENT_TYPE_JSON,
                    30000,
                    SecurityProtocolType.Tls12
                );

                if (!string.IsNullOrEmpty(error))
                {
                    string detailedError = errorResponse?.result?.FirstOrDefault()?.error?.longText ?? jsonResult;
                    LogShift4Result("TPA_PRINT_FINALIZE", detailedError);
                    PrintMessage = detailedError;
                    return false;
                }

                LogShift4Result("TPA_PRINT_FINALIZE", "Receipt printed");
                PrintMessage = "Receipt printed";
                return true;
            }
            catch (Exception ex)
            {
                _SmartApp.Logger.Error(string.Format("Message: {0}, InnerException: {1}, Stack: {2}", ex.Message, ex.InnerException == null ? string.Empty : ex.InnerException.Message, ex.StackTrace));
                PrintMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Blank customer text is passed through without padding so PrintReceipt rejects it with
        /// its empty-text message; other text gets three newlines appended, so "TOTAL 12.34" is
        /// sent as "TOTAL 12.34\n\n\n".
        /// </summary>
        public bool PrintLastReceipt(TPAsSettingsModel tPAsSettingsModel, bool customerCopy)
        {
            if (!customerCopy)
                return PrintReceipt(tPAsSettingsModel, _LastMerchantReceiptText);

            return PrintReceipt(tPAsSettingsModel, string.IsNullOrWhiteSpace(_LastCustomerReceiptText)
                ? _LastCustomerReceiptText
                : _LastCustomerReceiptText + Shift4ReceiptPadding);
        }

        /// <summary>
        /// Runs only when PrintReceiptsOnTerminal is set. The merchant copy prints only after the
        /// customer copy succeeds, and its outcome is left only in PrintMessage.
        /// </summary>
        private void PrintLastReceipts(Shift4SettingsModel settings)
        {
            if (!settings.PrintReceiptsOnTerminal)
                return;

            if (!PrintLastReceipt(settings, true))
                return;

            _ = PrintLastReceipt(settings, false);
        }

        /// <summary>
        /// Picks the customer and merchant texts by key, ignoring case; a missing key or receipt
        /// list leaves that text null. Setting receipt to null afterwards changes the result object
        /// itself, so the ExtraData that callers receive carries no receipt lines.
        /// </summary>
        private void UpdateLastReceipts(Shift4TransactionResult performTransactionResult)
        {
            _LastCustomerReceiptText = performTransactionResult.receipt?
                .FirstOrDefault(receiptItem =>
                    string.Equals(receiptItem.key, "receiptText", StringComparison.OrdinalIgnoreCase))?
                .printValue;

            _LastMerchantReceiptText = performTransactionResult.receipt?
                .FirstOrDefault(receiptItem =>
                    string.Equals(receiptItem.key, "merchantReceiptText", StringComparison.OrdinalIgnoreCase))?
                .printValue;

            performTransactionResult.receipt = null;
        }

        /// <summary>
        /// Builds and posts a sale. Success is true only for code 000 or Success. A declined reply
        /// still fills the message, tickets and ExtraData. HTTP errors, empty replies and
        /// exceptions return a result with nothing set here.
        /// </summary>
        private PerformTransactionResult CreateSale(
            Shift4SettingsModel settings,
            int transactionAmount,
            string tillID,
            string salesman,
            object transaction
        )
        {
            PerformTransactionResult performTransactionResult = new PerformTransactionResult();

            try
            {
                // The invoice is recorded before sending so Cancel can target this sale even if
                // the call fails or times out.
                string vendorReference = GetInvoiceReference();
                _LastInvoice = vendorReference;
                _LastCustomerReceiptText = null;
                _LastMerchantReceiptText = null;

                // The amount arrives in cents, so 1234 becomes a total of 12.34. Tax is always
                // zero; tip, card type, card-on-file, customer and API options come from the
                // dynamic transaction and are null when it lacks those members.
                Shift4SaleRequest request = new Shift4SaleRequest
                {
                    dateTime = GetShift4DateTime(),
                    amount = new Shift4Amount
                    {
                        total = decimal.Divide(transactionAmount, 100),
                        tax = decimal.Zero,
                        tip = GetTipAmount(transaction)
                    },
                    clerk = new Shift4Clerk
                    {
                        numericId = GetClerkNumericId(tillID, salesman)
                    },
                    transaction = new Shift4TransactionRequestInfo
                    {
                        invoice = vendorReference,
                        vendorReference = BuildVendorReference(transaction),
                        cardOnFile = GetCardOnFile(transaction)
                    },
                    card = new Shift4CardRequest
                    {
                        present = "Cust",
                        type = GetCardType(transaction)
                    },
                    device = GetShift4Device(settings),
                    customer = GetCustomer(transaction),
                    apiOptions = GetApiOptions(transaction)
                };

                // Stored before sending so GetInvoiceInformation can resend it when no reply
                // arrives.
                _LastPerformTransactionRequest = request;

                Dictionary<string, string> headers = BuildHeaders(settings, true);
                LogRequest(
                    "CreateSale",
                    METHOD_POST,
                    settings.URLSale,
                    headers,
                    JsonConvert.SerializeObject(request)
                );

                _SmartApp.HttpUtility.EXECUTE<Shift4TransactionResponse, Shift4ErrorResponse>(
                    settings.URLSale,
                    string.Empty,
                    METHOD_POST,
                    JsonConvert.SerializeObject(request),
                    headers,
                    out Shift4TransactionResponse response,
                    out Shift4ErrorResponse errorResponse,
                    out string error,
                    out string jsonResult,
                    CONTENT_TYPE_JSON,
                    180000, // 3 Minutes in case user took a long time to insert card (can be very long for ATM like)
                    SecurityProtocolType.Tls12
                );

                if (!string.IsNullOrEmpty(error))
                {
                    string detailedError = errorResponse?.result?.FirstOrDefault()?.error?.longText ?? jsonResult;
                    LogShift4Result("CreateSale", detailedError);

                    TransactionMessage = detailedError;
                    return performTransactionResult;
                }

                Shift4TransactionResult result = response?.result?.FirstOrDefault();
                if (result == null)
                {
                    TransactionMessage = "Shift4 transaction response did not return a result.";
                    return performTransactionResult;
                }

                // Approval needs an exact match on "000" or "Success"; any other code, including a
                // missing one, counts as declined.
                bool approved = string.Equals(result.transaction?.responseCode, "000", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(result.transaction?.responseCode, "Success", StringComparison.Ordinal);
                // Receipts are captured even for declines, but only approved transactions are
                // printed below.
                UpdateLastReceipts(result);

                TransactionMessage = GetShift4ResponseMessage(result);
                ClientTicket = BuildTicket(result, true, false);
                MerchantTicket = BuildTicket(result, false, false);
                LogShift4Result("CreateSale", $"Response: {result.transaction?.responseCode}, Authorization: {result.transaction?.authorizationCode}, Invoice: {result.transaction?.invoice}");

                if (approved)
                    PrintLastReceipts(settings);

                performTransactionResult.Success = approved;
                performTransactionResult.Message = TransactionMessage;
                performTransactionResult.ExtraData = result;

                return performTransactionResult;
            }
            catch (Exception ex)
            {
                _SmartApp.Logger.Error(string.Format("Message: {0}, InnerException: {1}, Stack: {2}", ex.Message, ex.InnerException == null ? string.Empty : ex.InnerException.Message, ex.StackTrace));
            }
            return performTransactionResult;
        }

        /// <summary>
        /// Follows the same flow as CreateSale, posted to URLRefund. The request adds
        /// originalInvoice from the stored purchase result and a vendor reference joining the
        /// origin document with the refund's own. It carries no tip, customer, card-on-file or API
        /// options and is not kept for resending.
        /// </summary>
        private PerformTransactionResult CreateRefund(
            Shift4SettingsModel settings,
            int transactionAmount,
            string tillID,
            string salesman,
            string originalPurchaseResult,
            string originTransDocument,
            string originTransSerial,
            string originTransDocNumber,
            object transaction
        )
        {
            PerformTransactionResult performTransactionResult = new PerformTransactionResult();

            try
            {
                string originTransactionInvoice = null;

                // Malformed JSON throws into the catch, while JSON without an invoice just leaves
                // originalInvoice null.
                if (!string.IsNullOrEmpty(originalPurchaseResult))
                    originTransactionInvoice = JsonConvert.DeserializeObject<Shift4TransactionResult>(originalPurchaseResult)?.transaction?.invoice;

                string vendorReference = GetInvoiceReference();
                _LastInvoice = vendorReference;
                _LastCustomerReceiptText = null;
                _LastMerchantReceiptText = null;

                Shift4RefundRequest request = new Shift4RefundRequest
                {
                    dateTime = GetShift4DateTime(),
                    amount = new Shift4Amount
                    {
                        total = decimal.Divide(transactionAmount, 100),
                        tax = decimal.Zero,
                    },
                    clerk = new Shift4Clerk
                    {
                        numericId = GetClerkNumericId(tillID, salesman)
                    },
                    transaction = new Shift4TransactionRequestInfo
                    {
                        invoice = vendorReference,
                        originalInvoice = originTransactionInvoice,
                        vendorReference = BuildRefundVendorReference(originTransDocument, originTransSerial, originTransDocNumber, transaction)
                    },
                    card = new Shift4CardRequest
                    {
                        present = "Cust",
                        type = GetCardType(transaction)
                    },
                    device = GetShift4Device(settings),
                };

                Dictionary<string, string> headers = BuildHeaders(settings, true);
                LogRequest(
                    "CreateRefund",
                    METHOD_POST,
                    settings.URLRefund,
                    headers,
                    JsonConvert.SerializeObject(request)
                );

                _SmartApp.HttpUtility.EXECUTE<Shift4TransactionResponse, Shift4ErrorResponse>(
                    settings.URLRefund,
                    string.Empty,
                    METHOD_POST,
                    JsonConvert.SerializeObject(request),
                    headers,
                    out Shift4TransactionResponse response,
                    out Shift4ErrorResponse errorResponse,
                    out string error,
                    out string jsonResult,
                    CONTENT_TYPE_JSON,
                    180000, // 3 Minutes in case user took a long time to insert card (can be very long for ATM like)
                    SecurityProtocolType.Tls12
                );

                if (!string.IsNullOrEmpty(error))
                {
                    string detailedError = errorResponse?.result?.FirstOrDefault()?.error?.longText ?? jsonResult;
                    LogShift4Result("CreateRefund", detailedError);
                    TransactionMessage = detailedError;
                    return performTransactionResult;
                }

                Shift4TransactionResult result = response?.result?.FirstOrDefault();
                if (result == null)
                {
                    TransactionMessage = "Shift4 transaction response did not return a result.";
                    return performTransactionResult;
                }

                bool approved = string.Equals(result.transaction?.responseCode, "000", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(result.transaction?.responseCode, "Success", StringComparison.Ordinal);
                UpdateLastReceipts(result);

                TransactionMessage = GetShift4ResponseMessage(result);
                ClientTicket = BuildTicket(result, true, true);
                MerchantTicket = BuildTicket(result, false, true);
                LogShift4Result("CreateRefund", $"Response: {result.transaction?.responseCode}, Authorization: {result.transaction?.authorizationCode}, Invoice: {result.transaction?.invoice}");

                if (approved)
                    PrintLastReceipts(settings);

                performTransactionResult.Success = approved;
                performTransactionResult.Message = TransactionMessage;
                performTransactionResult.ExtraData = result;

                return performTransactionResult;
            }
            catch (Exception ex)
            {
                _SmartApp.Logger.Error(string.Format("Message: {0}, InnerException: {1}, Stack: {2}", ex.Message, ex.InnerException == null ? string.Empty : ex.InnerException.Message, ex.StackTrace));
            }
            return performTransactionResult;
        }

        /// <summary>
        /// Quick on-premise reachability check. Opens a TCP connection to the terminal IP and performs
        /// a TLS 1.2 handshake against it.
        /// Returns true only when the device is reachable and presenting a valid certificate.
        /// </summary>
        public bool CheckOnPremiseReachable(Shift4SettingsModel settings)
        {
            // Unlike the other operations, this makes no HTTP call and never goes through
            // Connection.
            if (string.IsNullOrWhiteSpace(settings.DeviceIpAddress))
            {
                TransactionMessage = "Device IP address is not configured.";
                return false;
            }

            try
            {
                using (var client = new TcpClient())
                {
                    // The 4-second wait bounds the check; an attempt that has not finished is
                    // dropped when the using block disposes the client.
                    var connectTask = client.BeginConnect(settings.DeviceIpAddress, settings.DevicePort, null, null);
                    bool success = connectTask.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(4));

                    // Connected is checked too, because the wait handle also signals when the
                    // connect attempt finished with a failure.
                    if (!success || !client.Connected)
                    {
                        TransactionMessage = $"Device at {settings.DeviceIpAddress}:{settings.DevicePort} is not reachable on the network.";
                        return false;
                    }

                    // Complete the async connect so the socket is ready for TLS
                    client.EndConnect(connectTask);

                    // Protocol-level TLS handshake: verifies the certificate covers this IP address.
                    using (var sslStream = new SslStream(client.GetStream(), false))
                    {
                        // The IP itself is the target host name, so the certificate has to list
                        // it. No client certificates are offered and TLS 1.2 is required. With no
                        // validation callback the default chain and name checks apply, and a
                        // failure raises AuthenticationException.
                        sslStream.AuthenticateAsClient(
                            settings.DeviceIpAddress,
                            null,
                            SslProtocols.Tls12,
                            false
                        );
                    }
                }
                return true;
            }
            catch (AuthenticationException authEx)
            {
                // The inner exception's message is used when present, otherwise the outer one.
                TransactionMessage = "TLS certificate validation failed: " +
                    (authEx.InnerException?.Message ?? authEx.Message) +
                    ". Ensure the certificate includes the IP address in its Subject Alternative Names.";
                return false;
            }
            catch (Exception ex)
            {
                // Other failures, such as socket errors from EndConnect or the stream, are logged
                // without a stack trace and reported with the device address.
                _SmartApp.Logger.Error(string.Format("Message: {0}, InnerException: {1}",
                    ex.Message,
                    ex.InnerException == null ? string.Empty : ex.InnerException.Message));
                TransactionMessage = $"Cannot connect to device at {settings.DeviceIpAddress}:{settings.DevicePort}. {ex.Message}";
                return false;
            }
        }

        private const string METHOD_GET = "GET";
        private const string METHOD_POST = "POST";
        private const string CONTENT_TYPE_JSON = "application/json";

        /// <summary>
        /// On-premise setups get no device block; cloud setups name the terminal by manufacturer
        /// and serial number.
        /// </summary>
        private static Shift4Device GetShift4Device(Shift4SettingsModel settings)
        {
            if (settings.OnPremise)
                return null;

            return new Shift4Device
            {
                cloud = true,
                manufacturer = settings.DeviceManufacturer,
                serialNumber = settings.DeviceSerialNumber
            };
        }

        /// <summary>
        /// Every request carries the interface version, interface name and company name. The
        /// Authorization value is the decrypted access token with no scheme prefix. Only Connection
        /// builds headers without it, since it has no token yet.
        /// </summary>
        private Dictionary<string, string> BuildHeaders(Shift4SettingsModel settings, bool useAccessToken)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                { "interfaceversion", settings.InterfaceVersion },
                { "interfaceName", settings.InterfaceName },
                { "companyName", settings.CompanyName }
            };

            if (useAccessToken)
                headers.Add("Authorization", GetSecretValue(settings.AccessToken, settings.AccessTokenEncrypted));

            return headers;
        }

        private void LogRequest(
            string functionName,
            string method,
            string url,
            Dictionary<string, string> headers,
            string body
        )
        {
            // Only the Authorization header is masked; the body is logged exactly as passed, so
            // each caller decides what it contains.
            string header = string.Join(", ", headers
                .Select(x => string.Equals(x.Key, "Authorization", StringComparison.OrdinalIgnoreCase) ? $"{x.Key}: {MaskSecret(x.Value)}" : $"{x.Key}: {x.Value}"));

            new SyncLogsUtility(_SmartApp).AddLog(
                "TPA_START",
                HardwareBrand,
                functionName,
                $"Method: {method}, URL: {url}{Environment.NewLine}Header: {header}{Environment.NewLine}Body: {body}",
                _Offline
            );
        }

        private void LogShift4Result(string functionName, string result)
        {
            new SyncLogsUtility(_SmartApp).AddLog(
                "TPA_START",
                HardwareBrand,
                functionName,
                "Result: " + result,
                _Offline
            );
        }

        /// <summary>
        /// Keeps the first and last four characters of values longer than 8, so "abcdefghijkl"
        /// becomes "abcd****ijkl". Values of 1 to 8 characters become "****", and null or empty
        /// gives "&lt;empty&gt;".
        /// </summary>
        private static string MaskSecret(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "<empty>";

            if (value.Length > 8)
                return value.Substring(0, 4) + "****" + value.Substring(value.Length - 4);

            return "****";
        }

        /// <summary>
        /// Null or empty values come back unchanged and never reach the decryptor; the decrypt flag
        /// mirrors the matching Encrypted setting.
        /// </summary>
        private string GetSecretValue(string value, bool decrypt)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            if (!decrypt)
                return value;

            return CryptoUtility.Decrypt(value, CryptoUtility.GenericKey);
        }

        /// <summary>
        /// Reads DocumentsUID, DocSerial and DocNumber through dynamic binding; a missing member
        /// throws a binder exception, which becomes null. The result starts with a dash: FT, A and
        /// 12 give "-FT-A-12".
        /// </summary>
        private static string BuildVendorReference(dynamic transaction)
        {
            if (transaction == null) return null;

            try
            {
                return $"-{transaction.DocumentsUID}-{transaction.DocSerial}-{transaction.DocNumber}";
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Joins the origin reference and the refund's own reference with a space: origin FT, A, 12
        /// and a refund giving "-NC-B-3" yield "FT-A-12 -NC-B-3". An empty origin document returns
        /// the refund reference alone, which may be null.
        /// </summary>
        private static string BuildRefundVendorReference(string originTransDocument, string originTransSerial, string originTransDocNumber, dynamic transaction)
        {
            string originReference = string.IsNullOrEmpty(originTransDocument)
                ? null
                : $"{originTransDocument}-{originTransSerial}-{originTransDocNumber}";

            var refundReference = BuildVendorReference(transaction);
            if (originReference == null)
                return refundReference;

            return refundReference != null
                ? $"{originReference} {refundReference}"
                : originReference;
        }

        private static decimal? GetTipAmount(dynamic transaction)
        {
            if (transaction == null)
                return null;

            try
            {
                // The member value is in cents, so 250 gives a tip of 2.50; a missing member or
                // one that cannot be cast to decimal gives null.
                return (decimal)transaction.IssueDataTrans / 100M;
            }
            catch
            {
                return null;
            }
        }

        private static string GetCardType(dynamic transaction)
        {
            if (transaction == null)
                return null;

            try
            {
                // Null when the member is absent or cannot be cast to string.
                return (string)transaction.TenderTypeHint;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Each member is read in its own try so a missing address still keeps the zip code, and
        /// the reverse; when both are empty no customer block is sent.
        /// </summary>
        private static Shift4CustomerRequest GetCustomer(dynamic transaction)
        {
            if (transaction == null)
                return null;

            string addressLine1 = null;
            string postalCode = null;

            try
            {
                addressLine1 = (string)transaction.CustomerAddress;
            }
            catch
            {
            }

            try
            {
                postalCode = (string)transaction.CustomerZipCode;
            }
            catch
            {
            }

            if (string.IsNullOrEmpty(addressLine1) && string.IsNullOrEmpty(postalCode))
                return null;

            return new Shift4CustomerRequest
            {
                addressLine1 = addressLine1,
                postalCode = postalCode
            };
        }

        private static Shift4CardOnFile GetCardOnFile(dynamic transaction)
        {
            if (transaction == null)
                return null;

            try
            {
                // A card-on-file block is sent only for a non-empty CardType.
                string cardType = (string)transaction.CardType;
                if (!string.IsNullOrEmpty(cardType))
                    return new Shift4CardOnFile { type = cardType };
            }
            catch
            {
            }

            return null;
        }

        private static string[] GetApiOptions(dynamic transaction)
        {
            if (transaction == null)
                return null;

            try
            {
                // An offline sale asks for the AllowNoCVVSettlement option; false, a missing
                // member or a non-bool value sends no options.
                return (bool)transaction.IsOfflineSale
                    ? new[] { "AllowNoCVVSettlement" }
                    : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Prefers a numeric salesman over the till: salesman "17" gives 17, salesman "ABC" with
        /// till "5" gives 5, and neither numeric gives 0.
        /// </summary>
        private static int GetClerkNumericId(string tillID, string salesman)
        {
            if (int.TryParse(salesman, out int salesmanId))
                return salesmanId;

            if (int.TryParse(tillID, out int tillId))
                return tillId;

            return 0;
        }

        private static string GetInvoiceReference()
        {
            // Takes the last ten decimal digits of the UTC tick count, zero-padded, so ticks
            // 638400000012345678 give "0012345678". Ticks are 100 ns units, so the value comes
            // round again every 10,000,000,000 ticks, which is every 1,000 seconds.
            return (DateTime.UtcNow.Ticks % 10000000000).ToString("D10");
        }

        /// <summary>
        /// Local time with milliseconds and the UTC offset, for example a value ending in
        /// ".123+01:00".
        /// </summary>
        private static string GetShift4DateTime()
        {
            DateTimeOffset now = DateTimeOffset.Now;
            return now.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz");
        }

        /// <summary>
        /// "000" and "Success" both read as approved with the authorization code, matching the
        /// approval test in CreateSale and CreateRefund. Code 006 appends the host's reason, and
        /// unlisted or missing codes give "Response Code: " followed by the code.
        /// </summary>
        private static string GetShift4ResponseMessage(Shift4TransactionResult result)
        {
            string responseCode = result.transaction?.responseCode;

            switch (responseCode)
            {
                case "000":
                    return $"Approved: {result.transaction?.authorizationCode}";

                case "001":
                    return "Declined: A problem occurred at the host";

                case "002":
                    return "Declined: Card is on Hold, scenario where card has been held from a previous transaction. Card holder should contact card issuer";

                case "003":
                    return "Declined: Card Expired";

                case "004":
                    return "Declined: Invalid Card, invalid starting digits of account number, or invalid account number";

                case "005":
                    return "Declined: Not Sufficient Funds available on Card for transaction";

                case "006":
                    return $"Declined: Host Declined, Reason: {result.transaction?.hostResponse?.reasonDescription}";

                case "Success":
                    return $"Approved: {result.transaction?.authorizationCode}";

                case "008":
                    return "Declined: Stolen card";

                case "009":
                    return "Declined: Card not Existing Error";

                default:
                    return $"Response Code: {responseCode}";
            }
        }

        /// <summary>
        /// Builds a plain-text ticket 32 characters wide, headed CLIENT or STORE and SALE or
        /// REFUND. Missing values print as empty after their labels, and the amount uses the
        /// decimal's default formatting.
        /// </summary>
        private string BuildTicket(
            Shift4TransactionResult result,
            bool isClient = true,
            bool isRefund = false
        )
        {
            string type = isClient ? "CLIENT" : "STORE";
            string sale = isRefund ? "REFUND" : "SALE";
            // A missing card number prints as a fully masked placeholder; otherwise the number is
            // printed as the host returned it.
            string cardNumber = string.IsNullOrEmpty(result.card?.number)
                ? "**** **** **** ****"
                : result.card.number;

            StringBuilder ticket = new StringBuilder();
            ticket.AppendLine("================================");
            ticket.AppendLine("SHIFT4");
            ticket.AppendLine("================================");
            ticket.AppendLine($"{sale} TICKET - {type}");
            ticket.AppendLine("--------------------------------");
            ticket.AppendLine($"DATE: {result.dateTime}");
            ticket.AppendLine($"CARD: {cardNumber}");
            ticket.AppendLine($"INVOICE: {result.transaction?.invoice}");
            ticket.AppendLine($"APPROVAL: {result.transaction?.authorizationCode}");
            ticket.AppendLine($"REFERENCE: {result.transaction?.retrievalReference}");
            ticket.AppendLine("--------------------------------");
            ticket.AppendLine($"AMOUNT: {result.amount?.total}");
            ticket.AppendLine("================================");

            return ticket.ToString();
        }
    }
}
