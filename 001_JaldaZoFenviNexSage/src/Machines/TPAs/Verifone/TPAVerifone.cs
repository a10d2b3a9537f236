/*
 * Drives a Verifone card terminal through an event-driven payment client and turns its
 * asynchronous callbacks into blocking calls for the point-of-sale interface. Connection builds
 * the client once, subscribes its handlers and runs a four-step handshake: SDK link, login,
 * session start and merchandise. Each step is issued only after the previous step's flag became
 * true, and each is followed by a wait on its own ManualResetEvent. The handlers record results in
 * shared boolean fields and set the matching event to release the waiting caller. Receive and
 * Release reuse the connection to send a sale or a refund, and Dispose ends the session and tears
 * the client down with bounded waits.
 */
using System;
using System.Drawing;
using System.Threading;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Utilities;
using JaldaZo.FenviNex.Sage.Models.TPAs.Verifone;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using VelvaTo.Core.Classes;
using JaldaZo.FenviNex.Sage.Models.Constants;
using System.Windows.Forms;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Verifone
{
    /// <summary>
    /// Each public operation blocks its caller until a terminal callback sets the matching reset
    /// event, so the handlers below must keep setting the right event for every outcome or the
    /// caller waits forever.
    /// </summary>
    public class TPAVerifone : IPDQ, IHardware, IDisposable
    {
        #region Private Constants

        private const string _readCloseSessionCommand = "CommunicateWithPaymentSDK";
        private const string _loginCommand = "LoginWithCredentials";
        private const string _startSessionCommand = "StartSession";
        private const string _addMerchandiseCommand = "AddMerchandise";
        private const string _paymentTransactionCommand = "PaymentTransaction";
        private const string _closeSessionCommand = "EndSession";
        private const string _tearDownCommand = "TearDown";
        /// <summary>
        /// CreatePayment and CreateRefundPayment compare the lowercased terminal message to this
        /// text, so a message such as "Payment Success" also counts as a match.
        /// </summary>
        private const string _expectedCorrectStatus = "payment success";
        /// <summary>
        /// Bounds each of the two waits in Dispose, so teardown takes at most about 60 seconds even
        /// if no callback arrives.
        /// </summary>
        private const int _tearDownTimeoutMilliseconds = 30000;

        #endregion

        #region Private Attributes

        /// <summary>
        /// Handshake results, set to true by the event handlers when the matching callback reports
        /// "OK". Nothing in this class sets them back to false, so after one successful handshake
        /// they stay true for the life of the instance.
        /// </summary>
        private bool _isCommunicateWithPaymentSDK;
        private bool _isLoginWithCredentials;
        private bool _isStartSession;
        private bool _isAddMerchandise;
        /// <summary>
        /// Set in HandleEventsPaymentCompletedStatus from the Status of the last PaymentQuestion
        /// event and read by both payment methods after their wait returns.
        /// </summary>
        private bool _isPaymentTransactionSucessful;
        private bool _isEndSessionSucessful;
        private bool _isPaymentTransactionCompleted;

        /// <summary>
        /// Holds the Message of the last PaymentQuestion event. It stays null until the first such
        /// event arrives.
        /// </summary>
        private string _paymentTransactionMessage;
        /// <summary>
        /// Makes Dispose(bool) run its teardown only once, so any later Dispose call does nothing.
        /// </summary>
        private bool _disposed;
        #endregion

        #region Private Objects

        /// <summary>
        /// The smart application interface
        /// </summary>
        private readonly VelvaTo.Core.Interfaces.ISmartApp _smartApp;

        /// <summary>
        /// Created lazily by Connection and set to null in Dispose. While it is non-null,
        /// Connection skips the handshake and only reports the stored flags.
        /// </summary>
        private VerifonePayment.Lib.VerifonePayment _verifonePayment;
        #endregion

        #region Synchronization objects

        /// <summary>
        /// There is one event per handshake step plus one for payments. All start unsignalled, and
        /// WaitBlocking resets each one after waking, so every wait needs a fresh Set. The SDK
        /// event is also set by several unrelated callbacks and is reused for the Dispose waits.
        /// </summary>
        private readonly ManualResetEvent _taskCommunicateWithPaymentSDKMRE = new ManualResetEvent(false);
        private readonly ManualResetEvent _taskLoginWithCredentiasMRE = new ManualResetEvent(false);
        private readonly ManualResetEvent _taskStartSesionMRE = new ManualResetEvent(false);
        private readonly ManualResetEvent _taskAddMerchandiseMRE = new ManualResetEvent(false);
        private readonly ManualResetEvent _taskPaymentTransactionMRE = new ManualResetEvent(false);

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the host application, used for logging, and the offline flag, which is passed to
        /// every sync-log entry written here.
        /// </summary>
        public TPAVerifone(VelvaTo.Core.Interfaces.ISmartApp smartApp, bool offline)
        {
            _smartApp = smartApp;
            Offline = offline;
        }
        #endregion

        #region SmartPOS Public Properties

        /// <summary>
        /// Combines the fixed brand and model into "Verifone-C680".
        /// </summary>
        public string HardwareID => HardwareBrand + "-" + HardwareModel;

        public string HardwareType => TPATypeText.TPA;

        public string HardwareBrand => "Verifone";

        public string HardwareModel => "C680";

        public Bitmap HardwareLogo => null;

        public bool CanShowMessages { get; set; } = true;

        public bool IsServer { get; set; } = false;

        public string TransactionMessage { get; set; }

        public string ClientTicket { get; set; }

        public string MerchantTicket { get; set; }

        public string FederalTaxID { get; set; }

        public string FederalTaxIDISO2Code { get; set; }

        public int SatisfactionScore { get; set; } = -1;

        public bool Offline { get; set; } = false;

        public event EventHandler<TicketPrintedEventArgs> TicketPrinted;

        #endregion Public Properties

        #region SmartPOS Public Methods

        /// <summary>
        /// Always grants back-office access, whatever access level is passed in.
        /// </summary>
        public bool BackOffice(string accessLevel)
        {
            return true;
        }

        /// <summary>
        /// Connects first and fails with the generic error reason if the handshake does not
        /// complete. DoCancel then calls Connection again; because the client already exists by
        /// then, that second call only re-reads the stored flags.
        /// </summary>
        public bool Cancel(TPAsSettingsModel tPAsSettingsModel, object transaction)
        {
            try
            {
                if (!Connection(tPAsSettingsModel))
                {
                    TransactionMessage = DefaultHardwareStrings.ReasonError;
                    return false;
                }

                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "Começa", Offline);

                // The cast throws InvalidCastException for any other settings subtype, and the
                // catch below turns that into a false result.
                return DoCancel((VerifoneSettingsModel)tPAsSettingsModel);
            }
            catch (Exception exc)
            {
                _smartApp?.Logger.Error(exc, $"Error: {exc.Message}{(exc.InnerException != null ? "; Inner: " + exc.InnerException.Message : string.Empty)}\nStack: {exc.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// The autoStartServer and showForm parameters are not read here. On the first call,
        /// Connection creates the client for the configured IP address and walks the handshake. On
        /// later calls, it returns the flags from the earlier handshake without contacting the
        /// terminal.
        /// </summary>
        public bool Connection(TPAsSettingsModel tPAsSettingsModel, bool autoStartServer = false, bool showForm = false)
        {
            string message = string.Empty;

            // A direct cast, so settings of another terminal type throw before the try block and
            // the exception reaches the caller.
            VerifoneSettingsModel verifoneSettingsModel = (VerifoneSettingsModel)tPAsSettingsModel;
            new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "Começou Connection", Offline);

            try
            {
                if (_verifonePayment == null)
                {
                    _verifonePayment = new VerifonePayment.Lib.VerifonePayment(verifoneSettingsModel.IpAddress);

                    // Removing each handler before adding it keeps at most one subscription per
                    // handler, so a callback never runs twice for the same event.
                    _verifonePayment.StatusEventOccurred -= HandleEventsStatus;
                    _verifonePayment.StatusEventOccurred += HandleEventsStatus;
                    _verifonePayment.TransactionEventOccurred -= HandleEventsTransactionStatus;
                    _verifonePayment.TransactionEventOccurred += HandleEventsTransactionStatus;
                    _verifonePayment.DeviceVitalsInformationEventOccurred -= HandleEventsDeviceVitalsInformation;
                    _verifonePayment.DeviceVitalsInformationEventOccurred += HandleEventsDeviceVitalsInformation;
                    _verifonePayment.BasketEventOccurred -= HandleEventsBasketStatus;
                    _verifonePayment.BasketEventOccurred += HandleEventsBasketStatus;
                    _verifonePayment.NotificationEventOccurred -= HandleEventsNotificationStatus;
                    _verifonePayment.NotificationEventOccurred += HandleEventsNotificationStatus;
                    _verifonePayment.PaymentCompletedEventOccurred -= HandleEventsPaymentCompletedStatus;
                    _verifonePayment.PaymentCompletedEventOccurred += HandleEventsPaymentCompletedStatus;
                    _verifonePayment.CommerceEventOccurred -= HandleEventsCommerceStatus;
                    _verifonePayment.CommerceEventOccurred += HandleEventsCommerceStatus;
                    //-------------------------------------------------------------------
                    _verifonePayment.CommunicateWithPaymentSDK();
                    // Blocks with no timeout until a status, vitals, close-session or failed-login
                    // callback sets this event. Any status event wakes it, but only a
                    // CommunicationSdk event with "OK" sets the flag that lets login proceed.
                    WaitBlocking(_taskCommunicateWithPaymentSDKMRE, "");
                    //-------------------------------------------------------------------
                    if (_isCommunicateWithPaymentSDK)
                    {
                        _verifonePayment.LoginWithCredentials();
                        WaitBlocking(_taskLoginWithCredentiasMRE, "");
                    }
                    //-------------------------------------------------------------------
                    if (_isLoginWithCredentials)
                    {
                        // A new GUID is used as the session identifier for each fresh connection.
                        _verifonePayment.StartSession(Guid.NewGuid().ToString());
                        WaitBlocking(_taskStartSesionMRE, "");
                    }
                    //-------------------------------------------------------------------
                    if (_isStartSession)
                    {
                        _verifonePayment.AddMerchandise();
                        // Only a basket callback of type PaymentTransaction with "OK" sets the
                        // merchandise flag. Any basket callback still releases this wait.
                        WaitBlocking(_taskAddMerchandiseMRE, "");
                    }
                    //-------------------------------------------------------------------
                    return _isCommunicateWithPaymentSDK && _isLoginWithCredentials && _isStartSession ? _isAddMerchandise : false;
                }
            }
            catch (Exception exc)
            {
                _smartApp?.Logger.Error(exc, $"Error: {exc.Message}{(exc.InnerException != null ? "; Inner: " + exc.InnerException.Message : string.Empty)}");

                // Exposes the exception text to the caller through TransactionMessage, in place of
                // the generic error reason that the public methods use when Connection just
                // returns false.
                TransactionMessage = exc.Message;

                return false;
            }
            finally
            {
                if (_smartApp != null)
                    if (_smartApp.Debug)
                        _smartApp.Logger.Info(message);
            }
            
            // Reached only when the client already existed, so the result reflects the earlier
            // handshake and not the current state of the terminal.
            return _isCommunicateWithPaymentSDK && _isLoginWithCredentials && _isStartSession ? _isAddMerchandise : false;
        }

        public void EOD()
        {
        }

        /// <summary>
        /// Initialization is deferred to the first Connection call, so this reports success without
        /// doing anything.
        /// </summary>
        public bool Initialize()
        {
            return true;
        }

        /// <summary>
        /// Runs the handshake, logs the amount and sends a credit sale. On a failed connection or
        /// an exception, it returns a fresh result whose Success was never set here, and only the
        /// connection failure writes a reason to TransactionMessage.
        /// </summary>
        public PerformTransactionResult Receive(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, ref bool exit, string tillID, string salesman, Form transactionForm, short tenderID, object transaction = null)
        {
            PerformTransactionResult transactionResult = new PerformTransactionResult();

            try
            {
                if (!Connection(tPAsSettingsModel))
                {
                    TransactionMessage = DefaultHardwareStrings.ReasonError;
                    return transactionResult;
                }

                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"Condition: {transactionAmount}", Offline);

                // CreatePayment checks Connection once more, which returns the stored handshake
                // result without contacting the terminal.
                transactionResult = CreatePayment((VerifoneSettingsModel)tPAsSettingsModel, transactionAmount, tenderID);

                return transactionResult;
            }
            catch (Exception exc)
            {
                _smartApp?.Logger.Error(exc, $"Error: {exc.Message}{(exc.InnerException != null ? "; Inner: " + exc.InnerException.Message : string.Empty)}\nStack: {exc.StackTrace}");
                return transactionResult;
            }          
        }

        /// <summary>
        /// Follows the same pattern as Receive but sends a refund, and it copies only the boolean
        /// outcome into a fresh result.
        /// </summary>
        public PerformTransactionResult Release(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, string tillID, string salesman, Form transactionForm, string originTransDocument, string originTransSerial, string originTransDocNumber, short tenderID, object transaction, string originalPurchaseResult = null)
        {
            PerformTransactionResult transactionResult = new PerformTransactionResult();
            try
            {
                if (!Connection(tPAsSettingsModel))
                {
                    TransactionMessage = DefaultHardwareStrings.ReasonError;
                    return transactionResult;
                }

                new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"Condition: {transactionAmount}", Offline);

                transactionResult.Success = CreateRefundPayment((VerifoneSettingsModel)tPAsSettingsModel, transactionAmount, originTransDocument, originTransSerial, originTransDocNumber, tenderID, (dynamic)transaction, originalPurchaseResult);

                return transactionResult;
            }
            catch (Exception exc)
            {
                _smartApp?.Logger.Error(exc, $"Error: {exc.Message}{(exc.InnerException != null ? "; Inner: " + exc.InnerException.Message : string.Empty)}\nStack: {exc.StackTrace}");
                return transactionResult;
            }
        }


        public void Reprint()
        {
        }

        public bool Terminate()
        {
            return true;
        }

        public void WorkstationVisible(bool visible)
        {
        }

        /// <summary>
        /// Period opening is not supported, so it reports failure with an empty message.
        /// ClosePeriod below does the same.
        /// </summary>
        public Tuple<bool, string> OpenPeriod(TPAsSettingsModel tPAsSettingsModel) => Tuple.Create(false, string.Empty);

        public Tuple<bool, string> ClosePeriod(TPAsSettingsModel tPAsSettingsModel, string iban = "") => Tuple.Create(false, string.Empty);

        #endregion SmartPOS Public Methods

        #region Helper methods
        /// <summary>
        /// Payment Transaction (wireframe)
        /// </summary>
        /// <param name="verifoneSettingsModel"></param>
        /// <param name="transactionAmount"></param>
        /// <param name="tenderID"></param>
        /// <returns></returns>
        private PerformTransactionResult CreatePayment(VerifoneSettingsModel verifoneSettingsModel, int transactionAmount, short tenderID)
        {
            PerformTransactionResult transactionResult = new PerformTransactionResult();
            try
            {

                if (!Connection(verifoneSettingsModel))
                {
                    return transactionResult;
                }
                //---------------------------------------------------
                _verifonePayment.PaymentTransaction(transactionAmount, VerifonePayment.Lib.Enums.PaymentType.CreditSale, 2);
                WaitBlocking(_taskPaymentTransactionMRE, "");
                //---------------------------------------------------
                if (_paymentTransactionMessage.ToLower() != _expectedCorrectStatus)
                {
                    new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"{_paymentTransactionMessage}", Offline);

                    TransactionMessage = _paymentTransactionMessage;
                    return transactionResult;
                }
                // Both conditions must hold. For example, Status "OK" with Message "Payment
                // Success" gives true, while Status "KO" with the same message passes the text
                // check but gives false.
                transactionResult.Success = _isPaymentTransactionSucessful;
            }
            catch (Exception exc)
            {
                _smartApp?.Logger.Error(exc, $"Error: {exc.Message}{(exc.InnerException != null ? "; Inner: " + exc.InnerException.Message : string.Empty)}\nStack: {exc.StackTrace}");
                return transactionResult;
            }

            return transactionResult;
        }

        /// <summary>
        /// Refound Payment (wireframes)
        /// </summary>
        /// <param name="verifoneSettingsModel"></param>
        /// <param name="transactionAmount"></param>
        /// <param name="originTransDocument"></param>
        /// <param name="originTransSerial"></param>
        /// <param name="originTransDocNumber"></param>
        /// <param name="tenderID"></param>
        /// <param name="transaction"></param>
        /// <param name="originalPurchaseResult"></param>
        /// <returns></returns>
        private bool CreateRefundPayment(VerifoneSettingsModel verifoneSettingsModel, int transactionAmount, string originTransDocument, string originTransSerial, string originTransDocNumber, short tenderID, object transaction, string originalPurchaseResult = null)
        {
            try
            {
                if (!Connection(verifoneSettingsModel))
                {
                    return false;
                }
                //---------------------------------------------------
                _verifonePayment.PaymentTransaction(transactionAmount, VerifonePayment.Lib.Enums.PaymentType.Refund, 2);
                WaitBlocking(_taskPaymentTransactionMRE, "");
                //---------------------------------------------------
                if (_paymentTransactionMessage.ToLower() != _expectedCorrectStatus)
                {
                    new SyncLogsUtility(_smartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"{_paymentTransactionMessage}", Offline);

                    TransactionMessage = _paymentTransactionMessage;
                    return false;
                }

                return _isPaymentTransactionSucessful;
            }
            catch (Exception exc)
            {
                _smartApp?.Logger.Error(exc, $"Error: {exc.Message}{(exc.InnerException != null ? "; Inner: " + exc.InnerException.Message : string.Empty)}\nStack: {exc.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// Cancel Pending Terminal Operation(wireframes)
        /// </summary>
        /// <param name="verifoneSettingsModel"></param>
        /// <returns></returns>
        private bool DoCancel(VerifoneSettingsModel verifoneSettingsModel)
        {
            try
            {
                if (!Connection(verifoneSettingsModel))
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                _smartApp?.Logger.Error(exc, $"Error: {exc.Message}{(exc.InnerException != null ? "; Inner: " + exc.InnerException.Message : string.Empty)}\nStack: {exc.StackTrace}");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Logs the message, waits up to the timeout (without a limit by default), then resets the
        /// event so the next wait on it blocks again. The return value of WaitOne is not checked,
        /// so a timed-out wait continues just like a signalled one.
        /// </summary>
        private void WaitBlocking(ManualResetEvent manualResetEvent, string printMessage, int millisecondsTimeout = Timeout.Infinite)
        {
            _smartApp?.Logger.Info(printMessage + "Before waiting");
            manualResetEvent.WaitOne(millisecondsTimeout);
            manualResetEvent.Reset();
        }

        #endregion Helper methods

        #region HandlersStatus
        /// <summary>
        /// Handler implementation for basket events.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="VerifonePayment.Lib.Models.PaymentEventArgs"/> instance containing the event data.</param>
        private void HandleEventsBasketStatus(object sender, VerifonePayment.Lib.Models.PaymentEventArgs e)
        {
            _smartApp?.Logger.Info(String.Format("Status: [{0}], EventType: [{1}], Message: [{2}]", e.Status, e.Type, e.Message));

            if (e.Type == VerifonePayment.Lib.Enums.EventType.PaymentTransaction)
            {
                if (e.Status == "OK")
                {
                    _isAddMerchandise = true;
                }
            }
            _taskAddMerchandiseMRE.Set();
        }

        /// <summary>
        /// Handles the SDK link result. It sets the flag only for a CommunicationSdk event with
        /// "OK", but releases the SDK wait for any status event.
        /// </summary>
        private void HandleEventsStatus(object sender, VerifonePayment.Lib.Models.PaymentEventArgs e)
        {
            _smartApp?.Logger.Info(String.Format("Status: [{0}], EventType: [{1}], Message: [{2}]", e.Status, e.Type, e.Message));

            if (e.Type == VerifonePayment.Lib.Enums.EventType.CommunicationSdk)
            {
                if (e.Status == "OK")
                {
                    _isCommunicateWithPaymentSDK = true;
                }
            }
            _taskCommunicateWithPaymentSDKMRE.Set();
        }

        /// <summary>
        /// A single callback routes three event types. StartSession releases the session wait.
        /// CloseSession releases the shared SDK event, which is the first wait in Dispose.
        /// LoginCredentials releases the login wait.
        /// </summary>
        private void HandleEventsTransactionStatus(object sender, VerifonePayment.Lib.Models.PaymentEventArgs e)
        {
            _smartApp?.Logger.Info(String.Format("Status: [{0}], EventType: [{1}], Message: [{2}]", e.Status, e.Type, e.Message));

            if (e.Type == VerifonePayment.Lib.Enums.EventType.StartSession)
            {
                if (e.Status == "OK")
                {
                    _isStartSession = true;
                }
                _taskStartSesionMRE.Set();
            }

            if (e.Type == VerifonePayment.Lib.Enums.EventType.CloseSession)
            {
                if (e.Status == "OK")
                {
                    _isEndSessionSucessful = true;
                }
                _taskCommunicateWithPaymentSDKMRE.Set();
            }

            if (e.Type == VerifonePayment.Lib.Enums.EventType.LoginCredentials)
            {
                if (e.Status == "OK")
                {
                    _isLoginWithCredentials = true;
                }
                _taskLoginWithCredentiasMRE.Set();
                // A failed login also sets the shared SDK event. If that happens outside a wait,
                // the event stays signalled and the next wait on it returns at once.
                if (e.Status == "KO")
                {
                    _taskCommunicateWithPaymentSDKMRE.Set();
                }
            }
        }

        /// <summary>
        /// Handler implementation for commerce events.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="VerifonePayment.Lib.Models.PaymentEventArgs"/> instance containing the event data.</param>
        private void HandleEventsCommerceStatus(object sender, VerifonePayment.Lib.Models.PaymentEventArgs e)
        {
            _smartApp?.Logger.Info(String.Format("Status: [{0}], EventType: [{1}], Message: [{2}]", e.Status, e.Type, e.Message));

            if (e.Type == VerifonePayment.Lib.Enums.EventType.PrintCompletedTicket)
            {
                if (e.Status == "KO")
                {
                    _taskStartSesionMRE.Set();
                }
            }
        }

        /// <summary>
        /// Handler implementation for device vitals information events.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="VerifonePayment.Lib.Models.PaymentEventArgs"/> instance containing the event data.</param>
        private void HandleEventsDeviceVitalsInformation(object sender, VerifonePayment.Lib.Models.PaymentEventArgs e)
        {
            _smartApp?.Logger.Info(String.Format("Status: [{0}], EventType: [{1}], Message: [{2}]", e.Status, e.Type, e.Message));

            _taskCommunicateWithPaymentSDKMRE.Set();
        }

        /// <summary>
        /// Handler implementation for notification events.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="VerifonePayment.Lib.Models.PaymentEventArgs"/> instance containing the event data.</param>
        private void HandleEventsNotificationStatus(object sender, VerifonePayment.Lib.Models.PaymentEventArgs e)
        {
            _smartApp?.Logger.Info(String.Format("Status: [{0}], EventType: [{1}], Message: [{2}]", e.Status, e.Type, e.Message));
        }

        /// <summary>
        /// Handler implementation for payment completed events.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="VerifonePayment.Lib.Models.PaymentEventArgs"/> instance containing the event data.</param>
        private void HandleEventsPaymentCompletedStatus(object sender, VerifonePayment.Lib.Models.PaymentEventArgs e)
        {
            _smartApp?.Logger.Info(String.Format("Status: [{0}], EventType: [{1}], Message: [{2}]", e.Status, e.Type, e.Message));
            if (e.Type == VerifonePayment.Lib.Enums.EventType.EndSession)
            {
                if (e.Message == "Success")
                {
                    _isEndSessionSucessful = true;
                }
            }
            if (e.Type == VerifonePayment.Lib.Enums.EventType.PaymentQuestion)
            {
                _isPaymentTransactionSucessful = e.Status == "OK";
                _paymentTransactionMessage = e.Message;
                _taskPaymentTransactionMRE.Set();
            }
        }
        #endregion

        #region IDisposable Support

        /// <summary>
        /// When disposing, ends the session and tears the client down, with each step followed by a
        /// wait of up to 30 seconds on the shared SDK event. The client reference is cleared in
        /// both cases, so a later Connection call would build a new client and redo the handshake.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_verifonePayment != null)
                    {
                        _verifonePayment.EndSession();
                        WaitBlocking(_taskCommunicateWithPaymentSDKMRE, "TearDown: ", _tearDownTimeoutMilliseconds);
                        _verifonePayment.TearDown();
                        WaitBlocking(_taskCommunicateWithPaymentSDKMRE, "TearDown: ", _tearDownTimeoutMilliseconds);
                    }
                }
                _verifonePayment = null;
                _disposed = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // Tells the garbage collector not to run a finalizer for this object, since the
            // cleanup has already run.
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support

    }
}
