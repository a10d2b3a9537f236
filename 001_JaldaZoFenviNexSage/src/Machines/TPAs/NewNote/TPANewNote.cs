/*
 * Connects the point-of-sale app to a networked card-payment terminal through the NewNoteSPRemote
 * client library. Connection queries terminal status and caches the terminal's POS identification.
 * Receive and Release hand off to CreatePayment and CreateRefundPayment. OpenPeriod and
 * ClosePeriod first check the connection and then run the terminal's period commands. Each
 * terminal operation builds a fresh client from the settings' IP address and port, subscribes to
 * its MessageSent event to log traffic, and unsubscribes in a finally block. Outcomes are copied
 * into shared instance state (TransactionMessage, MerchantTicket, ClientTicket,
 * OriginalPosIdentification), so callers read them after the call returns; run Connection before a
 * purchase or refund if the cached POS identification should be available.
 */
using NewNoteSPRemotePurchaseTerminalIntegration.Lib;
using NewNoteSPRemotePurchaseTerminalIntegration.Lib.Enums;
using NewNoteSPRemotePurchaseTerminalIntegration.Lib.Models;
using Newtonsoft.Json;
using JaldaZo.FenviNex.Sage.Localization;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.TPAs.NewNote;
using JaldaZo.FenviNex.Sage.Properties;
using JaldaZo.FenviNex.Sage.Utilities;
using VelvaTo.Core.Interfaces;
using System;
using System.Drawing;
using System.Windows.Forms;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using JaldaZo.FenviNex.Sage.Helpers;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.NewNote
{
    /// <summary>
    /// Terminal adapter that exposes the payment operations through IPDQ and IHardware. Settings
    /// passed to its methods are cast to NewNoteSettingsModel, so any other TPAsSettingsModel
    /// subtype causes an InvalidCastException.
    /// </summary>
    public class TPANewNote : IPDQ, IHardware, IDisposable
    {
        #region "Attributes"

        /// <summary>
        /// Backing field for IsServer; this class only stores it and never reads it elsewhere.
        /// </summary>
        bool _bIsServer;
        #endregion

        #region "Attributes"
        /// <summary>
        /// Supplies the Logger, the Debug flag and the context handed to SyncLogsUtility and
        /// ProviderHelper. Catch and finally blocks guard it with null checks, but the try bodies
        /// dereference _smartApp.Logger directly, so a null app makes those calls throw inside
        /// their try and end in the catch path.
        /// </summary>
        private readonly ISmartApp _smartApp = null;
        /// <summary>
        /// Set once by Dispose(bool); a second Dispose call finds it true and does nothing.
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// Passed as the last argument of every AddLog call, so each sync log entry records whether
        /// the app was offline when it was written.
        /// </summary>
        private bool _offLine = false;

        #endregion

        #region "Constructors"
        /// <summary>
        /// Stores the app context and offline flag only; it does not contact the terminal, which
        /// happens later in Connection or the transaction methods.
        /// </summary>
        public TPANewNote(ISmartApp smartApp, bool offline)
        {
            _smartApp = smartApp;
            Offline = offline;
        }
        #endregion
        #region "Properties"

        /// <summary>
        /// Built from the two properties below, giving "NEW NOTE - SP300"; HardwareModel and
        /// HardwareBrand are also the first two arguments of every sync log entry.
        /// </summary>
        public string HardwareID => HardwareBrand + " - " + HardwareModel;
        public string HardwareType => TPATypeText.TPA;
        public string HardwareBrand => "NEW NOTE";
        public string HardwareModel => "SP300";
        public Bitmap HardwareLogo => null;

        /// <summary>
        /// Defaults to true; nothing in this class reads it, so it only carries a value for
        /// callers.
        /// </summary>
        private bool _bCanShowMessages =true;
        public bool CanShowMessages {
            get { return _bCanShowMessages; }
            set { _bCanShowMessages = value; }
        }
        public bool IsServer
        {
            get { return _bIsServer; }
            set { _bIsServer = value; }
        }
        
        /// <summary>
        /// Filled only by a successful Connection, from the status result's ExtraData.
        /// CreatePayment and CreateRefundPayment copy it into a purchase result whose own
        /// identification is empty. It stays null until Connection succeeds, and a later failed
        /// Connection leaves the old value in place.
        /// </summary>
        public string OriginalPosIdentification { get; private set; }
        /// <summary>
        /// Last user-facing message: success descriptions, terminal errors or exception text.
        /// OpenPeriod and ClosePeriod return it as the second tuple item, and methods that succeed
        /// without assigning it leave the earlier value in place.
        /// </summary>
        public string TransactionMessage { get; set; }
        public string ClientTicket { get; set; }
        public string MerchantTicket { get; set; }
        public string FederalTaxID { get; set; }
        public string FederalTaxIDISO2Code { get; set; }
        /// <summary>
        /// Starts at -1; no method in this class changes it.
        /// </summary>
        public int SatisfactionScore { get; set; } = -1;
        private bool Offline { get => _offLine; set => _offLine = value; }

        #endregion

        #region "Events"

        public event EventHandler<TicketPrintedEventArgs> TicketPrinted;
        #endregion

        #region "Methods"

        #region Public
        public bool BackOffice(string accessLevel)
        {
            return true;
        }

        public bool Cancel(TPAsSettingsModel tPAsSettingsModel, object transaction)
        {
            return true;
        }

        /// <summary>
        /// Checks reachability by asking the terminal for its status; it sends no transaction. On
        /// success it caches the POS identification; on failure it puts the terminal message into
        /// TransactionMessage. Any exception after the first log entry is logged and turns into
        /// false with the exception text as the message. No MessageSent handler is attached here,
        /// so status traffic itself is not logged, only the serialized result.
        /// </summary>
        public bool Connection(TPAsSettingsModel tPAsSettingsModel, bool autoStartServer = false, bool showForm = false)
        {
            bool success = false;
            string sResultMessageDebug = string.Empty;
            // This cast sits before the try block, so a wrong settings type throws out of
            // Connection to its caller instead of returning false. The callers OpenPeriod and
            // ClosePeriod catch it themselves.
            var _newNoteSettings = (NewNoteSettingsModel)tPAsSettingsModel;
            new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "SDSP4 NEW # Connection # Function ", Offline);
            try
            {
                var _connectResult = new NewNoteSPRemote(_newNoteSettings.IpAddress, _newNoteSettings.Port, _smartApp.Logger)
                    .TerminalStatus();
                success = _connectResult.Success;
                sResultMessageDebug = _connectResult.Message;
                if (_connectResult.Success)
                {
                    // A null ExtraData yields null here, which later counts as empty in the
                    // IsNullOrEmpty checks of the payment methods.
                    this.OriginalPosIdentification = _connectResult.ExtraData?.ToString();
                }
                else
                {
                    TransactionMessage = _connectResult.Message;
                }
                // The whole result object is serialized to JSON so the sync log keeps every field
                // the terminal returned, not just the message.
                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(_connectResult), Offline);
                return success;
            }
            catch (Exception exception)
            {
                _smartApp?.Logger.Error(exception, string.Format("ERROR: {0} \r\n INNER EXCEPTION: {1}.", exception.Message, exception.InnerException != null ? exception.InnerException.Message : string.Empty));
                TransactionMessage = exception.Message;
                return false;
            }
            finally
            {
                // sResultMessageDebug is still empty if the status call threw before it was
                // assigned, so in Debug mode an empty line is logged in that case.
                if (_smartApp != null)
                {
                    if (_smartApp.Debug)
                    {
                        _smartApp.Logger.Info(sResultMessageDebug);
                    }
                }
            }
        }

        public void EOD()
        {

        }

        public bool Initialize()
        {
            return true;
        }

        /// <summary>
        /// Charges transactionAmount in the terminal's minor-unit integer form through
        /// CreatePayment. If the cast or the log call throws, the exception is logged and the
        /// freshly constructed result is returned as is, with no message and no outcome-unknown
        /// flag set.
        /// </summary>
        public PerformTransactionResult Receive(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, ref bool exit, string tillID, string salesman, 
            Form transactionForm, short tenderID, object transaction = null)
        {
            PerformTransactionResult res = new PerformTransactionResult();
            try
            {
                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "SDSP4 NEW # Receive # Amount: " + transactionAmount, Offline);
                res = CreatePayment((NewNoteSettingsModel)tPAsSettingsModel, transactionAmount, transaction, tenderID);

            }
            catch (Exception exception)
            {
                _smartApp?.Logger.Error(exception, string.Format("ERROR: {0} \r\n INNER EXCEPTION: {1} \r\n STACK TRACE: {2}.", exception.Message, exception.InnerException != null ? exception.InnerException.Message : string.Empty, exception.StackTrace));
            }
            return res;
        }


        /// <summary>
        /// Refunds through CreateRefundPayment, passing the original document reference and, when
        /// known, the original purchase result JSON. Exceptions are handled the same way as in
        /// Receive: logged, with the default result returned.
        /// </summary>
        public PerformTransactionResult Release(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, 
            string tillID, string salesman, Form transactionForm, string originTransDocument, string originTransSerial, 
            string originTransDocNumber, short tenderID, object transaction, string originalPurchaseResult =null)
        {
            PerformTransactionResult res = new PerformTransactionResult();

            try
            {
                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "SDSP4 NEW # Release # Amount: " + transactionAmount, Offline);
                res = CreateRefundPayment((NewNoteSettingsModel)tPAsSettingsModel, transactionAmount, originTransDocument, originTransSerial, originTransDocNumber, tenderID, transaction, originalPurchaseResult);

            }
            catch (Exception exception)
            {
                _smartApp?.Logger.Error(exception, string.Format("ERROR: {0} \r\n INNER EXCEPTION: {1} \r\n STACK TRACE: {2}.", exception.Message, exception.InnerException != null ? exception.InnerException.Message : string.Empty, exception.StackTrace));
            }
            return res;
        }

        public void Reprint()
        {

        }

        public bool Terminate()
        {
            return true;
        }

        #endregion
        public void WorkstationVisible(bool visible)
        {
        }

        /// <summary>
        /// Performs Connection first, which also refreshes OriginalPosIdentification. When it
        /// fails, Connection's message is returned. Any exception in this path, including a wrong
        /// settings type, becomes (false, exception message).
        /// </summary>
        public Tuple<bool, string> OpenPeriod(TPAsSettingsModel tPAsSettingsModel)
        {
            try
            {
                var _tPASettings = (NewNoteSettingsModel)tPAsSettingsModel;
                if (!Connection(tPAsSettingsModel))
                {
                    return Tuple.Create(false, TransactionMessage);
                }
                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "SDSP4 NEW # OpenPeriod # Function", Offline);
                // Tuple.Create evaluates its arguments left to right, so OpenPeriodExecute runs
                // before TransactionMessage is read and any failure message it sets appears in the
                // result. On success neither call assigns TransactionMessage, so the second item
                // carries its previous value.
                return Tuple.Create(OpenPeriodExecute(_tPASettings), TransactionMessage);
            }
            catch (Exception exception)
            {
                _smartApp?.Logger.Error(exception, string.Format("ERROR: {0} \r\n INNER EXCEPTION: {1} \r\n STACK TRACE: {2}.", exception.Message, exception.InnerException != null ? exception.InnerException.Message : string.Empty, exception.StackTrace));
                TransactionMessage = exception.Message;
                return Tuple.Create(false, TransactionMessage);
            }
        }

        /// <summary>
        /// Same pattern as OpenPeriod: connection check, then the close command, with exceptions
        /// returned as (false, message).
        /// </summary>
        public Tuple<bool, string> ClosePeriod(TPAsSettingsModel tPAsSettingsModel, string iban = "")
        {
            try
            {
                var _tPASettings = (NewNoteSettingsModel)tPAsSettingsModel;
                if (!Connection(tPAsSettingsModel))
                {
                    return Tuple.Create(false, TransactionMessage);
                }
                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "SDSP4 NEW # OpenPeriod # Function", Offline);
                // Argument order matters here as in OpenPeriod: ClosePeriodExecute runs first, so
                // its failure message is what the tuple returns.
                return Tuple.Create(ClosePeriodExecute(_tPASettings), TransactionMessage);
            }
            catch (Exception exception)
            {
                _smartApp?.Logger.Error(exception, string.Format("ERROR: {0} \r\n INNER EXCEPTION: {1} \r\n STACK TRACE: {2}.", exception.Message, exception.InnerException != null ? exception.InnerException.Message : string.Empty, exception.StackTrace));
                TransactionMessage = exception.Message;
                return Tuple.Create(false, TransactionMessage);
            }
        }
        #endregion
        #region "Private Methods"
        /// <summary>
        /// Sends a purchase to the terminal and converts the library Result into a
        /// PerformTransactionResult. There are three outcomes: success copies the description,
        /// ExtraData and receipts; a terminal failure copies the message and the OutcomeUnknown
        /// flag; an exception is reported as outcome unknown. Receipts are written to
        /// MerchantTicket and ClientTicket only on success.
        /// </summary>
        private PerformTransactionResult CreatePayment(NewNoteSettingsModel newNoteSettingsModel, int transactionAmount, 
            object transaction, short tenderID)
        {
            PerformTransactionResult performTransactionResult = new PerformTransactionResult();

            NewNoteSPRemote newNoteSPRemote = null;
            string sResultMessageDebug = string.Empty;
            try
            {
                newNoteSPRemote = new NewNoteSPRemote(newNoteSettingsModel.IpAddress, newNoteSettingsModel.Port, _smartApp.Logger);
                var referenceGuid = Guid.NewGuid();
                // The default GUID string starts with eight hex digits, so the reference is four
                // hex characters, for example "3f2a", giving 65536 possible values per call.
                var reference = referenceGuid.ToString().Substring(0, 4);
                // Left-pads to eight characters, for example 1250 becomes "00001250". PadLeft
                // never truncates, so an amount with more than eight digits is sent at its full
                // length.
                var sAmount = transactionAmount.ToString().PadLeft(8, '0');
                // Subscribed before Purchase so that messages the library raises during the
                // exchange are logged; the finally block removes the handler from this short-lived
                // client.
                newNoteSPRemote.MessageSent += NewNoteSPRemote_MessageSent;
                _smartApp.Logger.Info($"SDSP3 NEW # CreatePayment # newNoteSPRemote.Purchase - Reference: {reference}, Amount: {sAmount}, Address: {newNoteSettingsModel.IpAddress}, Port: {newNoteSettingsModel.Port}.");
                // Requests a receipt formatted for 40-character lines; PrintReceiptOnTPA from the
                // settings decides whether the terminal prints it as well.
                Result result = newNoteSPRemote.Purchase(reference, sAmount, newNoteSettingsModel.PrintReceiptOnTPA, ReceiptWidth.Char40);
                sResultMessageDebug = result.Message;
                _smartApp.Logger.Info($"SDSP3 NEW # CreatePayment # newNoteSPRemote.Purchase - Result: Reference: {reference}, SUCCESS: {result.Success}, UNKNOWN: {result.OutcomeUnknown}");
                if (result.Success)
                {
                    // Fills a missing POS identification from the value cached by Connection. This
                    // PurchaseResult is returned as ExtraData and can later be serialized for a
                    // refund, so the field has to be set here.
                    if (result.ExtraData is PurchaseResult _oPurchaseResult && string.IsNullOrEmpty(_oPurchaseResult.OriginalPosIdentification))
                    {
                        _oPurchaseResult.OriginalPosIdentification = OriginalPosIdentification;
                        _smartApp.Logger.Info($"SDSP3 NEW # CreatePayment # result.Success OriginalPosIdentification: {OriginalPosIdentification} - reference: {reference}");
                    }
                }
                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(result), Offline);
                if (!result.Success)
                {
                    new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), result.Message, Offline);
                    // OutcomeUnknown means the terminal's final answer was not obtained, so the
                    // charge may or may not have gone through; the error is logged with reference,
                    // amount and address for later reconciliation.
                    if (result.OutcomeUnknown)
                    {
                        _smartApp.Logger.Error(new InvalidOperationException("OutcomeUnknown"), $"SDSP3 NEW # CreatePayment # OutcomeUnknown.. Reference: {reference}, Amount: {sAmount}, Address: {newNoteSettingsModel.IpAddress}, Port: {newNoteSettingsModel.Port}");
                    }

                    // An unknown outcome replaces the terminal text with the localized no-answer
                    // message; any other failure keeps the terminal's own message.
                    string errorMessageBuilded = result.OutcomeUnknown ? Global.ErrorTerminalNoAnswerOutcomeUnknown : result.Message;
                    TransactionMessage = errorMessageBuilded;
                    performTransactionResult.Message = errorMessageBuilded;
                    performTransactionResult.OutcomeUnknown = result.OutcomeUnknown;
                    return performTransactionResult;
                }
                // On success the user-facing text is MessageDescription, whereas failures use
                // Message.
                TransactionMessage = result.MessageDescription;
                // Receipts are read only when ExtraData is a PurchaseResult; otherwise both
                // tickets become null, overwriting any earlier tickets.
                var receiptData = (result.ExtraData as PurchaseResult)?.ReceiptData;
                performTransactionResult.Message = result.MessageDescription;
                performTransactionResult.Success = result.Success;
                performTransactionResult.ExtraData = result.ExtraData;
                MerchantTicket = receiptData?.MerchantCopy;
                ClientTicket = receiptData?.ClientCopy;
                return performTransactionResult;
            }
            catch (Exception exception)
            {
                _smartApp?.Logger.Error(exception, string.Format("ERROR: {0} \r\n INNER EXCEPTION: {1} \r\n STACK TRACE: {2}.", exception.Message, exception.InnerException != null ? exception.InnerException.Message : string.Empty, exception.StackTrace));
                // Any exception is reported as outcome unknown with the no-answer message, so the
                // caller treats the payment as unresolved rather than as a plain decline.
                TransactionMessage = Global.ErrorTerminalNoAnswerOutcomeUnknown;
                performTransactionResult.Message = TransactionMessage;
                performTransactionResult.OutcomeUnknown = true;
                return performTransactionResult;
            }
            finally
            {
                if (_smartApp != null)
                {
                    if (_smartApp.Debug)
                    {
                        _smartApp.Logger.Info(sResultMessageDebug);
                    }
                }
                // The null check covers a failure in the client constructor, where no handler was
                // ever attached.
                if (newNoteSPRemote != null)
                {
                    newNoteSPRemote.MessageSent -= NewNoteSPRemote_MessageSent;
                }
            }
        }

        /// <summary>
        /// Sends a refund based on the original purchase data. That data is taken from
        /// originalPurchaseResult when given, or else looked up by document, serial, number and
        /// tender. The JSON is deserialized to PurchaseResult, the amount is replaced with the
        /// refund amount, and the result is returned in the same form as CreatePayment.
        /// </summary>
        private PerformTransactionResult CreateRefundPayment(NewNoteSettingsModel newNoteSettingsModel, int transactionAmount, 
            string originTransDocument, string originTransSerial, string originTransDocNumber, short tenderID, object transaction, string originalPurchaseResult = null)
        {
            PerformTransactionResult performTransactionRes = new PerformTransactionResult();

            NewNoteSPRemote newNoteSPRemote = null;

            string sResultMessageDebug = string.Empty;

            try
            {
                newNoteSPRemote = new NewNoteSPRemote(newNoteSettingsModel.IpAddress, newNoteSettingsModel.Port, _smartApp.Logger);

                if (string.IsNullOrEmpty(originalPurchaseResult))
                {
                    // Convert.ToInt64 turns a null document number into 0 and throws
                    // FormatException on non-numeric text; that exception ends in the catch below
                    // and returns the still-empty result.
                    originalPurchaseResult = new ProviderHelper(_smartApp).GetUX_SD_Cashless_Transaction_ExtraData(originTransDocument, originTransSerial, Convert.ToInt64(originTransDocNumber), tenderID);
                }
                Result result = new Result();

                // A null lookup result takes the else branch, which reports the original
                // transaction as not found without contacting the terminal.
                if (originalPurchaseResult != null)
                {
                    var purchaseOriginal = JsonConvert.DeserializeObject<PurchaseResult>(originalPurchaseResult);
                    // The refund amount is written unpadded, for example 1250 becomes "1250",
                    // unlike the eight-digit string used for purchases.
                    purchaseOriginal.Amount = transactionAmount.ToString();
                    // The identification stored with the purchase wins; the cached value from
                    // Connection is used only when the stored one is empty and the cache is not.
                    if (string.IsNullOrEmpty(purchaseOriginal.OriginalPosIdentification))
                    {
                        if (!string.IsNullOrEmpty(this.OriginalPosIdentification))
                        {
                            purchaseOriginal.OriginalPosIdentification = this.OriginalPosIdentification;
                            _smartApp.Logger.Warn($"SDSP3 NEW # CreateRefundPayment # *** OriginalPosIdentification set from terminal: '{this.OriginalPosIdentification}' ***");
                        }
                    }
                    _smartApp.Logger.Info($"SDSP3 NEW # CreateRefundPayment # originalPurchaseResult.TransactionId: {purchaseOriginal.TransactionId}, Amount: {purchaseOriginal.Amount}, OriginalPosIdentification: {purchaseOriginal.OriginalPosIdentification}, OriginalReceiptData: {purchaseOriginal.OriginalReceiptData}");
                    newNoteSPRemote.MessageSent += NewNoteSPRemote_MessageSent;
                    result = newNoteSPRemote.Refund(purchaseOriginal, newNoteSettingsModel.PrintReceiptOnTPA);
                    sResultMessageDebug = result.Message;
                    // These fields and tickets are assigned before the success check below, so on
                    // a failed refund ExtraData and the tickets still reflect the terminal's
                    // refund reply.
                    var receiptData = (result.ExtraData as PurchaseResult)?.ReceiptData;
                    performTransactionRes.Message = result.MessageDescription;
                    performTransactionRes.Success = result.Success;
                    performTransactionRes.ExtraData = result.ExtraData;
                    MerchantTicket = receiptData?.MerchantCopy;
                    ClientTicket = receiptData?.ClientCopy;
                    new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(result), Offline);
                }
                else
                {
                    // In this branch OutcomeUnknown keeps its default, so the error message chosen
                    // below is ErrorOriginalTransactionNotFound.
                    result.Success = false;
                    result.Message = Global.ErrorOriginalTransactionNotFound;
                }

                if (!result.Success)
                {
                    new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), result.Message, Offline);
                    if (result.OutcomeUnknown)
                    {
                        _smartApp.Logger.Error(new InvalidOperationException("OutcomeUnknown"), $"InvalidOperation on refund, check last purchase for n. {transactionAmount} of ref. {originTransDocument}-{originTransSerial}-{originTransDocNumber} try Terminal IP: {newNoteSettingsModel.IpAddress} - Port: {newNoteSettingsModel.Port}");
                    }

                    // Same message choice as in CreatePayment: the localized no-answer text for an
                    // unknown outcome, otherwise the message from the result.
                    string errorMessageBuilded = result.OutcomeUnknown ? Global.ErrorTerminalNoAnswerOutcomeUnknown   : result.Message;
                    TransactionMessage = errorMessageBuilded;
                    performTransactionRes.Message = errorMessageBuilded;
                    performTransactionRes.OutcomeUnknown = result.OutcomeUnknown;
                    return performTransactionRes;
                }

                // Message and Success were already set on performTransactionRes in the refund
                // branch; only TransactionMessage and the tickets are refreshed here.
                TransactionMessage = result.MessageDescription;

                var receiptData2 = (result.ExtraData as PurchaseResult)?.ReceiptData;
                MerchantTicket = receiptData2?.MerchantCopy;
                ClientTicket = receiptData2?.ClientCopy;
                return performTransactionRes;
            }
            catch (Exception exception)
            {
                // Unlike CreatePayment, this catch neither sets OutcomeUnknown nor updates
                // TransactionMessage; it returns whatever fields were filled before the exception.
                _smartApp?.Logger.Error(exception, string.Format("ERROR: {0} \r\n INNER EXCEPTION: {1} \r\n STACK TRACE: {2}.", exception.Message, exception.InnerException != null ? exception.InnerException.Message : string.Empty, exception.StackTrace));
                return performTransactionRes;
            }
            finally
            {
                if (_smartApp != null)
                {
                    if (_smartApp.Debug)
                    {
                        _smartApp.Logger.Info(sResultMessageDebug);
                    }
                }

                if (newNoteSPRemote != null)
                {
                    newNoteSPRemote.MessageSent -= NewNoteSPRemote_MessageSent;
                }
            }
        }
        
        /// <summary>
        /// Runs the terminal's open-period command with a fresh four-character reference. The
        /// UseSupervisorCard setting and the receipt options are passed through. It returns false
        /// on a terminal failure, storing the message, or on any exception, which is only logged.
        /// </summary>
        private bool OpenPeriodExecute(NewNoteSettingsModel newNoteSettingsModel)
        {
            NewNoteSPRemote newNoteSPRemote = null;
            var sResultMessageDebug = string.Empty;
            try
            {
                newNoteSPRemote = new NewNoteSPRemote(newNoteSettingsModel.IpAddress, newNoteSettingsModel.Port, _smartApp.Logger);
                var referenceGuid = Guid.NewGuid();
                var reference = referenceGuid.ToString().Substring(0, 4);
                newNoteSPRemote.MessageSent += NewNoteSPRemote_MessageSent;
                var result = newNoteSPRemote.OpenPeriod(reference, newNoteSettingsModel.UseSupervisorCard, newNoteSettingsModel.PrintReceiptOnTPA, ReceiptWidth.Char40);
                sResultMessageDebug = result.Message;
                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(result), Offline);
                if (!result.Success)
                {
                    new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), result.Message, Offline);
                    TransactionMessage = result.Message;
                    return false;
                }

                // Receipts are taken only if the library returns a PurchaseResult for this
                // command; otherwise both tickets become null.
                var receiptData = (result.ExtraData as PurchaseResult)?.ReceiptData;
                MerchantTicket = receiptData?.MerchantCopy;
                ClientTicket = receiptData?.ClientCopy;
                return result.Success;
            }
            catch (Exception exception)
            {
                _smartApp?.Logger.Error(exception, string.Format("ERROR: {0} \r\n INNER EXCEPTION: {1} \r\n STACK TRACE: {2}.", exception.Message, exception.InnerException != null ? exception.InnerException.Message : string.Empty, exception.StackTrace));
                return false;
            }
            finally
            {
                if (_smartApp != null && _smartApp.Debug)
                {
                    _smartApp.Logger.Info(sResultMessageDebug);
                }
                if (newNoteSPRemote != null)
                {
                    newNoteSPRemote.MessageSent -= NewNoteSPRemote_MessageSent;
                }
            }
        }

        /// <summary>
        /// Mirrors OpenPeriodExecute but sends the close-period command; the same reference scheme,
        /// logging, receipt handling and failure rules apply.
        /// </summary>
        private bool ClosePeriodExecute(NewNoteSettingsModel newNoteSettingsModel)
        {
            NewNoteSPRemote newNoteSPRemote = null;
            string sResultMessageDebug = string.Empty;
            try
            {
                newNoteSPRemote = new NewNoteSPRemote(newNoteSettingsModel.IpAddress, newNoteSettingsModel.Port, _smartApp.Logger);
                var referenceGuid = Guid.NewGuid();
                var reference = referenceGuid.ToString().Substring(0, 4);
                newNoteSPRemote.MessageSent += NewNoteSPRemote_MessageSent;
                var result = newNoteSPRemote.ClosePeriod(reference, newNoteSettingsModel.UseSupervisorCard, newNoteSettingsModel.PrintReceiptOnTPA, ReceiptWidth.Char40);
                sResultMessageDebug = result.Message;
                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(result), Offline);
                if (!result.Success)
                {
                    new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), result.Message, Offline);
                    TransactionMessage = result.Message;
                    return false;
                }

                // As in OpenPeriodExecute, a non-PurchaseResult ExtraData clears both tickets to
                // null.
                var receiptData = (result.ExtraData as PurchaseResult)?.ReceiptData;
                MerchantTicket = receiptData?.MerchantCopy;
                ClientTicket = receiptData?.ClientCopy;
                return result.Success;
            }
            catch (Exception exception)
            {
                _smartApp?.Logger.Error(exception, string.Format("ERROR: {0} \r\n INNER EXCEPTION: {1} \r\n STACK TRACE: {2}.", exception.Message, exception.InnerException != null ? exception.InnerException.Message : string.Empty, exception.StackTrace));
                return false;
            }
            finally
            {
                if (_smartApp != null)
                {
                    if (_smartApp.Debug)
                    {
                        _smartApp.Logger.Info(sResultMessageDebug);
                    }
                }
                if (newNoteSPRemote != null)
                {
                    newNoteSPRemote.MessageSent -= NewNoteSPRemote_MessageSent;
                }
            }
        }
        #endregion
        #region EVENTS HANDLERS

        /// <summary>
        /// Shared by all four terminal operations; each raw message string the library reports is
        /// written as its own sync log entry under this method's name.
        /// </summary>
        private void NewNoteSPRemote_MessageSent(object sender, string e)
        {
            new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), e, Offline);
        }


        #endregion
        #region Dispose
        /// <summary>
        /// Only records that disposal happened. Terminal clients are locals created and released
        /// within each call, so the instance keeps none of them.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        /// <summary>
        /// Follows the standard dispose pattern; GC.SuppressFinalize is called even though this
        /// class declares no finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
       
    }
}
