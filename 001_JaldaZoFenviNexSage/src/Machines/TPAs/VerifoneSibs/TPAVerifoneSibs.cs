using Newtonsoft.Json;
using NLog;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using JaldaZo.FenviNex.Sage.Models.TPAs.VerifoneSibs;
using JaldaZo.FenviNex.Sage.Utilities;
using VelvaTo.Core.Interfaces;
using System;
using VerifoneSPRemotePurchaseTerminalIntegration.Lib;
using JaldaZo.FenviNex.Sage.Helpers;
using VerifoneSPRemotePurchaseTerminalIntegration.Lib.Models;
using System.Windows.Forms;
using System.Drawing;
using JaldaZo.FenviNex.Sage.Localization;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.VerifoneSibs
{
    /// <summary>
    /// Class TPAVerifoneSibs.
    /// Implements the <see cref="JaldaZo.FenviNex.Sage.Interfaces.IPDQ" />
    /// Implements the <see cref="System.IDisposable" />
    /// </summary>
    /// <seealso cref="JaldaZo.FenviNex.Sage.Interfaces.IPDQ" />
    /// <seealso cref="System.IDisposable" />
    public class TPAVerifoneSibs : IPDQ
    {

        #region Properties

        /// <summary>
        /// Gets the hardware identifier.
        /// </summary>
        /// <value>The hardware identifier.</value>
        public string HardwareID
        {
            get
            {
                return HardwareBrand + "_" + HardwareModel;
            }
        }

        /// <summary>
        /// Gets the type of the hardware.
        /// </summary>
        /// <value>The type of the hardware.</value>
        public string HardwareType
        {
            get
            {
                return TPATypeText.TPA;
            }
        }

        /// <summary>
        /// Gets the hardware brand.
        /// </summary>
        /// <value>The hardware brand.</value>
        public string HardwareBrand
        {
            get
            {
                return "Verifone";
            }
        }

        /// <summary>
        /// Gets the hardware model.
        /// </summary>
        /// <value>The hardware model.</value>
        public string HardwareModel
        {
            get
            {
                return "SIBS";
            }
        }

        /// <summary>
        /// Gets the hardware logo.
        /// </summary>
        /// <value>The hardware logo.</value>
        public Bitmap HardwareLogo
        {
            get { return null; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show popups].
        /// </summary>
        /// <value><c>true</c> if [show popups]; otherwise, <c>false</c>.</value>
        public bool CanShowMessages
        {
            get
            {
                return this._canShowMessages;
            }
            set
            {
                this._canShowMessages = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is server.
        /// </summary>
        /// <value><c>true</c> if this instance is server; otherwise, <c>false</c>.</value>
        public bool IsServer
        {
            get
            {
                return this._isServer;
            }
            set
            {
                this._isServer = value;
            }
        }

        /// <summary>
        /// Gets the original POS identification.
        /// </summary>
        /// <value>The original POS identification.</value>
        public string OriginalPosIdentification
        {
            get { return this._originalPosIdentification; }
            private set { this._originalPosIdentification = value; }
        }

        /// <summary>
        /// Gets or sets the transaction message.
        /// </summary>
        /// <value>The transaction message.</value>
        public string TransactionMessage
        {
            get
            {
                return this._transactionMessage;
            }
            set
            {
                this._transactionMessage = value;
            }
        }

        /// <summary>
        /// Gets or sets the client ticket.
        /// </summary>
        /// <value>The client ticket.</value>
        public string ClientTicket
        {
            get
            {
                return this._clientTicket;
            }
            set
            {
                this._clientTicket = value;
            }
        }

        /// <summary>
        /// Gets or sets the merchant ticket.
        /// </summary>
        /// <value>The merchant ticket.</value>
        public string MerchantTicket
        {
            get
            {
                return this._merchantTicket;
            }
            set
            {
                this._merchantTicket = value;
            }
        }

        /// <summary>
        /// Gets or sets the federal tax identifier.
        /// </summary>
        /// <value>The federal tax identifier.</value>
        public string FederalTaxID
        {
            get
            {
                return this._federalTaxID;
            }
            set
            {
                this._federalTaxID = value;
            }
        }

        /// <summary>
        /// Gets or sets the ISO2 code to be sent to cashless machine.
        /// </summary>
        /// <value>The ISO2 code to be sent to cashless machine.</value>
        public string FederalTaxIDISO2Code
        {
            get
            {
                return this._federalTaxIDISO2Code;
            }
            set
            {
                this._federalTaxIDISO2Code = value;
            }
        }

        /// <summary>
        /// Gets or sets the customer satisfaction.
        /// </summary>
        /// <value>The customer satisfaction.</value>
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
        /// Gets or sets a value indicating whether [offline].
        /// </summary>
        /// <value><c>true</c> if [offline]; otherwise, <c>false</c>.</value>
        private bool Offline
        {
            get
            {
                return this._offline;
            }
            set
            {
                this._offline = value;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when [ticket printed].
        /// </summary>
        public event EventHandler<TicketPrintedEventArgs> TicketPrinted;

        #endregion

        #region Fields

        /// <summary>
        /// The is server
        /// </summary>
        private bool _isServer;
        /// <summary>
        /// The original pos identification
        /// </summary>
        private string _originalPosIdentification;
        /// <summary>
        /// The transaction message
        /// </summary>
        private string _transactionMessage;

        /// <summary>
        /// The smart application
        /// </summary>
        private readonly VelvaTo.Core.Interfaces.ISmartApp _smartApp;

        /// <summary>
        /// The client ticket
        /// </summary>
        private string _clientTicket;
        /// <summary>
        /// The merchant ticket
        /// </summary>
        private string _merchantTicket;
        /// <summary>
        /// The federal tax identifier
        /// </summary>
        private string _federalTaxID;
        /// <summary>
        /// The federal tax identifier ISO2 code.
        /// </summary>
        private string _federalTaxIDISO2Code;
        /// <summary>
        /// The offline property.
        /// </summary>
        private bool _offline;
        /// <summary>
        /// The can show messages property.
        /// </summary>
        private bool _canShowMessages = true;

        /// <summary>
        /// The satisfaction score property.
        /// </summary>
        private int _satisfactionScore = -1;

        /// <summary>
        /// The disposedValue property.
        /// </summary>
        private bool disposedValue;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TPAVerifoneSibs" /> class.
        /// </summary>
        public TPAVerifoneSibs(VelvaTo.Core.Interfaces.ISmartApp smartApp, bool offline)
        {
            _smartApp = smartApp;
            Offline = offline;
        }

        #endregion

        /// <summary>
        /// Method to manage back office access
        /// </summary>
        /// <returns>Returns a boolean with method results</returns>
        public bool BackOffice(string accessLevel)
        {
            return true;
        }

        /// <summary>
        /// Method to Cancel a CANCEL_RETAIL, CANCEL_SAVE_RFID or CANCEL_PAYMENT_BY_RFID TX command
        /// </summary>
        /// <param name="tPAsSettingsModel">Terminal Hardware Settings</param>
        /// <param name="transaction">Transaction object</param>
        /// <returns>True if the command was send to the POS machine</returns>
        public bool Cancel(TPAsSettingsModel tPAsSettingsModel, dynamic transaction)
        {
            //Cancel is not implemented on TPA mode
            return true;
        }

        /// <summary>
        /// Method to connect with terminal
        /// </summary>
        /// <param name="tPAsSettingsModel">Node object located on the SQL table [UX_SD_Cashless_Settings] Column [Data]</param>
        /// <param name="autoStartServer">if set to <c>true</c> [automatic start server].</param>
        /// <param name="showForm">if set to <c>true</c> [show form].</param>
        /// <returns>True if the command was send to the POS machine</returns>
        public bool Connection(TPAsSettingsModel tPAsSettingsModel, bool autoStartServer = false, bool showForm = false)
        {
            bool Result = false;
            string devMessage = string.Empty;
            VerifoneSibsSettingsModel verifoneSibsSettings = (VerifoneSibsSettingsModel)tPAsSettingsModel;

            new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "CONNECTION", this.Offline);

            try
            {
                var _verifone = new VerifoneSPRemote(verifoneSibsSettings.IpAddress, verifoneSibsSettings.Port, _smartApp.Logger);
                var resultStatus = _verifone.TerminalStatus();

                Result = resultStatus.Success;
                devMessage = resultStatus.Message;
                if (resultStatus.Success)
                    this.OriginalPosIdentification = resultStatus.ExtraData != null ? resultStatus.ExtraData.ToString() : null;

                new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(resultStatus), this.Offline);
            }
            catch (Exception ex)
            {
                _smartApp?.Logger.Error(ex, string.Format("{0}. Internal: {1}", ex.Message, (ex.InnerException != null ? ex.InnerException.Message : string.Empty)));
                this.TransactionMessage = ex.Message;

                return false;
            }
            finally
            {
                if (_smartApp != null)
                {
                    if (_smartApp.Debug)
                    {
                        _smartApp.Logger.Info(devMessage);
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Metodo que faz e verifica o terminal EOD
        /// </summary>
        public void EOD()
        {
        }

        /// <summary>
        /// Method to initialize things - just for Ingenico
        /// </summary>
        /// <returns>False if something was wrong</returns>
        public bool Initialize()
        {
            //Not need for Verifone
            return true;
        }

        /// <summary>
        /// Method to perform a receive
        /// </summary>
        /// <param name="tPAsSettingsModel">TPAsSettingsModel</param>
        /// <param name="transactionAmount">Transaction Amount in cents</param>
        /// <param name="exit">Indicates if all will be canceled</param>
        /// <param name="tillID">Operator Till ID Name</param>
        /// <param name="salesman">The salesman of the transaction</param>
        /// <param name="transactionForm">Instance of Windows.Form where the QR-Code will be shown</param>
        /// <param name="tenderID">Discount type for the license tax notice label</param>
        /// <param name="transaction">Transaction Object</param>
        /// <returns>PerformTransactionResult Object</returns>
        public PerformTransactionResult Receive(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, ref bool exit, string tillID, string salesman, Form transactionForm, short tenderID, dynamic transaction = null)
        {
            PerformTransactionResult performTransactionResult = new PerformTransactionResult();

            try
            {
                new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"[{transactionAmount}]", this.Offline);

                VerifoneSibsSettingsModel VerifoneSibsSettingsModel = (VerifoneSibsSettingsModel)tPAsSettingsModel;
                performTransactionResult = this.CreatePayment(VerifoneSibsSettingsModel, transactionAmount, transaction, tenderID);

            }
            catch (Exception ex)
            {
                _smartApp?.Logger.Error(ex, string.Format("{0}. Internal: {1}. StackTrace: {2}", ex.Message, (ex.InnerException != null ? ex.InnerException.Message : string.Empty), ex.StackTrace));
            }

            return performTransactionResult;
        }

        /// <summary>
        /// Method to perform a RELEASE OF PRE-AUTH ON UCR TPA command
        /// </summary>
        /// <param name="tPAsSettingsModel">Terminal Hardware Settings</param>
        /// <param name="transactionAmount">Transaction amount in cents</param>
        /// <param name="tillID">Operator Till ID</param>
        /// <param name="salesman">The Salesman</param>
        /// <param name="transactionForm">Form that is shown while the terminal processes the request</param>
        /// <param name="tenderID">Discount type for the license tax notice label</param>
        /// <param name="transaction">Transaction object</param>
        /// <returns>True if the command was send to the POS machine</returns>
        public PerformTransactionResult Release(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, string tillID, string salesman, Form transactionForm, string originTransDocument, string originTransSerial, string originTransDocNumber, short tenderID, dynamic transaction, string originalPurchaseResult = null)
        {
            PerformTransactionResult performTransactionResult = new PerformTransactionResult();

            try
            {
                new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), $"[{transactionAmount}]", this.Offline);

                VerifoneSibsSettingsModel verifoneSibsSettings = (VerifoneSibsSettingsModel)tPAsSettingsModel;

                performTransactionResult = this.CreateRefundPayment(verifoneSibsSettings, transactionAmount, originTransDocument, originTransSerial, originTransDocNumber, tenderID, transaction, originalPurchaseResult);
            }
            catch (Exception ex)
            {
                _smartApp?.Logger.Error(ex, string.Format("{0}. Internal: {1}. StackTrace: {2}", ex.Message, (ex.InnerException != null ? ex.InnerException.Message : string.Empty), ex.StackTrace));
            }

            return performTransactionResult;
        }

        /// <summary>
        /// Method to Reprint transaction
        /// </summary>
        public void Reprint()
        {
        }

        /// <summary>
        /// Method to terminate TPA server
        /// </summary>
        /// <returns>True if the command was send to the POS machine</returns>
        public bool Terminate()
        {
            return true;
        }

        /// <summary>
        /// Method to set the controller CC visible
        /// </summary>
        /// <param name="visible">Indicates if is to be set visible or invisible</param>
        public void WorkstationVisible(bool visible)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Performs the Open Period / Open Shift operation in the terminal.
        /// </summary>
        /// <param name="tPAsSettingsModel">The terminal connection settings.</param>
        /// <returns>A Tuple indicating success or failure and an associated message.</returns>
        public Tuple<bool, string> OpenPeriod(TPAsSettingsModel tPAsSettingsModel)
        {
            try
            {
                if (!this.Connection(tPAsSettingsModel, false, false))
                    return Tuple.Create(false, TransactionMessage);

                new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "OPEN_PERIOD", this.Offline);

                VerifoneSibsSettingsModel verifoneSibsSettings = (VerifoneSibsSettingsModel)tPAsSettingsModel;

                var result = openPeriod(verifoneSibsSettings);

                return Tuple.Create(result, TransactionMessage);
            }
            catch (Exception ex)
            {
                _smartApp?.Logger.Error(ex, string.Format("{0}. Internal: {1}. StackTrace: {2}", ex.Message, (ex.InnerException != null ? ex.InnerException.Message : string.Empty), ex.StackTrace));
                TransactionMessage = ex.Message;
                return Tuple.Create(false, TransactionMessage);
            }

        }

        /// <summary>
        /// Performs the Close Period / Close Shift operation in the terminal.
        /// </summary>
        /// <param name="tPAsSettingsModel">The terminal connection settings.</param>
        /// <returns>A Tuple indicating success or failure and an associated message.</returns>
        public Tuple<bool, string> ClosePeriod(TPAsSettingsModel tPAsSettingsModel, string iban = "")
        {
            try
            {
                if (!this.Connection(tPAsSettingsModel, false, false))
                    return Tuple.Create(false, TransactionMessage);

                new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), "CLOSE_PERIOD", this.Offline);

                VerifoneSibsSettingsModel verifoneSibsSettings = (VerifoneSibsSettingsModel)tPAsSettingsModel;

                var result = closePeriod(verifoneSibsSettings);

                return Tuple.Create(result, TransactionMessage);
            }
            catch (Exception ex)
            {
                _smartApp?.Logger.Error(ex, string.Format("{0}. Internal: {1}. StackTrace: {2}", ex.Message, (ex.InnerException != null ? ex.InnerException.Message : string.Empty), ex.StackTrace));
                TransactionMessage = ex.Message;
                return Tuple.Create(false, TransactionMessage);
            }
        }

        /// <summary>
        /// Method to create TPA receive - used by Receive Method
        /// </summary>
        /// <param name="VerifoneSibsSettingsModel">Verifone SIBS settings object containing terminal ip address and port number</param>
        /// <param name="transactionAmount">Transaction Amount in cents</param>
        /// <returns>PerformTransactionResult object</returns>
        private PerformTransactionResult CreatePayment(VerifoneSibsSettingsModel VerifoneSibsSettingsModel, int transactionAmount, dynamic transaction, short tenderID)
        {
            PerformTransactionResult performTransactionResult = new PerformTransactionResult();
            VerifoneSPRemote _verifone = null;
            var devMessage = string.Empty;

            try
            {
                _verifone = new VerifoneSPRemote(VerifoneSibsSettingsModel.IpAddress, VerifoneSibsSettingsModel.Port, this._smartApp.Logger);
                var id = Guid.NewGuid();
                var pos = id.ToString().Substring(0, 4);
                var amount = transactionAmount.ToString().PadLeft(8, '0');

                _verifone.MessageSent += _verifone_MessageSent;

                var result = _verifone.Purchase(pos, amount, VerifoneSibsSettingsModel.PrintReceiptOnTPA);
                devMessage = result.Message;

                new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(result), this.Offline);

                if (result.Success == false)
                {
                    new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), result.StatusCodeDescription, this.Offline);
                    this.TransactionMessage = result.StatusCodeDescription;

                    performTransactionResult.Message = result.Message;

                    return performTransactionResult;
                }

                var resultAdditionalInfo = ((PurchaseResult)result.ExtraData)?.ReceiptData;

                performTransactionResult.Message = result.Message;
                performTransactionResult.Success = result.Success;
                performTransactionResult.ExtraData = result.ExtraData;

                this.MerchantTicket = resultAdditionalInfo?.MerchantCopy;
                this.ClientTicket = resultAdditionalInfo?.ClientCopy;


            }
            catch (Exception ex)
            {
                _smartApp?.Logger.Error(ex, string.Format("{0}. Internal: {1}. StackTrace: {2}", ex.Message, (ex.InnerException != null ? ex.InnerException.Message : string.Empty), ex.StackTrace));
            }
            finally
            {
                if (_smartApp != null)
                {
                    if (_smartApp.Debug)
                    {
                        _smartApp.Logger.Info(devMessage);
                    }
                }

                if (_verifone != null)
                {
                    _verifone.MessageSent -= _verifone_MessageSent;
                }

            }

            return performTransactionResult;
        }

        /// <summary>
        /// Method to create TPA refund (RELEASE OF PRE-AUTH ON UCR TPA command) - used by Release Method
        /// </summary>
        /// <param name="VerifoneSibsSettingsModel">Verifone SIBS settings</param>
        /// <param name="transactionAmount">Transaction Amount in cents</param>
        /// <returns>PerformTransactionResult object</returns>
        private PerformTransactionResult CreateRefundPayment(VerifoneSibsSettingsModel VerifoneSibsSettingsModel, int transactionAmount, string originTransDocument, string originTransSerial, string originTransDocNumber, short tenderID, dynamic transaction, string originalPurchaseResult = null)
        {
            PerformTransactionResult performTransactionResult = new PerformTransactionResult();
            VerifoneSPRemote _verifone = null;
            var devMessage = string.Empty;
            try
            {
                _verifone = new VerifoneSPRemote(VerifoneSibsSettingsModel.IpAddress, VerifoneSibsSettingsModel.Port, this._smartApp.Logger);

                if (string.IsNullOrEmpty(originalPurchaseResult))
                {
                    ProviderHelper helper = new ProviderHelper(_smartApp);
                    originalPurchaseResult = helper.GetUX_SD_Cashless_Transaction_ExtraData(originTransDocument, originTransSerial, Convert.ToInt64(originTransDocNumber), tenderID);
                }

                Result result = new Result();

                if (originalPurchaseResult != null)
                {
                    var originalPurchaseResultConverted = JsonConvert.DeserializeObject<PurchaseResult>(originalPurchaseResult);

                    originalPurchaseResultConverted.Amount = transactionAmount.ToString();

                    _verifone.MessageSent += _verifone_MessageSent;

                    result = _verifone.Refund(originalPurchaseResultConverted, VerifoneSibsSettingsModel.PrintReceiptOnTPA);

                    devMessage = result.Message;

                    var resultAdditionalInfo = ((PurchaseResult)result.ExtraData)?.ReceiptData;

                    performTransactionResult.Message = result.Message;
                    performTransactionResult.Success = result.Success;
                    performTransactionResult.ExtraData = result.ExtraData;
                    this.MerchantTicket = resultAdditionalInfo?.MerchantCopy;
                    this.ClientTicket = resultAdditionalInfo?.ClientCopy;

                    new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(result), this.Offline);
                }
                else
                {
                    result.Success = false;
                    result.Message = Global.ErrorOriginalTransactionNotFound;
                }

                if (result.Success == false)
                {
                    new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), result.StatusCodeDescription, this.Offline);
                    this.TransactionMessage = result.StatusCodeDescription;

                    performTransactionResult.Message = result.Message;

                    return performTransactionResult;
                }

                var resultAdditionalInfoNext = ((PurchaseResult)result.ExtraData)?.ReceiptData;

                this.MerchantTicket = resultAdditionalInfoNext?.MerchantCopy;
                this.ClientTicket = resultAdditionalInfoNext?.ClientCopy;
            }
            catch (Exception ex)
            {
                _smartApp?.Logger.Error(ex, string.Format("{0}. Internal: {1}. StackTrace: {2}", ex.Message, (ex.InnerException != null ? ex.InnerException.Message : string.Empty), ex.StackTrace));
            }
            finally
            {
                if (_smartApp != null)
                {
                    if (_smartApp.Debug)
                    {
                        _smartApp.Logger.Info(devMessage);
                    }
                }

                if (_verifone != null)
                {
                    _verifone.MessageSent -= _verifone_MessageSent;
                }

            }

            return performTransactionResult;
        }

        /// <summary>
        /// Method to call the Verifone Open Period operation.
        /// </summary>
        /// <param name="verifoneSibsSettings">Verifone SIBS terminal settings.</param>
        /// <returns><c>true</c> if the operation succeeds; otherwise, <c>false</c>.</returns>
        private bool openPeriod(VerifoneSibsSettingsModel verifoneSibsSettings)
        {
            VerifoneSPRemote _verifone = null;
            var devMessage = string.Empty;

            try
            {
                _verifone = new VerifoneSPRemote(verifoneSibsSettings.IpAddress, verifoneSibsSettings.Port, this._smartApp.Logger);

                _verifone.MessageSent += _verifone_MessageSent;

                var result = _verifone.OpenPeriod(verifoneSibsSettings.UseSupervisorCard, verifoneSibsSettings.PrintReceiptOnTPA);
                devMessage = result.Message;

                new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(result), this.Offline);

                if (result.Success == false)
                {
                    new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), result.StatusCodeDescription, this.Offline);
                    this.TransactionMessage = result.StatusCodeDescription;

                    return false;
                }

                var resultAdditionalInfo = ((PurchaseResult)result.ExtraData)?.ReceiptData;

                this.MerchantTicket = resultAdditionalInfo?.MerchantCopy;
                this.ClientTicket = resultAdditionalInfo?.ClientCopy;

                return result.Success;
            }
            catch (Exception ex)
            {
                _smartApp?.Logger.Error(ex, string.Format("{0}. Internal: {1}. StackTrace: {2}", ex.Message, (ex.InnerException != null ? ex.InnerException.Message : string.Empty), ex.StackTrace));

                return false;
            }
            finally
            {
                if (_smartApp != null)
                {
                    if (_smartApp.Debug)
                    {
                        _smartApp.Logger.Info(devMessage);
                    }
                }

                if (_verifone != null)
                {
                    _verifone.MessageSent -= _verifone_MessageSent;
                }
            }
        }

        /// <summary>
        /// Method to call the Verifone Close Period operation.
        /// </summary>
        /// <param name="verifoneSibsSettings">Verifone SIBS terminal settings.</param>
        /// <returns><c>true</c> if the operation succeeds; otherwise, <c>false</c>.</returns>
        private bool closePeriod(VerifoneSibsSettingsModel verifoneSibsSettings)
        {
            VerifoneSPRemote _verifone = null;
            var devMessage = string.Empty;

            try
            {
                _verifone = new VerifoneSPRemote(verifoneSibsSettings.IpAddress, verifoneSibsSettings.Port, this._smartApp.Logger);

                _verifone.MessageSent += _verifone_MessageSent;

                var result = _verifone.ClosePeriod(verifoneSibsSettings.UseSupervisorCard, verifoneSibsSettings.PrintReceiptOnTPA);
                devMessage = result.Message;

                new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), JsonConvert.SerializeObject(result), this.Offline);

                if (result.Success == false)
                {
                    new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), result.StatusCodeDescription, this.Offline);
                    this.TransactionMessage = result.StatusCodeDescription;

                    return false;
                }

                var resultAdditionalInfo = ((PurchaseResult)result.ExtraData)?.ReceiptData;

                this.MerchantTicket = resultAdditionalInfo?.MerchantCopy;
                this.ClientTicket = resultAdditionalInfo?.ClientCopy;

                return result.Success;
            }
            catch (Exception ex)
            {
                _smartApp?.Logger.Error(ex, string.Format("{0}. Internal: {1}. StackTrace: {2}", ex.Message, (ex.InnerException != null ? ex.InnerException.Message : string.Empty), ex.StackTrace));

                return false;
            }
            finally
            {
                if (_smartApp != null)
                {
                    if (_smartApp.Debug)
                    {
                        _smartApp.Logger.Info(devMessage);
                    }
                }

                if (_verifone != null)
                {
                    _verifone.MessageSent -= _verifone_MessageSent;
                }
            }
        }

        /// <summary>
        /// Handles the MessageSent event of the VerifoneSPRemote object.
        /// Used to write the logs on SyncLogs SQL Table from the Verifone terminal messages
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="message">The message.</param>
        private void _verifone_MessageSent(object sender, string message)
        {
            new SyncLogsUtility(_smartApp).AddLog(this.HardwareModel, this.HardwareBrand, SyncLogsUtility.GetCurrentMethod(), message, this.Offline);
        }

        #region IDisposable Support

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
