/*
 * Payment-terminal contract that extends IHardware and IDisposable, so implementers must also
 * provide Dispose. Most transaction and period operations receive a TPAsSettingsModel carrying the
 * terminal configuration. Receive and Release return a PerformTransactionResult, while ticket
 * texts, the transaction message, the tax ID and the satisfaction score sit in settable
 * properties.
 */
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using System;
using System.Windows.Forms;

namespace JaldaZo.FenviNex.Sage.Machines
{
    public interface IPDQ : IHardware, IDisposable
    {
        #region Properties

        bool IsServer { get; set; }
        string TransactionMessage { get; set; }
        string ClientTicket { get; set; }
        string MerchantTicket { get; set; }
        string FederalTaxID { get; set; }
        string FederalTaxIDISO2Code { get; set; }
        int SatisfactionScore { get; set; }

        #endregion Properties

        #region Methods

        bool Initialize();

        /// <summary>
        /// Both flags default to false when they are omitted.
        /// </summary>
        bool Connection(TPAsSettingsModel tPAsSettingsModel, bool autoStartServer = false, bool showForm = false);

        /// <summary>
        /// exit is passed by ref, so the caller and the implementation share one flag during the
        /// call; transaction defaults to null.
        /// </summary>
        PerformTransactionResult Receive(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, ref bool exit, string tillID, string salesman, Form transactionForm, short tenderID, object transaction = null);

        /// <summary>
        /// The original sale is identified by its document, serial and number;
        /// originalPurchaseResult is optional and defaults to null.
        /// </summary>
        PerformTransactionResult Release(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, string tillID, string salesman, Form transactionForm, string originTransDocument, string originTransSerial, string originTransDocNumber, short tenderID, object transaction, string originalPurchaseResult = null);

        bool Cancel(TPAsSettingsModel tPAsSettingsModel, object transaction);

        /// <summary>
        /// Both period calls return a bool and a string together in one Tuple.
        /// </summary>
        Tuple<bool, string> OpenPeriod(TPAsSettingsModel tPAsSettingsModel);

        Tuple<bool, string> ClosePeriod(TPAsSettingsModel tPAsSettingsModel, string iban = "");

        bool BackOffice(string accessLevel);

        bool Terminate();

        void Reprint();

        void EOD();

        void WorkstationVisible(bool visible);

        #endregion Methods
    }
}
