/*
 * Connects the application's payment-terminal contract (IPDQ, IHardware) to a Petrotec terminal
 * that is reached at the network address held in its settings. The status check, purchase, refund,
 * open-period and close-period calls each build a new PetrotecRemote from that address and a
 * callback URL made from the local IP. Each one runs a single command, logs it through
 * SyncLogsUtility and copies the outcome into shared instance state: TransactionMessage for
 * failure text, MerchantTicket and ClientTicket for receipts, and OriginalPosIdentification for
 * the status check. Receive and Release wrap the private CreatePayment and CreateRefundPayment.
 * The public OpenPeriod and ClosePeriod call Connection first and go on only when it succeeds.
 * Callers read tickets and messages from the properties after a call returns, so a later call can
 * replace what an earlier one left.
 */
using Newtonsoft.Json; 
using PetrotecRemotePurchaseTerminalIntegration.Lib;
using PetrotecRemotePurchaseTerminalIntegration.Lib.Models; 
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using JaldaZo.FenviNex.Sage.Models.TPAs.Petrotec;
using JaldaZo.FenviNex.Sage.Utilities;
using VelvaTo.Core.Interfaces; 
using System;
using System.Drawing; 
using System.Windows.Forms;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Petrotec
{
    /// <summary>
    /// Petrotec TPA
    /// </summary>
    public class TPAPetrotec : IPDQ, IHardware, IDisposable
    {
        #region Members

        private bool isServer;
        private bool disposed = false;
        /// <summary>
        /// Starts as true, so message display is allowed until a caller turns it off through
        /// CanShowMessages.
        /// </summary>
        private bool canShowMessages = true;
        /// <summary>
        /// Set only by Connection, from the status command's ExtraData, when the terminal reports
        /// success. A failed check leaves it as it was, so it can still hold the value from an
        /// earlier successful check.
        /// </summary>
        private string _originalPosIdentification;
        /// <summary>
        /// Shared failure text. Connection, CreatePayment, CreateRefundPayment and the private
        /// period methods write the terminal's or the exception's message here. The public
        /// OpenPeriod and ClosePeriod return it as the second tuple item. Nothing here resets it on
        /// success, so its content is meaningful after a false result.
        /// </summary>
        private string _transactionMessage;
        /// <summary>
        /// Filled from ReceiptData after a purchase, refund, open-period or close-period command
        /// returns a result. The null-conditional reads store null when the result carries no
        /// receipt.
        /// </summary>
        private string _clientTicket;
        private string _merchantTicket;
        private string _federalTaxID;
        private string _federalTaxIDISO2Code;      
        /// <summary>
        /// Starts at -1 and keeps that value until a caller sets SatisfactionScore. No method in
        /// this class changes it.
        /// </summary>
        private int _satisfactionScore = -1;
        /// <summary>
        /// Passed as the last argument of every SyncLogsUtility.AddLog call in this class.
        /// </summary>
        private bool offline;
        /// <summary>
        /// Supplies the logger and the Debug flag, and is handed to SyncLogsUtility and
        /// ProviderHelper. The logging paths guard it with ?. or a null check, but the
        /// SyncLogsUtility and ProviderHelper constructors receive it exactly as given.
        /// </summary>
        private readonly ISmartApp SmartApp;
        #endregion

        #region Public Properties

        /// <summary>
        /// Hardware ID 
        /// </summary>
        public string HardwareID => HardwareBrand + "-" + HardwareModel;

        /// <summary>
        /// Hardware Type
        /// </summary>
        public string HardwareType => TPATypeText.TPA;

        /// <summary>
        /// Hardware commercial Brand
        /// </summary> 
        public string HardwareBrand => "Petrotec";

        /// <summary>
        /// Hardware commercial Model
        /// </summary>
        public string HardwareModel => "XELIO K PRO";

        /// <summary>
        /// Logo representing the hardware
        /// </summary>
        public Bitmap HardwareLogo => null;

        /// <summary>
        /// Indicates if messages can be shown
        /// </summary>
        public bool CanShowMessages { get => canShowMessages; set => canShowMessages = value; }

        /// <summary>
        /// Indicates if POS is of type Server
        /// </summary>
        public bool IsServer { get => isServer; set => isServer = value; }

        /// <summary>
        /// Origin POS identification.
        /// </summary>
        public string OriginalPosIdentification { get => _originalPosIdentification; private set => _originalPosIdentification = value; }

        /// <summary>
        /// Operation Message.
        /// </summary>
        public string TransactionMessage { get => _transactionMessage; set => _transactionMessage = value; }

        /// <summary>
        /// Client Via Card Payment Ticket.
        /// </summary>
        public string ClientTicket { get => _clientTicket; set => _clientTicket = value; }

        /// <summary>
        /// Merchant Via Card Payment Ticket.
        /// </summary>
        public string MerchantTicket { get => _merchantTicket; set => _merchantTicket = value; }

        /// <summary>
        /// Hols the Federal Tax Id of the operator
        /// </summary>
        public string FederalTaxID { get => _federalTaxID; set => _federalTaxID = value; }

        /// <summary>
        /// Hold the ISO 3166-1 alpha-2 country code of the federal tax id
        /// </summary>
        public string FederalTaxIDISO2Code { get => _federalTaxIDISO2Code; set => _federalTaxIDISO2Code = value; }
        /// <summary>
        /// Holds customer satisfaction score
        /// </summary>
        public int SatisfactionScore { get => _satisfactionScore; set => _satisfactionScore = value; }

        /// <summary>
        /// Holds whether offline transactions are allowed or not
        /// </summary>
        public bool Offline { get => offline; set => offline = value; }

        #endregion
        #region IPDQ Members
        /// <summary>
        /// Constructor for the class
        /// </summary>
        public TPAPetrotec(ISmartApp smartApp, bool offline)
        {
            // Only stores the dependencies. The terminal is first contacted by Connection or by
            // one of the operation methods.
            SmartApp = smartApp;
            Offline = offline;
        }


        #endregion
        #region Public Methods

        /// <summary>
        /// Returns success without contacting the terminal, and accessLevel is not read.
        /// </summary>
        public bool BackOffice(string accessLevel)
        {
            return true;
        }

        /// <summary>
        /// Returns success without sending anything to the terminal. Neither argument is read.
        /// </summary>
        public bool Cancel(TPAsSettingsModel tPAsSettingsModel, object transaction)
        {
            return true;
        }


        /// <summary>
        /// Handles the connection to the TPA.
        /// Performs the connection with the TPA.
        /// </summary>
        /// <param name="autoStartServer">True to start the TCP Server automatically</param>
        /// <param name="showForm">True show form when operation fails</param>
        /// <returns>True if connection is OK, False if operation fails.</returns>
        public bool Connection(TPAsSettingsModel tPAsSettingsModel, bool autoStartServer = false, bool showForm = false)
        {
            // Stays false unless the status command comes back and its Success is copied in.
            bool result = false;
            // Declared outside the try so the finally block can write it to the debug log. It
            // stays empty when an exception occurs before the command returns.
            string message = string.Empty;
            // The cast runs before the try block. A settings object of another subtype therefore
            // throws InvalidCastException to the caller instead of returning false.
            PetrotecSettingsModel petrotecSettingsModel = (PetrotecSettingsModel)tPAsSettingsModel;

           // The request entry is written before the try block, so a failure while logging here
           // also reaches the caller.
           new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "Request", Offline);
            try
            {
                
                // TerminalStatus serves as the connection probe. The second argument is the
                // callback URL built by GetLocalIPAddress.
                var command = new PetrotecRemote(petrotecSettingsModel.TerminalAddress, GetLocalIPAddress()).TerminalStatus();
                
                result = command.Success;
                message = command.Message;
                if (command.Success)
                {
                    // ExtraData may be null, and the null-conditional then stores null rather than
                    // throwing.
                    OriginalPosIdentification = command.ExtraData?.ToString();
                }
                else
                {
                    // On a failed probe, the terminal's text becomes TransactionMessage.
                    // OpenPeriod and ClosePeriod return that text when they stop early.
                    TransactionMessage = command.Message;
                }

               // The whole command result is serialized to JSON, so the sync log holds Success,
               // Message and ExtraData together.
               new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(),
                   JsonConvert.SerializeObject(command), Offline);

            }
            catch (Exception exc)
            {
                // Exceptions thrown inside the try are logged with the inner exception's message
                // when there is one. The message is copied to TransactionMessage and the method
                // returns false, and the finally block still runs first.
                SmartApp?.Logger.Error(exc, string.Format("TPAPetrotec::Connection - Msg: {0} InnerEx: {1}", exc.Message, exc.InnerException != null ? exc.InnerException.Message : string.Empty));
                TransactionMessage = exc.Message;
                return false;
            }
            finally
            {
                if (SmartApp != null)
                {
                    // The terminal's message goes to the info log only in debug mode. After an
                    // exception it is the empty string.
                    if (SmartApp.Debug)
                    {
                        SmartApp.Logger.Info(message);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Performs the EOD (End of day) in TPA terminal (should not be used for DB)
        /// </summary>
        public void EOD()
        {
        }

        /// <summary>
        /// Do the initialize actions needed to be accomplished after machine registry and before transaction execution.
        /// Very important: Don't remove this method although it's empty.
        /// </summary>
        /// <returns>Indication of 'Initialize' success</returns>
        public bool Initialize()
        {
            return true;
        }

        /// <summary>
        /// Performs a deposit (TPA payment)
        ///     Return object result.ExtraData = EPayments.PaymentMethod
        /// </summary>
        /// <param name="transactionAmount">Amount of the transaction</param>
        /// <param name="exit">Exit from main form</param>
        /// <param name="transactionForm">Create a new thread invoking some UI (WinForms) to not lock the main operation process. This new operation process is returned in threadUi param</param>
        /// <param name="tenderID">Device tender id</param>
        /// <param name="transaction">Transaction</param>
        public PerformTransactionResult Receive(TPAsSettingsModel tPAsSettingsModel,
                                      int transactionAmount,
                                      ref bool exit,
                                      string tillID,
                                      string salesman,
                                      Form transactionForm,
                                      short tenderID,
                                      dynamic transaction = null)
        {
            // Created up front so that a caught exception still returns a non-null result, one
            // that holds only its default values.
            PerformTransactionResult transactionResult = new PerformTransactionResult();

            try
            {
               // The amount is logged in the integer units the caller passed, for example "Request
               // == Amount: 1250", before any conversion.
               new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"Request == Amount: {transactionAmount}", Offline);

                // The cast sits inside the try, so a wrong settings subtype is logged and the
                // default result is returned. CreatePayment catches its own exceptions, so this
                // catch mainly covers the cast and the request log.
                transactionResult = CreatePayment((PetrotecSettingsModel)tPAsSettingsModel, transactionAmount, transaction, tenderID);

            }
            catch (Exception exc)
            {
                SmartApp?.Logger.Error(exc, string.Format("TPAPetrotec::Receive - Msg: {0} InnerEx: {1}\r\nStack: {2}", exc.Message, exc.InnerException != null ? exc.InnerException.Message : string.Empty, exc.StackTrace));
            }
            return transactionResult;
        }

        /// <summary>
        /// Performs a dispense (TPA refund)
        ///     Return object result.ExtraData = EPayments.PaymentMethod
        /// </summary>
        /// <param name="transactionAmount">Amount of the transaction</param>
        /// <param name="transactionForm">Create a new thread invoking some UI (WinForms) to not lock the main operation process. This new operation process is returned in threadUi param</param>
        /// <param name="originTransDocument">Document of the origin transaction</param>
        /// <param name="originTransSerial">Serial of the origin transaction</param>
        /// <param name="originTransDocNumber">Document number of the origin transaction</param>
        /// <param name="transaction">Current transaction</param>
        /// <param name="originalPurchaseResult">Original purchase operation result</param> 
        /// <returns>TransactionResult class</returns>
        public PerformTransactionResult Release(TPAsSettingsModel tPAsSettingsModel,
                                  int transactionAmount,
                                                 string tillID,
                                                 string salesman,
                                                 Form transactionForm,
                                                 string originTransDocument,
                                                 string originTransSerial,
                                                 string originTransDocNumber,
                                                 short tenderID,
                                                 dynamic transaction,
                                                 string originalPurchaseResult = null
                                                 )
        {
            // Returned unchanged when the cast or the request log throws, so the caller then gets
            // only default values.
            PerformTransactionResult transactionResult = new PerformTransactionResult();

            try
            {
                // Logs the refund amount in the caller's integer units, before CreateRefundPayment
                // converts it.
                new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"Request == Amount: {transactionAmount}", Offline);

                // The origin document, serial and number are passed through only for the case
                // where originalPurchaseResult is empty. In that case CreateRefundPayment looks
                // the original purchase up itself.
                transactionResult = CreateRefundPayment((PetrotecSettingsModel)tPAsSettingsModel,
                                                        transactionAmount,
                                                        originTransDocument,
                                                        originTransSerial,
                                                        originTransDocNumber,
                                                        tenderID,
                                                        transaction,
                                                        originalPurchaseResult);
            }
            catch (Exception exc)
            {
                SmartApp?.Logger.Error(exc, string.Format("TPAPetrotec::Release - Msg: {0} InnerEx: {1}\r\nStack: {2}", exc.Message, exc.InnerException != null ? exc.InnerException.Message : string.Empty, exc.StackTrace));
            }
            return transactionResult;
        }

        /// <summary>
        /// Reprint the last TPA paper receipt
        /// </summary>
        public void Reprint()
        {
        }

        /// <summary>
        /// Stops the TPA server of TPA cancel operation
        /// </summary>
        /// <returns></returns>
        public bool Terminate()
        {
            return true;
        }


        /// <summary>
        /// Sets transaction form visible or not
        /// </summary>
        /// <param name="visible"></param>
        public void WorkstationVisible(bool visible)
        {
        }

        #endregion
        #region Opens Tpa Period 
        public Tuple<bool, string> OpenPeriod(TPAsSettingsModel tPAsSettingsModel)
        {
            try
            {
                // Runs the terminal status probe first. If it fails, the TransactionMessage that
                // Connection just set is returned, and no period command is sent.
                if (!Connection(tPAsSettingsModel))
                {
                    return Tuple.Create<bool, string>(false, TransactionMessage);
                }

                // Logged only after a successful probe, so a "Request" entry for this method means
                // the terminal answered the status check.
                new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "Request",Offline);


                // The cast makes overload resolution pick the private
                // OpenPeriod(PetrotecSettingsModel). Item2 is read after that call, so it holds
                // the text that call set on failure.
                return Tuple.Create(item1: OpenPeriod((PetrotecSettingsModel)tPAsSettingsModel), item2: TransactionMessage);
            }
            catch (Exception exc)
            {
                // Catches a failed cast or logging error. Connection has already handled its own
                // exceptions, except for the cast it makes before its try block.
                SmartApp?.Logger.Error(exc, string.Format("TPAPetrotec::OpenPeriod - Msg: {0} InnerEx: {1}\r\nStack: {2}", exc.Message, exc.InnerException != null ? exc.InnerException.Message : string.Empty, exc.StackTrace));
                TransactionMessage = exc.Message;
                return Tuple.Create<bool, string>(false, TransactionMessage);
            }
        }
        #endregion 
       
        #region Closes Tpa Period 
        public Tuple<bool, string> ClosePeriod(TPAsSettingsModel tPAsSettingsModel, string iban = "")
        {
            try
            {
                // Same probe as OpenPeriod: a failed status check returns Connection's message and
                // sends no close command.
                if (!Connection(tPAsSettingsModel))
                {
                    return Tuple.Create<bool, string>(false, TransactionMessage);
                }

                // Written only after a successful probe.
                new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "Request", Offline);

                // The cast selects the private ClosePeriod overload. The tuple pairs its bool with
                // the TransactionMessage it may have set.
                return Tuple.Create(item1: ClosePeriod((PetrotecSettingsModel)tPAsSettingsModel), item2: TransactionMessage);
            }
            catch (Exception exc)
            {
                // Catches the settings cast, logging failures and Connection's own cast, and
                // returns the exception text as the message.
                SmartApp?.Logger.Error(exc, string.Format("TPAPetrotec::ClosePeriod - Msg: {0} InnerEx: {1}\r\nStack: {2}", exc.Message, exc.InnerException != null ? exc.InnerException.Message : string.Empty, exc.StackTrace));
                TransactionMessage = exc.Message;
                return Tuple.Create<bool, string>(false, TransactionMessage);
            }
        }
        #endregion
        /// <summary>
        /// Create payment operation
        /// </summary>
        /// <param name="PetrotecSettingsModel">Petrotec Settings</param>
        /// <param name="transactionAmount">Transaction Amount</param> 
        /// <param name="transaction">Current Transaction</param>
        /// <returns></returns>
        private PerformTransactionResult CreatePayment(PetrotecSettingsModel PetrotecSettingsModel,
                                                       int transactionAmount,
                                                       object transaction,
                                                       short tenderID)
        {
            // Returned on every path. On a failure only Message, and after an exception
            // OutcomeUnknown, are set, so Success keeps its default.
            PerformTransactionResult performTransaction = new PerformTransactionResult();
            // Stays null until it is constructed, so the finally block knows whether there is a
            // handler to remove.
            PetrotecRemote petrotec = null;

            string message = string.Empty;
            try
            {
                petrotec = new PetrotecRemote(PetrotecSettingsModel.TerminalAddress, GetLocalIPAddress());
                // The integer amount is converted by Currency.CentToEuro and turned into text with
                // ToString(). A numeric ToString() without arguments uses the current culture's
                // decimal separator.
                string amount = Currency.CentToEuro(transactionAmount).ToString();
                // Routes every message the library raises during the purchase into the sync log.
                // The finally block removes the handler again.
                petrotec.MessageSent += Petrotec_MessageSent;

                // PrintReceiptOnTPA is passed through, so the terminal itself decides whether to
                // print alongside the receipt data returned here.
                var command = petrotec.Purchase(amount, PetrotecSettingsModel.PrintReceiptOnTPA);
                message = command.Message;

                // The full serialized result is logged before Success is checked, so declined
                // purchases are recorded too.
                new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(),
                                                    JsonConvert.SerializeObject(command), Offline);


                // On a decline, the terminal's message is logged on its own as well, and copied to
                // TransactionMessage and to the result. The tickets keep whatever an earlier call
                // left.
                if (!command.Success)
                {
                    new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), command.Message, Offline);

                    TransactionMessage = command.Message;
                    performTransaction.Message = command.Message;
                    return performTransaction;
                }

                // A direct cast: null ExtraData gives null, which the following ?. handles.
                // ExtraData of another type throws, and the catch then reports the outcome as
                // unknown even though the terminal said Success.
                var result = (PetrotecRemotePurchaseTerminalIntegration.Lib.Models.PurchaseResult)command.ExtraData;

                var receipt = result?.ReceiptData;

                performTransaction.Message = command.Message;
                performTransaction.Success = command.Success;
                // ExtraData keeps the library's PurchaseResult object as it came back.
                performTransaction.ExtraData = command.ExtraData;
                // A result without ReceiptData sets both tickets to null, so earlier tickets are
                // not carried over after a successful purchase.
                MerchantTicket = receipt?.MerchantCopy;
                ClientTicket = receipt?.ClientCopy;

                return performTransaction;
            }
            catch (Exception exc)
            {
                // Any exception here, including a failed cast after an approved purchase, is
                // reported as OutcomeUnknown with a localized message rather than as a plain
                // failure. Callers therefore cannot read Success false as "not charged".
                SmartApp?.Logger.Error(exc, string.Format("TPAPetrotec::CreatePayment - Msg: {0} InnerEx: {1}\r\nStack: {2}", exc.Message, exc.InnerException != null ? exc.InnerException.Message : string.Empty, exc.StackTrace));
                TransactionMessage = Localization.Global.ErrorTerminalNoAnswerOutcomeUnknown;
                performTransaction.Message = TransactionMessage;
                performTransaction.OutcomeUnknown = true;
                return performTransaction;
            }
            finally
            {
                // Runs on every path. It writes the terminal's message in debug mode, which is
                // empty when the command never returned.
                if (SmartApp != null)
                {
                    if (SmartApp.Debug)
                    {
                        SmartApp.Logger.Info(message);
                    }
                }
                // Unsubscribes only when the remote object was created, because construction
                // itself may have thrown.
                if (petrotec != null)
                {
                    petrotec.MessageSent -= Petrotec_MessageSent;
                }
            }
        }

        /// <summary>
        /// Create refund operation
        /// </summary>
        /// <param name="PetrotecSettingsModel">Petrotec Settings</param>
        /// <param name="transactionAmount">Transaction Amount</param> 
        /// <param name="originTransDocument">Origin Doc</param>
        /// <param name="originTransSerial">Serial</param> 
        /// <param name="originTransDocNumber">Doc Number</param> 
        /// <param name="transaction">Current Transaction</param>
        /// <param name="originalPurchaseResult">Original Purchase</param>
        /// <returns></returns>
        private PerformTransactionResult CreateRefundPayment(PetrotecSettingsModel PetrotecSettingsModel,
                                                       int transactionAmount,
                                                       string originTransDocument,
                                                       string originTransSerial,
                                                       string originTransDocNumber,
                                                       short tenderID,
                                                       object transaction,
                                                       string originalPurchaseResult = null)
        {
            // Returned on every path, including after an exception. It then carries whatever
            // fields were filled before the failure.
            PerformTransactionResult performTransaction = new PerformTransactionResult();
            PetrotecRemote petrotec = null;

            string message = string.Empty;
            try
            {
                // Built before the lookup so the finally block can unsubscribe on every path.
                petrotec = new PetrotecRemote(PetrotecSettingsModel.TerminalAddress, GetLocalIPAddress());

                // Without stored purchase data from the caller, the original is fetched by
                // document, serial, number and tender. Convert.ToInt64 returns 0 for a null
                // document number and throws FormatException for text such as "A12", which the
                // catch below handles.
                if (string.IsNullOrEmpty(originalPurchaseResult))
                {
                    originalPurchaseResult = new Helpers.ProviderHelper(SmartApp).GetUX_SD_Cashless_Transaction_ExtraData(
                        originTransDocument, originTransSerial, Convert.ToInt64(originTransDocNumber), tenderID);
                }

                // Starts as an empty Result, so the not-found branch below can fill in the failure
                // itself.
                var command = new Result();
                if (originalPurchaseResult != null)
                {
                    // The stored text is parsed as the library's PurchaseResult, the same type the
                    // purchase path reads from ExtraData, so the lookup must yield JSON of that
                    // shape.
                    var petrotecTrn = JsonConvert.DeserializeObject<PetrotecRemotePurchaseTerminalIntegration.Lib.Models.PurchaseResult>(originalPurchaseResult);

                    // Every field of the original purchase is kept except Amount. Amount is
                    // replaced by this refund's converted value, so the refund can be for less
                    // than the original.
                    petrotecTrn.Amount = (decimal)Currency.CentToEuro(transactionAmount);

                    // Subscribed only on this branch. The finally block's removal is harmless
                    // otherwise, because removing a handler that was never added does nothing.
                    petrotec.MessageSent += Petrotec_MessageSent;
                    // The library receives the reconstructed purchase, with the new amount, as its
                    // refund request.
                    command = petrotec.Refund(petrotecTrn);
                    message = command.Message;
                    var result = (PetrotecRemotePurchaseTerminalIntegration.Lib.Models.PurchaseResult)command.ExtraData;

                    var receipt = result?.ReceiptData;

                    // The result is filled before Success is checked. A declined refund therefore
                    // still returns the terminal's message and ExtraData, and the tickets are
                    // overwritten from whatever receipt came back.
                    performTransaction.Message = command.Message;
                    performTransaction.Success = command.Success;
                    performTransaction.ExtraData = command.ExtraData;
                    MerchantTicket = receipt?.MerchantCopy;
                    ClientTicket = receipt?.ClientCopy;

                    // The serialized refund result is logged only when a terminal call was made.
                    // The not-found path logs only its message below.
                    new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(),
                                                        JsonConvert.SerializeObject(command), Offline);
                }
                else
                {
                    // No original purchase found: this becomes a failure with a localized message,
                    // and the terminal is never contacted.
                    command.Success = false;
                    command.Message = Localization.Global.ErrorOriginalTransactionNotFound;
                }

                // Shared failure exit for both a declined refund and a missing original. It logs
                // the message, copies it to TransactionMessage and to the result, and returns with
                // Success not true.
                if (!command.Success)
                {
                    new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), command.Message, Offline);

                    TransactionMessage = command.Message;
                    performTransaction.Message = command.Message;
                    return performTransaction;
                } 
                var result2 = (PetrotecRemotePurchaseTerminalIntegration.Lib.Models.PurchaseResult)command.ExtraData;

                var receipt2 = result2?.ReceiptData;

                MerchantTicket = receipt2?.MerchantCopy;
                ClientTicket = receipt2?.ClientCopy;

                // Message, Success and ExtraData were already set in the refund branch, so the
                // result is returned as filled there.
                return performTransaction;
            }
            catch (Exception exc)
            {
                // Unlike CreatePayment, this path sets neither OutcomeUnknown nor
                // TransactionMessage. The caller only gets the fields filled before the exception.
                SmartApp?.Logger.Error(exc, string.Format("TPAPetrotec::CreateRefundPayment - Msg: {0} InnerEx: {1}\r\nStack: {2}", exc.Message, exc.InnerException != null ? exc.InnerException.Message : string.Empty, exc.StackTrace));
                return performTransaction;
            }
            finally
            {
                // Logs the refund's terminal message in debug mode. It is empty when the lookup or
                // parsing failed before the command.
                if (SmartApp != null)
                {
                    if (SmartApp.Debug)
                    {
                        SmartApp.Logger.Info(message);
                    }
                }
                // Removes the handler whenever the remote object exists, whether or not this run
                // subscribed it.
                if (petrotec != null)
                {
                    petrotec.MessageSent -= Petrotec_MessageSent;
                }
            }
        }


        private bool ValidateAmount()
        {
            try
            {
                string message = string.Empty;
                if (!string.IsNullOrEmpty(message))
                {
                    new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), message, Offline);

                    TransactionMessage = message;
                    return false;
                }

                return true;
            }

            catch (Exception exc)
            {
                SmartApp?.Logger.Error(exc, string.Format("TPAPetrotec::ValidateAmount - Msg: {0} InnerEx: {1}\r\nStack: {2}", exc.Message, exc.InnerException != null ? exc.InnerException.Message : string.Empty, exc.StackTrace));
                return false;
            }
        }


        /// <summary>
        /// Opens the TPA period
        /// </summary>
        /// <param name="PetrotecSettingsModel">Petrotec settings</param>
        /// <returns></returns>
        private bool OpenPeriod(PetrotecSettingsModel PetrotecSettingsModel)
        {
            // Declared outside the try so the finally block can unsubscribe after an exception.
            PetrotecRemote petrotec = null;
            string message = string.Empty;
            try
            {
                petrotec = new PetrotecRemote(PetrotecSettingsModel.TerminalAddress, GetLocalIPAddress());
                // Library messages from the open command go to the sync log through
                // Petrotec_MessageSent until the finally block removes the handler.
                petrotec.MessageSent += Petrotec_MessageSent;

                // The terminal's open-period command. Its result is handled like a purchase
                // result, with a receipt read from ExtraData.
                var command = petrotec.OpenPeriod();

                message = command.Message;

                // The full serialized result is logged before Success is checked.
                new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(),
                                                   JsonConvert.SerializeObject(command), Offline);

                // A refused open is logged separately and its text copied to TransactionMessage,
                // which the public OpenPeriod returns as the tuple's second item.
                if (!command.Success)
                {
                    new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), command.Message, Offline);

                    TransactionMessage = command.Message;

                    return false;
                }

                // ExtraData is read as PurchaseResult to get the receipt. Data of another type
                // throws, and the catch turns that into false.
                var result = (PetrotecRemotePurchaseTerminalIntegration.Lib.Models.PurchaseResult)command.ExtraData;

                var receipt = result?.ReceiptData;

                // On success the tickets are replaced by the period receipt, or by null when none
                // came back.
                MerchantTicket = receipt?.MerchantCopy;
                ClientTicket = receipt?.ClientCopy;

                return command.Success;
            }
            catch (Exception exc)
            {
                // Exceptions give false but do not touch TransactionMessage, so the public
                // wrapper's second item may hold older text.
                SmartApp?.Logger.Error(exc, string.Format("TPAPetrotec::OpenPeriod - Msg: {0} InnerEx: {1}\r\nStack: {2}", exc.Message, exc.InnerException != null ? exc.InnerException.Message : string.Empty, exc.StackTrace));
                return false;
            }
            finally
            {
                if (SmartApp != null)
                {
                    if (SmartApp.Debug)
                    {
                        SmartApp.Logger.Info(message);
                    }
                }
                if (petrotec != null)
                {
                    petrotec.MessageSent -= Petrotec_MessageSent;
                }
            }
        }

        /// <summary>
        /// Closes the TPA period
        /// </summary>
        /// <param name="PetrotecSettingsModel">Petrotec settings</param>
        /// <returns></returns>
        private bool ClosePeriod(PetrotecSettingsModel PetrotecSettingsModel)
        {
            // Follows the same steps as the private OpenPeriod. Only the terminal command differs:
            // ClosePeriod replaces OpenPeriod.
            PetrotecRemote petrotec = null;
            string message = string.Empty;
            try
            {
                petrotec = new PetrotecRemote(PetrotecSettingsModel.TerminalAddress, GetLocalIPAddress());

                petrotec.MessageSent += Petrotec_MessageSent;
                // The close command is sent after the handler is attached, so its progress
                // messages reach the sync log.
                var command = petrotec.ClosePeriod();

                message = command.Message;

                new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(),
                                                   JsonConvert.SerializeObject(command), Offline);

                // A refused close records its text in the sync log and in TransactionMessage, and
                // returns false.
                if (!command.Success)
                {
                    new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), command.Message, Offline);

                    TransactionMessage = command.Message;

                    return false;
                }
                // A successful close reads its receipt the same way as a purchase. A type mismatch
                // ends in the catch with false.
                var result = (PetrotecRemotePurchaseTerminalIntegration.Lib.Models.PurchaseResult)command.ExtraData;

                var receipt = result?.ReceiptData;

                MerchantTicket = receipt?.MerchantCopy;
                ClientTicket = receipt?.ClientCopy;

                return command.Success;
            }
            catch (Exception exc)
            {
                // Returns false without setting TransactionMessage, so the public ClosePeriod
                // pairs false with whatever message was already there.
                SmartApp?.Logger.Error(exc, string.Format("TPAPetrotec::ClosePeriod - Msg: {0} InnerEx: {1}\r\nStack: {2}", exc.Message, exc.InnerException != null ? exc.InnerException.Message : string.Empty, exc.StackTrace));
                return false;
            }
            finally
            {
                if (SmartApp != null)
                {
                    if (SmartApp.Debug)
                    {
                        SmartApp.Logger.Info(message);
                    }
                }
                if (petrotec != null)
                {
                    petrotec.MessageSent -= Petrotec_MessageSent;
                }
            }
        }


        /// <summary>
        /// Subscribed to the library's MessageSent only while a command runs. Each message the
        /// library raises becomes a sync-log entry, placed between the request entry and the
        /// serialized result.
        /// </summary>
        private void Petrotec_MessageSent(object sender, string e)
        {
            new SyncLogsUtility(SmartApp).AddLog(HardwareModel, HardwareBrand, SyncLogsUtility.GetCurrentMethod(), e, Offline);
        }

        /// <summary>
        /// Get the local IPV4 address
        /// </summary>
        /// <returns></returns>
        public static string GetLocalIPAddress()
        {
            return "http://" + Helpers.ProviderHelper.GetLocalIPAddress() + ":80/winpos";
        }

        #region Dispose

        /// <summary>
        /// Holds no resources, so disposing only sets the flag. The disposing argument is not read.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Just to signal Dispose was already called.
                disposed = true;
            }
        }

        /// <summary>
        /// Calls the virtual overload with true so a subclass override can release its own
        /// resources, then tells the garbage collector not to run a finalizer for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
