/*
 * Adapts a SIBS payment terminal, reached through a TerminalClient, to the point-of-sale hardware
 * interfaces. It connects with the configured IP address, front identifier and terminal number,
 * then sends payment, refund and reconciliation requests. Those calls block the caller on a
 * ManualResetEvent until a terminal event handler records the outcome in shared fields and
 * signals, or until the 180-second timeout marks the outcome unknown. Connection must succeed
 * before Receive or Release, while ClosePeriod and Cancel connect on their own. Other terminal
 * messages are logged or copied into properties, then re-raised as events of this class with this
 * instance as sender.
 */
using Newtonsoft.Json;
using SimpleWebSocketServer.SIBS.Front;
using SimpleWebSocketServer.SIBS.Front.Enums;
using SimpleWebSocketServer.SIBS.Front.Models;
using JaldaZo.FenviNex.Sage.Helpers;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using JaldaZo.FenviNex.Sage.Models.TPAs.Sibs;
using JaldaZo.FenviNex.Sage.Utilities;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Sibs
{
    /// <summary>
    /// Keeps a single TerminalClient in terminalClient. Connection creates a new one whenever the
    /// current one is missing or not connected, and Terminate clears it, so every request method
    /// depends on an earlier Connection on the same instance.
    /// </summary>
    public class TPASibs : IPDQ, IHardware, IDisposable
    {

        /// <summary>
        /// Supplies the logger and the Debug flag, and is handed to each SyncLogsUtility and
        /// ProviderHelper; most log calls go through ?. so a null value skips logging there.
        /// </summary>
        private readonly VelvaTo.Core.Interfaces.ISmartApp smartApp;

        #region Constructor

        /// <summary>
        /// The offline flag is stored in Offline and forwarded to every SyncLogsUtility.AddLog
        /// call; nothing here contacts the terminal yet.
        /// </summary>
        public TPASibs(VelvaTo.Core.Interfaces.ISmartApp smartApp, bool offline)
        {
            this.smartApp = smartApp;
            this.Offline = offline;
        }
        #endregion /Constructor
        #region Public Properties

        /// <summary>
        /// Joins brand and model with an underscore, giving "SIBS_SIBS TPA".
        /// </summary>
        public string HardwareID { get { return this.HardwareBrand + "_" + this.HardwareModel; } }
        public string HardwareType { get { return TPATypeText.TPA; } }
        public string HardwareBrand { get { return "SIBS"; } }
        public string HardwareModel { get { return "SIBS TPA"; } }
        public System.Drawing.Bitmap HardwareLogo { get { return null; } }
        public bool CanShowMessages { get; set; } = true;
        public bool IsServer { get; set; } = true;

        /// <summary>
        /// Holds the latest failure text. It is set from a Connection exception, from an error
        /// notification's MessagePT, on a response timeout, or when a refund's original transaction
        /// is missing. ClosePeriod returns it after a failed connection, and CreatePayment and
        /// CreateRefundPayment log it on failure.
        /// </summary>
        public string TransactionMessage { get; set; }
        public string ClientTicket { get; set; }
        public string MerchantTicket { get; set; }
        /// <summary>
        /// Mirrors the success flag returned by TerminalClient.Connect in the last Connection
        /// attempt and is cleared by Terminate.
        /// </summary>
        public bool ServerRunning { get; set; }


        /// <summary>
        /// True only when a client exists, the client reports IsConnected, and terminalConnected
        /// has been raised by a status response, a heartbeat or a TerminalReady error notification.
        /// A disconnect notification or Terminate drops it again, so a socket that is open but has
        /// not yet heard from the terminal still reads false.
        /// </summary>
        public bool TerminalIsConnected
        {

            get
            {
                return this.terminalClient != null && this.terminalClient.IsConnected && terminalConnected;
            }
        }

        /// <summary>
        /// Each of these instance events is raised from the matching private TerminalClient handler
        /// below, with this instance as the sender, so a subscriber attached after Connection
        /// misses any message already handled.
        /// </summary>
        public event TerminalStatusEventHandler TerminalStatusReceived;
        public event TerminalErrorNotificationEventHandler TerminalErrorNotificationReceived;
        public event TerminalDisconnectedEventHandler TerminalDisconnectedReceived;
        public event TerminalConnectedEventHandler TerminalConnectedReceived;
        public event PairingReqEventHandler PairingReqReceived;
        public event PairingNotificationReceivedEventHandler PairingNotificationReceived;
        public event SetAuthCredentialsReceivedEventHandler SetAuthCredentialsReceived;
        public static event InstallCertificateMessageEventHandler InstallCertificateMessage;
        public event HearthbeatNotificationEventHandler HearthbeatNotificationReceived;
        public event CommunicationReqEventHandler CommunicationReqReceived;
        public event SetMerchantDataReqEventHandler SetMerchantDataReqReceived;
        public event GetMerchantDataReqEventHandler GetMerchantDataReqReceived;
        public event ConfigTerminalReqEventHandler ConfigTerminalReqReceived;
        public event CustomerDataResponseReceivedEventHandler CustomerDataResponseReceived;
        public event LoyaltyInquiryRequestReceivedEventHandler LoyaltyInquiryRequestReceived;
        public event PendingRevarsalsRequestReceivedEventHandler PendingRevarsalsRequestReceived;
        public event DeletePendingRevarsalsRequestReceivedEventHandler DeletePendingRevarsalsRequestReceived;
        /// <summary>
        /// Filled from CustomerData.FiscalNumber and its ISO2 country code whenever a customer data
        /// response arrives; both become null if the response or its CustomerData is null.
        /// </summary>
        public string FederalTaxID { get; set; }
        public string FederalTaxIDISO2Code { get; set; }
        /// <summary>
        /// Stays -1 until a loyalty inquiry response arrives, then holds that response's
        /// SatisfactionScore.
        /// </summary>
        public int SatisfactionScore { get; set; } = -1;
        bool Offline { get; set; } = false;

        #endregion /Public Properties

        #region Public Events

        public event EventHandler<TicketPrintedEventArgs> TicketPrinted;

        #endregion Public Events

        #region Delegates

        public delegate void CommunicationReqEventHandler(object sender, CommunicationsReqResponse reqResponse);
        public delegate void ConfigTerminalReqEventHandler(object sender, ConfigTerminalReqResponse reqResponse);
        public delegate void CustomerDataResponseReceivedEventHandler(object sender, CustomerDataResponse reqResponse);
        public delegate void DeletePendingRevarsalsRequestReceivedEventHandler(object sender, DeletePendingReversalsReqResponse reqResponse);
        public delegate void GetMerchantDataReqEventHandler(object sender, GetMerchantDataReqResponse reqResponse);
        public delegate void HearthbeatNotificationEventHandler(object sender, HeartbeatNotification reqResponse);
        public delegate void InstallCertificateMessageEventHandler(object sender, string e);
        public delegate void LoyaltyInquiryRequestReceivedEventHandler(object sender, LoyaltyInquiryResponse reqResponse);
        public delegate void PairingNotificationReceivedEventHandler(object sender, PairingNotification reqResponse);
        public delegate void PairingReqEventHandler(object sender, PairingReqResponse reqResponse);
        public delegate void PendingRevarsalsRequestReceivedEventHandler(object sender, PendingReversalsReqResponse reqResponse);
        public delegate void SetAuthCredentialsReceivedEventHandler(object sender, SetAuthCredentialsReqResponse reqResponse);
        public delegate void SetMerchantDataReqEventHandler(object sender, SetMerchantDataReqResponse reqResponse);
        public delegate void TerminalConnectedEventHandler(object sender, EventArgs reqResponse);
        public delegate void TerminalDisconnectedEventHandler(object sender, TerminalDisconnected reqResponse);
        public delegate void TerminalErrorNotificationEventHandler(object sender, ErrorNotification reqResponse);
        public delegate void TerminalStatusEventHandler(object sender, TerminalStatusReqResponse reqResponse);

        #endregion Delegates


        #region Public Methods

        /// <summary>
        /// Returns true for any access level without contacting the terminal.
        /// </summary>
        public bool BackOffice(string accessLevel)
        {
            return true;
        }

        /// <summary>
        /// Writes a log entry and then only re-establishes the connection through
        /// ConnectionTerminal. No cancellation request is sent to the terminal, so the return value
        /// reports whether the connection is usable.
        /// </summary>
        public bool Cancel(TPAsSettingsModel tPAsSettingsModel, object transaction)
        {
            try
            {
                new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "Metodo não suportado", this.Offline);
                // The cast sits inside the try, so settings of another type raise
                // InvalidCastException, which the catch turns into false.
                return ConnectionTerminal((SibsSettingsModel)tPAsSettingsModel);
            }
            catch (Exception ex)
            {
                smartApp?.Logger.Error(ex, $"Ocorreram erros no componente: {ex.Message}; InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}; StackTrace: {ex.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// Returns true when a connected client already exists, when the settings are incomplete,
        /// or when Connect succeeds. Returns false when Connect fails or any step inside the try
        /// throws.
        /// </summary>
        public bool Connection(TPAsSettingsModel tPAsSettingsModel, bool autoStartServer = false, bool showForm = false)
        {
            // Unlike Cancel, this cast is outside the try. A settings object of another type
            // therefore throws InvalidCastException to the caller instead of returning false,
            // while a null settings object casts to null and then fails inside the try.
            var sibsModel = (SibsSettingsModel)tPAsSettingsModel;
            // Starts as true, so settings that fail the check below leave no client created and
            // still report success.
            bool result = true;
            var strMessage = string.Empty;

            new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"Inicia ligação com Terminal SibsUPOS", this.Offline);

            try
            {
                // A client that is still connected is reused as is; the settings passed in are not
                // compared with the ones it was built from.
                if (this.terminalClient != null && terminalClient.IsConnected)
                    return true;


                // All four conditions must hold: a non-empty IP address and front identifier, a
                // terminal number other than -1, and an active configuration.
                if (!string.IsNullOrEmpty(sibsModel.IpAddress) && !string.IsNullOrEmpty(sibsModel.FrontID) && sibsModel.TerminaID != -1 && sibsModel.Active)
                {
                    // Guid.Parse throws FormatException for a malformed FrontID; the catch below
                    // logs it, stores the message in TransactionMessage and returns false.
                    terminalClient = new TerminalClient(sibsModel.IpAddress, Guid.Parse(sibsModel.FrontID), sibsModel.TerminaID);
                    // Each handler is detached before it is attached, which keeps exactly one
                    // subscription per handler on this client. These handlers set the flags and
                    // events that the blocking request methods wait on.
                    this.terminalClient.TerminalDisconnectedReceived -= TerminalClient_TerminalDisconnectedReceived;
                    this.terminalClient.TerminalDisconnectedReceived += TerminalClient_TerminalDisconnectedReceived;
                    this.terminalClient.TerminalStatusReqResponseReceived -= TerminalClient_TerminalStatusReqResponseReceived;
                    this.terminalClient.TerminalStatusReqResponseReceived += TerminalClient_TerminalStatusReqResponseReceived;
                    this.terminalClient.SetAuthCredentialsReqResponseReceived -= TerminalClient_SetAuthCredentialsReqResponseReceived;
                    this.terminalClient.SetAuthCredentialsReqResponseReceived += TerminalClient_SetAuthCredentialsReqResponseReceived;
                    this.terminalClient.EventNotificationReceived -= TerminalClient_EventNotificationReceived;
                    this.terminalClient.EventNotificationReceived += TerminalClient_EventNotificationReceived;
                    this.terminalClient.ProcessPaymentReqReceived -= TerminalClient_ProcessPaymentReqReceived;
                    this.terminalClient.ProcessPaymentReqReceived += TerminalClient_ProcessPaymentReqReceived;
                    this.terminalClient.ErrorNotificationReceived -= TerminalClient_ErrorNotificationReceived;
                    this.terminalClient.ErrorNotificationReceived += TerminalClient_ErrorNotificationReceived;
                    this.terminalClient.HeartbeatNotificationReceived -= TerminalClient_HeartbeatNotificationReceived;
                    this.terminalClient.HeartbeatNotificationReceived += TerminalClient_HeartbeatNotificationReceived;
                    this.terminalClient.ReceiptNotificationReceived -= TerminalClient_ReceiptNotificationReceived;
                    this.terminalClient.ReceiptNotificationReceived += TerminalClient_ReceiptNotificationReceived;
                    this.terminalClient.PairingReqReceived -= TerminalClient_PairingReqReceived;
                    this.terminalClient.PairingReqReceived += TerminalClient_PairingReqReceived;
                    this.terminalClient.PairingNotificationReceived -= TerminalClient_PairingNotificationReceived;
                    this.terminalClient.PairingNotificationReceived += TerminalClient_PairingNotificationReceived;
                    this.terminalClient.ReconciliationReqReceived -= TerminalClient_ReconciliationReqReceived;
                    this.terminalClient.ReconciliationReqReceived += TerminalClient_ReconciliationReqReceived;
                    this.terminalClient.RefundReqReceived -= TerminalClient_RefundReqReceived;
                    this.terminalClient.RefundReqReceived += TerminalClient_RefundReqReceived;
                    this.terminalClient.CommunicationsReqReceived -= TerminalClient_CommunicationsReqReceived;
                    this.terminalClient.CommunicationsReqReceived += TerminalClient_CommunicationsReqReceived;
                    this.terminalClient.SetMerchantDataReqReceived -= TerminalClient_SetMerchantDataReqReceived;
                    this.terminalClient.SetMerchantDataReqReceived += TerminalClient_SetMerchantDataReqReceived;
                    this.terminalClient.GetMerchantDataReqReceived -= TerminalClient_GetMerchantDataReqReceived;
                    this.terminalClient.GetMerchantDataReqReceived += TerminalClient_GetMerchantDataReqReceived;
                    this.terminalClient.ConfigTerminalReqReceived -= TerminalClient_ConfigTerminalReqReceived;
                    this.terminalClient.ConfigTerminalReqReceived += TerminalClient_ConfigTerminalReqReceived;
                    this.terminalClient.CustomerDataResponseReceived -= TerminalClient_CustomerDataResponseReceived;
                    this.terminalClient.CustomerDataResponseReceived += TerminalClient_CustomerDataResponseReceived;
                    this.terminalClient.LoyaltyInquiryResponseReceived -= TerminalClient_LoyaltyInquiryResponseReceived;
                    this.terminalClient.LoyaltyInquiryResponseReceived += TerminalClient_LoyaltyInquiryResponseReceived;
                    this.terminalClient.PendingReversalsReqReceived -= TerminalClient_PendingReversalsReqReceived;
                    this.terminalClient.PendingReversalsReqReceived += TerminalClient_PendingReversalsReqReceived;
                    this.terminalClient.DeletePendingReversalsReqReceived -= TerminalClient_DeletePendingReversalsReqReceived;
                    this.terminalClient.DeletePendingReversalsReqReceived += TerminalClient_DeletePendingReversalsReqReceived;
                    this.terminalClient.RegisterFrontResponseReceived += TerminalClient_RegisterFrontResponseReceived;

                    // Connect runs on the thread pool and the caller blocks on its result, so the
                    // awaited work does not need to resume on a Windows Forms UI thread that is
                    // itself blocked here. Item1 carries the success flag and Item2 the error
                    // text.
                    var connection = Task.Run(() => terminalClient.Connect()).GetAwaiter().GetResult();

                    // ServerRunning reflects the socket connection only; TerminalIsConnected stays
                    // false until the terminal sends a status, heartbeat or TerminalReady message.
                    ServerRunning = connection.Item1;

                    if (!connection.Item1)
                        this.smartApp.Logger.Info($"Ocorreram erros ao ligar com o TPA: {connection.Item2}");

                    result = ServerRunning;

                    // The front registration is sent only after a successful connect, and the call
                    // blocks until the send completes; the terminal's reply arrives later through
                    // TerminalClient_RegisterFrontResponseReceived.
                    if (ServerRunning)
                    {
                        //Envia o parametro da frontId para acertar a sequencia de codigo do terminal                    
                        Task.Run(() => terminalClient.SendRegisterFrontRequest(Guid.Parse(sibsModel.FrontID))).GetAwaiter().GetResult();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing, connecting or registering end here, and
                // TransactionMessage receives the text so callers such as ClosePeriod can pass it
                // on.
                smartApp?.Logger.Error(ex, $"Ocorreram erros no componente: {ex.Message}; InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}");
                TransactionMessage = ex.Message;
                return false;
            }
            finally
            {
                if (this.smartApp != null && this.smartApp.Debug)
                {
                    smartApp.Logger.Info(strMessage);
                }
            }

            return result;
        }

        /// <summary>
        /// Routes to Dispose(bool) with disposing set, which terminates any live client.
        /// </summary>
        public void Dispose()
        {
            // Call the protected Dispose method.
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        public void EOD()
        {
        }

        /// <summary>
        /// Reports success without any setup; the terminal is reached only through Connection.
        /// </summary>
        public bool Initialize()
        {
            return true;
        }

        /// <summary>
        /// Requires an earlier successful Connection. With no client, the NullReferenceException
        /// inside CreatePayment is caught there, and the result comes back without Success set. The
        /// call blocks for up to 180 seconds while the terminal handles the payment.
        /// </summary>
        public PerformTransactionResult Receive(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, ref bool exit, string tillID, string salesman, Form transactionForm, short tenderID, object transaction = null)
        {
            var result = new PerformTransactionResult();
            try
            {
                new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"Inicia pagamento com valor {transactionAmount}", this.Offline);

                // CreatePayment catches its own exceptions, so this catch only sees failures from
                // the logging step.
                result = CreatePayment(transactionAmount, transaction, tenderID);

                return result;
            }
            catch (Exception ex)
            {
                smartApp?.Logger.Error(ex, $"Ocorreram erros no componente: {ex.Message}; InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}; StackTrace: {ex.StackTrace}");
            }

            return result;
        }

        /// <summary>
        /// Refunds an earlier card payment. originalPurchaseResult, when given, must be JSON of a
        /// ProcessPaymentReqResponse; when it is null or empty, the stored copy is looked up by
        /// document, serial, number and tender. Like Receive, it needs an earlier successful
        /// Connection and blocks until the refund answer arrives or the timeout passes.
        /// </summary>
        public PerformTransactionResult Release(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, string tillID, string salesman, Form transactionForm,
                string originTransDocument, string originTransSerial, string originTransDocNumber, short tenderID, object transaction, string originalPurchaseResult = null)
        {
            var result = new PerformTransactionResult();
            try
            {
                new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"Inicia devolução de pagamento com valor {transactionAmount}", this.Offline);

                result = CreateRefundPayment(transactionAmount, originTransDocument, originTransSerial, originTransDocNumber, tenderID, transaction, originalPurchaseResult);
            }
            catch (Exception ex)
            {
                smartApp?.Logger.Error(ex, $"Ocorreram erros no componente: {ex.Message}; InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}; StackTrace: {ex.StackTrace}");
            }

            return result;
        }

        public void Reprint()
        {
        }

        /// <summary>
        /// Disconnects and drops the client, clears both connection flags and always returns true.
        /// Afterwards the request methods hit a null client: the payment paths catch the resulting
        /// exception, the pairing, merchant, communication and config Send methods swallow it, and
        /// the remaining Send methods throw it to their caller.
        /// </summary>
        public bool Terminate()
        {

            terminalClient?.Disconnect();
            terminalClient = null;

            ServerRunning = false;

            terminalConnected = false;

            return true;
        }

        public void WorkstationVisible(bool visible)
        {
        }

        /// <summary>
        /// Reports failure with no message and does not connect to the terminal.
        /// </summary>
        public Tuple<bool, string> OpenPeriod(TPAsSettingsModel tPAsSettingsModel) => Tuple.Create(false, string.Empty);

        /// <summary>
        /// Runs a terminal reconciliation and returns its per-payment totals as text. It connects
        /// first, so it can be called without an earlier Connection; on a failed connection the
        /// tuple carries TransactionMessage.
        /// </summary>
        public Tuple<bool, string> ClosePeriod(TPAsSettingsModel tPAsSettingsModel, string iban = "")
        {

            var messageToLog = "";

            try
            {
                if (!this.Connection(tPAsSettingsModel))
                {
                    return Tuple.Create(false, TransactionMessage);
                }

                // The IBAN defaults to an empty string when the caller passes none.
                var reconciliationReq = new ReconciliationReq()
                {
                    Iban = iban
                };

                messageToLog = JsonConvert.SerializeObject(reconciliationReq);

                new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), messageToLog, this.Offline);

                // The event is reset before sending so that a signal left over from an earlier
                // reconciliation cannot release the wait. A reply that arrives between the send
                // and the wait still leaves the event set and is seen.
                this.reconciliationReqResponseEvent.Reset();
                var task = terminalClient.SendReconciliationRequest(reconciliationReq);
                // Wait only covers delivery of the request; the reply comes later through
                // TerminalClient_ReconciliationReqReceived. A faulted send surfaces as
                // AggregateException and lands in the catch.
                task.Wait();

                this.WaitForResponse(this.reconciliationReqResponseEvent, SyncLogsUtility.GetCurrentMethod());

                var message = string.Empty;

                // The flag is true only when the reply's ReconciliationData.ErrorCode is 0; a
                // timeout forces it false through WaitForResponse.
                if (this.reconciliationReqResponse != true)
                {
                    new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(this.reconciliationReqResponseObject), this.Offline);

                    // This failure returns an empty message rather than TransactionMessage, even
                    // after a timeout has set it.
                    return Tuple.Create(false, string.Empty);
                }


                new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(this.reconciliationReqResponseObject), this.Offline);

                var periodID = this.reconciliationReqResponseObject?.ReconciliationData?.PeriodId;

                var extraMessage = string.Empty;
                // Each total item adds three lines: its name, its transaction count and its
                // amount, with a null count or amount shown as 0. For example, an item named Card
                // with 4 transactions totalling 120.5 adds "Card", "Nº Transações: 4" and "Total
                // Transações: 120.5". A null or empty list leaves extraMessage empty.
                this.reconciliationReqResponseObject?.ReconciliationData?.OperationTotalItems?.ForEach(item => { extraMessage += $"{item?.PaymentName}{Environment.NewLine}Nº Transações: {item?.NrTotalTransactions ?? 0}{Environment.NewLine}Total Transações: {item?.TotalPaymentAmount ?? 0}{Environment.NewLine}"; });

                // A header line is prepended only when at least one item was listed; otherwise
                // success comes with an empty message.
                if (!string.IsNullOrEmpty(extraMessage))
                    message = "Totais do pagamento Multibanco" + Environment.NewLine + extraMessage;
                else
                    message = string.Empty;


                return Tuple.Create(true, message);
            }
            catch (Exception ex)
            {
                smartApp?.Logger.Error(ex, $"Ocorreram erros no componente: {ex.Message}; InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}; StackTrace: {ex.StackTrace}");
                TransactionMessage = ex.Message;
                return Tuple.Create(false, TransactionMessage);
            }
        }

        #endregion /Public Methods

        #region Private Methods

        /// <summary>
        /// Sends one payment request for transactionAmount converted by Currency.CentToEuro. It
        /// then blocks until a response handler signals paymentResponseEvent or 180 seconds pass.
        /// On success, ExtraData carries a ProcessPaymentReqResponse, the same type Release expects
        /// back as JSON in originalPurchaseResult. On failure or exception, the fresh result is
        /// returned without Success set.
        /// </summary>
        private PerformTransactionResult CreatePayment(int transactionAmount, object transaction, short tenderID)
        {
            var result = new PerformTransactionResult();

            try
            {
                var request = new ProcessPaymentReq()
                {
                    AmountData = new AmountData()
                    {
                        Amount = Currency.CentToEuro(transactionAmount)
                    }
                };

                var messageToLog = JsonConvert.SerializeObject(request);

                new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), messageToLog, this.Offline);

                // The event is reset and paymentSent is raised before sending. The handlers only
                // signal while paymentSent is true, so a response arriving before the flag was
                // raised would be ignored and the call would wait out the timeout.
                this.paymentResponseEvent.Reset();
                this.paymentSent = true;

                var task = terminalClient.SendProcessPaymentRequest(request);
                task.Wait();

                // The wait is released by a successful payment response, a receipt notification or
                // any error notification. A payment response with a non-zero error code does not
                // signal by itself, so such a decline waits for an error notification or the
                // timeout.
                this.WaitForResponse(this.paymentResponseEvent, SyncLogsUtility.GetCurrentMethod());

                // paymentResult was written by whichever handler signalled, or forced false by a
                // timeout, in which case TransactionMessage says the outcome is unknown.
                if (!this.paymentResult)
                {
                    new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), this.TransactionMessage, this.Offline);
                    return result;
                }

                new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(this.paymentResponseObject), this.Offline);

                result.Success = true;
                // ExtraData holds the last payment response object stored by
                // TerminalClient_ProcessPaymentReqReceived.
                result.ExtraData = this.paymentResponseObject;

                return result;
            }
            catch (Exception ex)
            {
                smartApp?.Logger.Error(ex, $"Ocorreram erros no componente: {ex.Message}; InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}; StackTrace: {ex.StackTrace}");
                return result;
            }
        }

        /// <summary>
        /// Builds a refund from the original purchase's payment data and waits, like CreatePayment,
        /// on the shared paymentResponseEvent. Success means the refund reply had ErrorCode 0 or a
        /// receipt notification arrived; ExtraData is left unset.
        /// </summary>
        private PerformTransactionResult CreateRefundPayment(int transactionAmount, string originTransDocument, string originTransSerial, string originTransDocNumber, short tenderID, object transaction, string originalPurchaseResult = null)
        {
            var result = new PerformTransactionResult();

            try
            {
                // When no original result is supplied, it is read back through ProviderHelper.
                // Convert.ToInt64 throws FormatException for a non-numeric document number, and
                // the catch turns that into a failed result.
                if (string.IsNullOrEmpty(originalPurchaseResult))
                {
                    ProviderHelper providerHelper = new ProviderHelper(this.smartApp);
                    originalPurchaseResult = providerHelper.GetUX_SD_Cashless_Transaction_ExtraData(originTransDocument, originTransSerial, Convert.ToInt64(originTransDocNumber), tenderID);
                }

                // Only a null lookup result counts as not found; it sets the not-found message and
                // fails.
                if (originalPurchaseResult != null)
                {
                    // A result whose PaymentData is null throws when the fields are copied below,
                    // and ends in the catch as a failed refund.
                    var request = JsonConvert.DeserializeObject<ProcessPaymentReqResponse>(originalPurchaseResult);

                    // The refund identifies the original payment by its payment type, server
                    // date-time, SDK id, server id and transaction type. It carries its own
                    // amount, which is not checked against the original.
                    var requestRefund = new RefundReq()
                    {
                        Amount = Currency.CentToEuro(transactionAmount),
                        OriginalTransactionData = new OriginalTransactionData()
                        {
                            PaymentType = request.PaymentData.PaymentType,
                            ServerDateTime = request.PaymentData.ServerDateTime,
                            SdkId = request.PaymentData.SdkId,
                            ServerId = request.PaymentData.ServerId,
                            TransactionType = request.PaymentData.TransactionType
                        }
                    };

                    var messageToLog = JsonConvert.SerializeObject(requestRefund);

                    new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), messageToLog, this.Offline);

                    // Same order as in CreatePayment: reset, raise paymentSent, then send, so the
                    // refund handler's signal is not lost.
                    this.paymentResponseEvent.Reset();
                    this.paymentSent = true;

                    var taskRefund = terminalClient.SendRefundPaymentRequest(requestRefund);
                    taskRefund.Wait();

                    // The wait is released by the refund response whatever its error code, by a
                    // receipt notification or by an error notification.
                    this.WaitForResponse(this.paymentResponseEvent, SyncLogsUtility.GetCurrentMethod());

                    if (!this.paymentResult)
                    {
                        new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), this.TransactionMessage, this.Offline);
                        return result;
                    }

                    new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(refundPaymentResponseObject), this.Offline);
                }
                else
                {
                    this.TransactionMessage = Localization.Global.ErrorOriginalTransactionNotFound;
                    return result;
                }

                // ExtraData is not filled for refunds; refundPaymentResponseObject is only logged.
                result.Success = true;

                return result;
            }
            catch (Exception ex)
            {
                smartApp?.Logger.Error(ex, $"Ocorreram erros no componente: {ex.Message}; InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}; StackTrace: {ex.StackTrace}");
                return result;
            }
        }

        /// <summary>
        /// Wraps Connection for Cancel, logs any exception that escapes it, and reports false in
        /// that case or when Connection fails.
        /// </summary>
        private bool ConnectionTerminal(SibsSettingsModel settings)
        {
            try
            {
                if (!this.Connection(settings))
                {
                    return false;
                }

                var resetResult = string.Empty;

                if (!string.IsNullOrEmpty(resetResult))
                {
                    new SyncLogsUtility(this.smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), this.TransactionMessage, this.Offline);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                smartApp?.Logger.Error(ex, $"Ocorreram erros no componente: {ex.Message}; InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}; StackTrace: {ex.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// Shared by payment, refund and reconciliation, it waits up to responseTimeoutMilliseconds
        /// for the given event. On timeout it clears paymentSent, paymentResult and
        /// reconciliationReqResponse together, whichever operation was waiting, and sets the
        /// outcome-unknown message.
        /// </summary>
        private void WaitForResponse(ManualResetEvent responseEvent, string processMethod)
        {
            if (smartApp != null)
            {
                smartApp.Logger.Info(processMethod + "; Waiting the response...");
            }

            if (!responseEvent.WaitOne(responseTimeoutMilliseconds))
            {
                // Clearing paymentSent stops a late payment or refund reply from signalling the
                // event, but the late reply still overwrites paymentResult.
                this.paymentSent = false;
                this.paymentResult = false;
                this.reconciliationReqResponse = false;
                this.TransactionMessage = Localization.Global.ErrorTerminalNoAnswerOutcomeUnknown;
            }
            // The event is reset after every wait so the next operation does not find it already
            // signalled.
            responseEvent.Reset();
        }

        #endregion Private Methods

        #region Security

        /// <summary>
        /// Replaced by Connection and set to null by Terminate; every request path needs it to be
        /// non-null.
        /// </summary>
        private TerminalClient terminalClient;
        private bool isDisposed = false;
        /// <summary>
        /// Set by status responses, heartbeats and TerminalReady error notifications, and cleared
        /// on disconnect or Terminate; it feeds TerminalIsConnected.
        /// </summary>
        private bool terminalConnected = false;

        private ProcessPaymentReqResponse paymentResponseObject = null;
        private RefundReqResponse refundPaymentResponseObject = null;
        /// <summary>
        /// True only while a payment or refund is waiting. Handlers signal paymentResponseEvent
        /// only when it is set and clear it after signalling, so at most one signal is delivered
        /// per request.
        /// </summary>
        private bool paymentSent = false;
        /// <summary>
        /// Outcome of the pending payment or refund, as decided by the last handler that wrote it.
        /// </summary>
        private bool paymentResult = false;
        /// <summary>
        /// 180000 ms is 180 seconds, or three minutes, and applies to payment, refund and
        /// reconciliation waits.
        /// </summary>
        private const int responseTimeoutMilliseconds = 180000;

        /// <summary>
        /// Manual-reset events stay signalled until they are reset, which is why the request
        /// methods reset them before each send.
        /// </summary>
        readonly ManualResetEvent paymentResponseEvent = new ManualResetEvent(false);
        readonly ManualResetEvent reconciliationReqResponseEvent = new ManualResetEvent(false);
        /// <summary>
        /// Signalled when the terminal answers the front registration sent by Connection.
        /// </summary>
        readonly ManualResetEvent registerFrontResponseEvent = new ManualResetEvent(false);

        /// <summary>
        /// Written by the reconciliation handler and read by ClosePeriod after its wait.
        /// </summary>
        private ReconciliationReqResponse reconciliationReqResponseObject = null;
        private bool reconciliationReqResponse = false;

        /// <summary>
        /// Any status response counts as proof that the terminal is present, whatever its content.
        /// </summary>
        private void TerminalClient_TerminalStatusReqResponseReceived(object sender, TerminalStatusReqResponse terminalStatusReqResponse)
        {
            smartApp?.Logger.Info("Status ligação SIBS: " + JsonConvert.SerializeObject(terminalStatusReqResponse));

            terminalConnected = true;
            TerminalStatusReceived?.Invoke(this, terminalStatusReqResponse);
        }

        private void TerminalClient_SetAuthCredentialsReqResponseReceived(object sender, SetAuthCredentialsReqResponse setAuthCredentialsReqResponse)
        {
            smartApp?.Logger.Info("Status SetAuthCredentials: " + JsonConvert.SerializeObject(setAuthCredentialsReqResponse));

            SetAuthCredentialsReceived?.Invoke(this, setAuthCredentialsReqResponse);
        }

        /// <summary>
        /// A success signals the waiting payment only if one is pending. A non-zero or missing
        /// error code records failure but leaves the wait running. The response object is stored
        /// either way.
        /// </summary>
        private void TerminalClient_ProcessPaymentReqReceived(object sender, ProcessPaymentReqResponse terminalMessage)
        {
            this.paymentResult = terminalMessage?.PaymentData?.ErrorCode == 0;
            this.paymentResponseObject = terminalMessage;

            if (this.paymentResult && this.paymentSent)
            {
                this.paymentResponseEvent.Set();
                this.paymentSent = false;
            }

            smartApp?.Logger.Info($"PaymentResult: {JsonConvert.SerializeObject(terminalMessage)}");
        }

        /// <summary>
        /// A receipt records success and releases a pending payment or refund that has not already
        /// been signalled.
        /// </summary>
        private void TerminalClient_ReceiptNotificationReceived(object sender, ReceiptNotification terminalMessage)
        {
            this.paymentResult = true;

            if (this.paymentSent)
            {
                this.paymentResponseEvent.Set();
                this.paymentSent = false;
            }
        }

        private void TerminalClient_EventNotificationReceived(object sender, EventNotification terminalMessage)
        {
            smartApp?.Logger.Info("Evento: " + JsonConvert.SerializeObject(terminalMessage));
        }

        /// <summary>
        /// Every error notification, including a TerminalReady one, marks the pending operation
        /// failed with MessagePT as the reason and releases its wait before the notification is
        /// re-raised.
        /// </summary>
        private void TerminalClient_ErrorNotificationReceived(object sender, ErrorNotification terminalMessage)
        {
            smartApp?.Logger.Info("ErrorInfo: " + JsonConvert.SerializeObject(terminalMessage));

            // Compared with the enum member's name, so the message must match TerminalReady
            // exactly.
            if (terminalMessage.Message == nameof(TerminalEventSpecificCode.TerminalReady))
                terminalConnected = true;

            this.paymentResult = false;
            this.TransactionMessage = terminalMessage.MessagePT;

            if (this.paymentSent)
            {
                this.paymentResponseEvent.Set();
                this.paymentSent = false;
            }

            TerminalErrorNotificationReceived?.Invoke(this, terminalMessage);
        }

        private void TerminalClient_PairingReqReceived(object sender, PairingReqResponse terminalMessage)
        {
            PairingReqReceived?.Invoke(this, terminalMessage);
        }

        /// <summary>
        /// Each heartbeat refreshes terminalConnected before the event is re-raised.
        /// </summary>
        private async void TerminalClient_HeartbeatNotificationReceived(object sender, HeartbeatNotification terminalMessage)
        {
            terminalConnected = true;

            HearthbeatNotificationReceived?.Invoke(this, terminalMessage);
        }

        private void TerminalClient_PairingNotificationReceived(object sender, PairingNotification terminalMessage)
        {
            PairingNotificationReceived?.Invoke(this, terminalMessage);
        }

        /// <summary>
        /// Signals unconditionally, because no pending flag guards reconciliation; success requires
        /// ReconciliationData.ErrorCode 0.
        /// </summary>
        private void TerminalClient_ReconciliationReqReceived(object sender, ReconciliationReqResponse terminalMessage)
        {
            this.reconciliationReqResponse = terminalMessage?.ReconciliationData?.ErrorCode == 0;
            this.reconciliationReqResponseObject = terminalMessage;
            this.reconciliationReqResponseEvent.Set();
        }

        /// <summary>
        /// Any refund reply, success or failure, releases a pending wait; success requires
        /// RefundData.ErrorCode 0.
        /// </summary>
        private void TerminalClient_RefundReqReceived(object sender, RefundReqResponse terminalMessage)
        {
            this.paymentResult = terminalMessage?.RefundData?.ErrorCode == 0;
            this.refundPaymentResponseObject = terminalMessage;

            if (this.paymentSent)
            {
                this.paymentResponseEvent.Set();
                this.paymentSent = false;
            }

            smartApp?.Logger.Info("PaymentResult: " + JsonConvert.SerializeObject(terminalMessage));

        }

        private void TerminalClient_CommunicationsReqReceived(CommunicationsReqResponse terminalMessage)
        {
            CommunicationReqReceived?.Invoke(this, terminalMessage);
        }

        private void TerminalClient_CustomerDataResponseReceived(CustomerDataResponse terminalMessage)
        {
            this.FederalTaxID = terminalMessage?.CustomerData?.FiscalNumber;
            this.FederalTaxIDISO2Code = terminalMessage?.CustomerData?.FiscalNumberCountryISO2Code;
            CustomerDataResponseReceived?.Invoke(this, terminalMessage);
        }

        private void TerminalClient_LoyaltyInquiryResponseReceived(LoyaltyInquiryResponse terminalMessage)
        {
            this.SatisfactionScore = terminalMessage.SatisfactionScore;
            LoyaltyInquiryRequestReceived?.Invoke(this, terminalMessage);
        }

        private void TerminalClient_PendingReversalsReqReceived(PendingReversalsReqResponse terminalMessage)
        {
            PendingRevarsalsRequestReceived?.Invoke(this, terminalMessage);
        }

        private void TerminalClient_DeletePendingReversalsReqReceived(DeletePendingReversalsReqResponse terminalMessage)
        {
            DeletePendingRevarsalsRequestReceived?.Invoke(this, terminalMessage);
        }

        private void TerminalClient_SetMerchantDataReqReceived(SetMerchantDataReqResponse terminalMessage)
        {
            SetMerchantDataReqReceived?.Invoke(this, terminalMessage);
        }

        private void TerminalClient_GetMerchantDataReqReceived(GetMerchantDataReqResponse terminalMessage)
        {
            GetMerchantDataReqReceived?.Invoke(this, terminalMessage);
        }

        private void TerminalClient_ConfigTerminalReqReceived(ConfigTerminalReqResponse terminalMessage)
        {
            ConfigTerminalReqReceived?.Invoke(this, terminalMessage);
        }

        /// <summary>
        /// Signals registerFrontResponseEvent when the registration reply arrives.
        /// </summary>
        private void TerminalClient_RegisterFrontResponseReceived(object sender, RegisterFrontResponse terminalMessage)
        {
            this.registerFrontResponseEvent.Set();
        }

        /// <summary>
        /// Clears terminalConnected, so TerminalIsConnected turns false even though the client
        /// object remains.
        /// </summary>
        private void TerminalClient_TerminalDisconnectedReceived(TerminalDisconnected terminalMessage)
        {
            terminalConnected = false;

            TerminalDisconnectedReceived?.Invoke(this, terminalMessage);
        }

        /// <summary>
        /// This Send method and the six after it, down to SendConfgTerminalReqRequest, discard
        /// every exception, including the one a null client raises. The caller learns of a failure
        /// only because the matching response event never comes.
        /// </summary>
        public async Task SendPairingRequest()
        {
            try
            {
                await terminalClient.SendPairingRequest();
            }
            catch (Exception)
            {
            }

        }

        public async Task SendPairingRequestCode(string code)
        {
            try
            {
                await terminalClient.SendPairingRequestCode(new PairingReq() { PairingCode = code, PairingStep = SimpleWebSocketServer.SIBS.Front.Enums.Enums.PairingStep.Step_Code });
            }
            catch (Exception)
            {
            }

        }

        public async Task SendPairingRequestCodeCancel()
        {
            try
            {
                await terminalClient.SendPairingRequestCancel(new PairingReq() { PairingStep = SimpleWebSocketServer.SIBS.Front.Enums.Enums.PairingStep.Step_Cancel });
            }
            catch (Exception)
            {
            }

        }

        public async Task SendSetMerchantDataReqRequest(SetMerchantDataReq setMerchantDataReq)
        {
            try
            {
                await terminalClient.SendSetMerchantDataRequest((MerchantData)setMerchantDataReq);
            }
            catch (Exception)
            {
            }
        }

        public async Task SendGetMerchantDataReqRequest()
        {
            try
            {
                await terminalClient.SendGetMerchantDataRequest(new GetMerchantDataReq());
            }
            catch (Exception)
            {
            }
        }

        public async Task SendTerminalCommunicationRequest()
        {
            try
            {
                await terminalClient.SendCommunicationRequest();
            }
            catch (Exception)
            {
            }
        }

        public async Task SendConfgTerminalReqRequest(ConfigTerminalReq configTerminalReq)
        {
            try
            {
                await terminalClient.SendConfigTerminalRequest(configTerminalReq);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// From here on, the Send methods let exceptions, including one from a missing client,
        /// propagate to the awaiting caller; their replies arrive through the events above.
        /// </summary>
        public async Task SendCustomerDataReqRequest()
        {
            await terminalClient.SendCustomerDataReq(new CustomerDataReq());
        }

        public async Task SendLoyaltyInquiryReqRequest()
        {
            await terminalClient.SendLoyaltyInquiryReq(new LoyaltyInquiryReq());
        }

        public async Task SendPendingReversalsReqRequest()
        {
            await terminalClient.SendPendingReversalsRequest(new PendingReversalsReq());

        }

        public async Task SendDeletePendingReversalsReqRequest(DeletePendingReversalsReq req)
        {
            await terminalClient.SendDeletePendingReversalsReqRequest(req);

        }

        /// <summary>
        /// The reply reaches TerminalClient_TerminalStatusReqResponseReceived, which also sets
        /// terminalConnected.
        /// </summary>
        public async Task SendTerminalStatusReqRequest()
        {
            await terminalClient.SendTerminalStatusRequest();

        }


        public async Task SendSetAuthCredentialsReqRequest(SetAuthCredentialsReq req)
        {
            await terminalClient.SendSetAuthCredentialsReqRequest(req);
        }

        /// <summary>
        /// isDisposed makes repeated calls do nothing; the client is terminated only on the
        /// explicit Dispose path, and only if one exists.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    if (this.terminalClient != null)
                        Terminate();
                }
                this.isDisposed = true;
            }
        }

        #endregion

    }
}
