/*
 * Loads and stores cashless payment profiles as JSON, either in SD_Cashless_Settings or in an
 * offline settings file. It picks a terminal object for a TPA profile and runs Receive, Release
 * and shift open or close operations through it. A transaction or period operation goes from
 * profile lookup to GetPDQ, then the terminal call, then PrintTickets for the merchant and client
 * receipts, and then an insert of those receipts into UX_SD_Cashless_Transaction or
 * UX_SD_Cashless_Period_Tickets. Static lookups read stored receipts back by document, serial,
 * number and tender so that PrintTransactionTickets can reprint them. Database access and logging
 * go through an ISmartApp, held by the instance or passed to the static methods.
 */
using JaldaZo.FenviNex.Sage.Enums;
using JaldaZo.FenviNex.Sage.Interfaces;
using JaldaZo.FenviNex.Sage.Machines;
using JaldaZo.FenviNex.Sage.Machines.APPs.Klarna;
using JaldaZo.FenviNex.Sage.Machines.MBWay;
using JaldaZo.FenviNex.Sage.Machines.TPAs.Mock;
using JaldaZo.FenviNex.Sage.Machines.TPAs.NewNote;
using JaldaZo.FenviNex.Sage.Machines.TPAs.Petrotec;
using JaldaZo.FenviNex.Sage.Machines.TPAs.Sibs;
using JaldaZo.FenviNex.Sage.Machines.TPAs.Verifone;
using JaldaZo.FenviNex.Sage.Machines.TPAs.VerifoneSibs;
using JaldaZo.FenviNex.Sage.Machines.TPAs.VW;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.Apps.Klarna;
using JaldaZo.FenviNex.Sage.Models.MbWay;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using JaldaZo.FenviNex.Sage.Models.TPAs.Mock;
using JaldaZo.FenviNex.Sage.Models.TPAs.NewNote;
using JaldaZo.FenviNex.Sage.Models.TPAs.Petrotec;
using JaldaZo.FenviNex.Sage.Models.TPAs.Sibs;
using JaldaZo.FenviNex.Sage.Models.TPAs.Verifone;
using JaldaZo.FenviNex.Sage.Models.TPAs.VerifoneSibs;
using JaldaZo.FenviNex.Sage.Models.TPAs.VW;
using JaldaZo.FenviNex.Sage.Utilities;
using VelvaTo.Core.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace JaldaZo.FenviNex.Sage.Helpers
{
    /// <summary>
    /// The only state is the ISmartApp reference. Instance methods use the field, while static
    /// methods take the same dependency as an argument.
    /// </summary>
    public class ProviderHelper
    {
        /// <summary>
        /// Supplies the DTO used for every query in the instance methods and the Logger used for
        /// tracing. It is set once in the constructor and never replaced.
        /// </summary>
        private readonly ISmartApp smartApp;

        public ProviderHelper(ISmartApp smartApp)
        {
            this.smartApp = smartApp;
        }


        /// <summary>
        /// In online mode, each row's ProfileData holds a whole serialized ProfileContainer, and
        /// the profiles of every row are appended into one container. Offline mode reads the same
        /// container shape from App.OfflineSettingsFile. An empty table yields an empty container,
        /// not null.
        /// </summary>
        public ProfileContainer ReadProfilesDataBase(bool offline)
        {
            ProfileContainer profileContainer = new ProfileContainer();
            // Carregar dos profiles  a partir do Table SD_Cashless_Settings

            if (!offline)
            {
                // The nolock hint makes SQL Server read without taking shared locks, so profiles
                // still being written by another session can be seen.
                using (DataTable settingsTable = smartApp.DTO.GetDataTable("SELECT ProviderType,ProfileData FROM SD_Cashless_Settings (nolock)", 15))
                {
                    foreach (DataRow row in settingsTable.Rows)
                    {
                        // SaveProvider writes a container holding a single profile per row, so a
                        // row normally adds one profile here. Duplicate profile names across rows
                        // are all kept.
                        ProfileContainer rowContainer = JsonConvert.DeserializeObject<ProfileContainer>(row["ProfileData"].ToString(), new ProviderSettingsConverter());
                        profileContainer.Profiles.AddRange(rowContainer.Profiles);
                    }
                }
            }
            else
            {
                // A missing offline file raises FileNotFoundException carrying the expected path.
                // PerformPeriod turns it into a failed tuple, but SaveProvider and DeleteProvider
                // let it propagate.
                if (!File.Exists(App.OfflineSettingsFile))
                {
                    throw new FileNotFoundException("Não foi possível aceder ao ficheiro de definições offline, o ficheiro" +
                        " não existe no caminho esperado:" +
                        App.OfflineSettingsFile);
                }
                var offlineContainer = JsonConvert.DeserializeObject<ProfileContainer>(File.ReadAllText(App.OfflineSettingsFile), new ProviderSettingsConverter());
                profileContainer.Profiles.AddRange(offlineContainer.Profiles);
            }

            return profileContainer;
        }

        /// <summary>
        /// Builds a new terminal object for the profile's ProviderID, passing smartApp and the
        /// offline flag; MockTPA takes no arguments. Any provider not listed leaves pDQ null unless
        /// the persistent branch below fills it.
        /// </summary>
        public IPDQ GetPDQ(TPAsSettingsModel tpaSettings, bool offline)
        {
            IPDQ pDQ = null;
            switch (tpaSettings.ProviderID)
            {
                case Enums.Enums.Provider.VivaWalletTPA:
                    pDQ = new TPAVW(smartApp, offline);
                    break;
                case Enums.Enums.Provider.VerifoneTPA:
                    pDQ = new TPAVerifone(smartApp, offline);
                    break;
                case Enums.Enums.Provider.SibsTPA:
                    pDQ = new TPASibs(smartApp, offline);
                    break;
                case Enums.Enums.Provider.NewNoteTPA:
                    pDQ = new TPANewNote(smartApp, offline);
                    break;
                case Enums.Enums.Provider.PetrotecTPA:
                    pDQ = new TPAPetrotec(smartApp, offline);
                    break;
                case Enums.Enums.Provider.VerifoneSibsTPA:
                    pDQ = new TPAVerifoneSibs(smartApp, offline);
                    break;
                case Enums.Enums.Provider.MockTPA:
                    pDQ = new TPAMock();
                    break;
            }

            // For a persistent profile, the first object already held in App.PDQ replaces the one
            // just built, so repeated calls share one terminal object. When App.PDQ is empty, the
            // freshly built object is returned.
            if (tpaSettings.IsPersistent)
            {
                if (App.PDQ.Count > 0)
                {
                    pDQ = App.PDQ.FirstOrDefault();
                }
            }
            return pDQ;
        }

        /// <summary>
        /// Dispatches on ProviderType. MbWay acts only on "OUT"; TPAs connect, run Receive or
        /// Release, print receipts and record a successful result; APPs do nothing. Any exception
        /// thrown on the way is caught at the end, so the caller always gets a result object
        /// instead of an exception.
        /// </summary>
        public PerformTransactionResult PerformTransaction(string cashFlow, double transactionAmount, IProviderSettings profile, object customData, string printer, string workstationID, bool offline)
        {
            PerformTransactionResult result = new PerformTransactionResult();
            string ticket = string.Empty;
            string merchantReceipt = string.Empty;
            try
            {
                switch (profile.ProviderType)
                {
                    case Enums.Enums.ProviderType.MbWay:
                        // For "IN" no request is sent and the freshly created result is returned
                        // unchanged.
                        if (cashFlow == "OUT") //Cada MBWay é independente, não se pode anular
                        {
                            // customData must be a JObject at runtime. Any other type throws
                            // InvalidCastException, which the outer catch turns into a failed
                            // result with a formatted message.
                            Customer customer = ((JObject)customData).ToObject<Customer>();
                            MBWaySettingsModel settingsModel = (MBWaySettingsModel)profile;
                            MBWaySelect mBWaySelect = new MBWaySelect();
                            IMBWay pdq = mBWaySelect.MbWayProvider(settingsModel, smartApp);
                            // A new GUID is generated as the request reference on every call, so
                            // calling again creates a separate request rather than repeating the
                            // previous one. The whole settings model is also passed along as JSON.
                            PaymentResponseModel response = pdq.RequestPayment(settingsModel.APIKey, settingsModel.AccountID, settingsModel.AccountReceiveID, transactionAmount.ToString(), customer, Guid.NewGuid().ToString(),"TRN", false, JsonConvert.SerializeObject(settingsModel));
                            // Success needs both a non-null response and a response that reports
                            // success. A null response gives Success false and a null Message.
                            result.Success = response != null && response.Success;
                            result.Message = response?.CodeDescription;
                        }
                        break;
                    case Enums.Enums.ProviderType.TPAs:
                        TPAsSettingsModel tpaSettings = (TPAsSettingsModel)profile;

                        IPDQ tpaPdq = new ProviderHelper(smartApp).GetPDQ(tpaSettings, offline);
                        // The profile's IsPersistent flag is handed to Connection. When the
                        // connection fails, neither Receive nor Release runs, and the else branch
                        // returns the terminal's message with Success false.
                        if (tpaPdq.Connection(tpaSettings, tpaSettings.IsPersistent, false))
                        {
                            // txId and txSecurityCode stay empty and closed starts false, so in
                            // this method Receive and Release are never tied to an earlier
                            // transaction id.
                            bool closed = false;
                            string txId = string.Empty;
                            string txSecurityCode = string.Empty;

                            switch (cashFlow)
                            {
                                case "OUT":
                                    // "OUT" calls Receive and "IN" calls Release, both with the
                                    // amount passed through EuroToCent and TenderID narrowed to
                                    // short. Release also gets customData's ToString through
                                    // dynamic dispatch, so any object type is accepted there. Any
                                    // other cashFlow value calls neither and keeps the empty
                                    // result.
                                    result = tpaPdq.Receive(tpaSettings, transactionAmount.EuroToCent(), ref closed, txId, txSecurityCode, null, (short)tpaSettings.TenderID, null);
                                    break;
                                case "IN":
                                    result = tpaPdq.Release(tpaSettings, transactionAmount.EuroToCent(), txId, txSecurityCode, null, string.Empty, string.Empty, string.Empty, (short)tpaSettings.TenderID, null, ((dynamic)customData).ToString());
                                    break;
                            }

                            // The terminal's message and both receipts are read after the call,
                            // replacing whatever message Receive or Release set in the result.
                            result.Message = tpaPdq.TransactionMessage;
                            ticket = tpaPdq.ClientTicket;
                            merchantReceipt = tpaPdq.MerchantTicket;
                            string customPrinter = printer;

                            //Caso o printer não venha de origem customizada, vai buscar ao campo PrinterDefault das configurações TPAs
                            if (string.IsNullOrEmpty(printer))
                            {
                                // An explicit printer argument wins. Otherwise the PrinterDefault
                                // of the workstation entry whose WorkstationID equals
                                // workstationID is used, and no list or no match gives null.
                                customPrinter = tpaSettings.Workstations?.FirstOrDefault(c => c.WorkstationID == workstationID)?.PrinterDefault;
                            }

                            // A missing printer is only logged. PrintTickets then returns a
                            // failure tuple without printing, and that tuple is not inspected, so
                            // the transaction result is unaffected.
                            if (string.IsNullOrEmpty(customPrinter))
                            {
                                smartApp.Logger.Info(Localization.Global.PrinterNotFoundForWorkstationID + " " + workstationID);
                            }

                            // No order is passed, so receipts print merchant first and then
                            // client, subject to the "completo" rule inside PrintTickets.
                            PrintTickets(customPrinter, merchantReceipt, ticket, tpaSettings.PrintMerchantReceipt);

                            // Only successful results are recorded. The standalone insert stores
                            // the ExtraData JSON and both receipts without document keys, and it
                            // gets offline false, so its early return does not apply even when
                            // this method was called offline.
                            if (result != null)
                            {
                                if (result.Success)
                                {
                                    new ProviderHelper(smartApp).InsertUX_SD_Cashless_Transaction_Standalone(
                                           JsonConvert.SerializeObject(result.ExtraData),
                                           offline: false,
                                           merchantReceipt,
                                           ticket
                                           );
                                }

                            }


                            // Dispose is reached only on the connected path, after printing and
                            // recording.
                            tpaPdq.Dispose();
                        }
                        else
                        {
                            result.Message = tpaPdq.TransactionMessage;
                            result.Success = false;
                        }


                        break;
                    // APPs profiles fall through and return the freshly created result.
                    case Enums.Enums.ProviderType.APPs:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Example: an exception "Timeout" wrapping "Socket closed" fills
                // ErrorAtPerformingTransaction with those two texts. Without an inner exception,
                // the second slot is an empty string.
                string innerExMessage = ex.InnerException != null ? ex.InnerException.Message : string.Empty;
                result.Success = false;
                result.Message = string.Format(Localization.Global.ErrorAtPerformingTransaction, ex.Message, innerExMessage);
            }
            return result;
        }

        /// <summary>
        /// Faz um Open Shift ou Close Shift 
        /// </summary>
        public async Task<Tuple<bool, string>> PerformPeriod(Enums.Enums.TpaPeriodState tpaPeriodState, string profileName, bool offline, string workstationID, string iban = "", string printer="")
        {
            // The try/finally below makes sure "Ended" is logged on every exit path, including the
            // early return for a missing profile.
            smartApp.Logger.Info($"PerformPeriod - Start [tpaPeriodState:{tpaPeriodState}, profileName:{profileName}, iban:{iban}, printer:{printer}]");
            Tuple<bool, string> result = null;
            string ticket = string.Empty;
            string merchantReceipt = string.Empty;
            try
            {
                // Profiles are read afresh from the database or offline file, and the first
                // profile whose ProfileName or ID equals profileName is used. A missing profile
                // returns (false, message) without touching any terminal.
                IProviderSettings profile = new ProviderHelper(smartApp).ReadProfilesDataBase(offline).Profiles.Find(x => x.ProfileName == profileName || x.ID == profileName);
                if (profile == null)
                {
                    smartApp.Logger.Warn("PerformPeriod - Não foi possível carregar o profile: " + profileName + " , no sistema");
                    return Tuple.Create(false, "Não foi possível carregar o profile: " + profileName + " , no sistema");
                }
                else
                {

                    smartApp.Logger.Debug("PerformPeriod - Profile carregado: " + profileName);

                    // Terminal work, printing and recording run on a thread-pool thread through
                    // Task.Run and are awaited. result is assigned inside the lambda and only read
                    // after the await completes.
                    await Task.Run(() =>
                    {

                        // This cast sits outside the inner try. A non-TPA profile throws
                        // InvalidCastException, which the await rethrows, and the outer catch
                        // returns (false, ex.Message).
                        TPAsSettingsModel tpaSettings = (TPAsSettingsModel)profile;

                        // When GetPDQ returns null for an unmapped provider, the OpenPeriod or
                        // ClosePeriod call throws NullReferenceException inside the inner try,
                        // which yields (false, message).
                        IPDQ tpaPdq = new ProviderHelper(smartApp).GetPDQ(tpaSettings, offline);

                        smartApp.Logger.Debug("PerformPeriod - IPDQ instanciado");

                        try
                        {
                            // Open and Close call the terminal, and only Close receives the iban.
                            // Any other state stores a not-implemented failure, yet the receipt
                            // reading, printing and recording steps below still run with whatever
                            // the terminal holds.
                            switch (tpaPeriodState)
                            {
                                case Enums.Enums.TpaPeriodState.Open:
                                    smartApp.Logger.Info("PerformPeriod - A abrir o turno...");
                                    result = tpaPdq.OpenPeriod(tpaSettings);
                                    break;
                                case Enums.Enums.TpaPeriodState.Close:
                                    smartApp.Logger.Info("PerformPeriod - A fechar o turno com o iban: " + iban + "...");
                                    result = tpaPdq.ClosePeriod(tpaSettings, iban);
                                    break;
                                default:
                                    smartApp.Logger.Warn($"PerformPeriod - Tpa Period Operation Not Implemented: {tpaPeriodState}");
                                    result = Tuple.Create(false, $"Tpa Period Operation Not Implemented: {tpaPeriodState}");
                                    break;
                            }

                            // Receipts are read from the terminal after the period call, whatever
                            // its outcome.
                            ticket = tpaPdq.ClientTicket;
                            merchantReceipt = tpaPdq.MerchantTicket;

                            smartApp.Logger.Debug($"PerformPeriod - Tpa tickets: MerchantTicketLength:{merchantReceipt?.Length??0} ; CustomerTicketLength{ticket?.Length ?? 0}");

                            //Caso o printer não venha de origem customizada, vai buscar ao campo PrinterDefault das configurações TPAs
                            string discCustomPrinter = printer;

                            // Same printer resolution as in PerformTransaction, but it reads
                            // Workstations from the profile interface rather than from the cast
                            // settings.
                            if (string.IsNullOrEmpty(printer))
                            {
                                discCustomPrinter = profile.Workstations?.FirstOrDefault(c => c.WorkstationID == workstationID)?.PrinterDefault;
                                smartApp.Logger.Debug($"PerformPeriod - printer is empty, discovering printer default in configurations: {discCustomPrinter}");
                            }
                            else
                            {
                                smartApp.Logger.Debug($"PerformPeriod - printer previously defined as: {discCustomPrinter}");
                            }

                            // Print exceptions are caught and logged so they never change result.
                            // Unlike PerformTransaction, this call passes the profile's
                            // PrintTicketOrder.
                            try
                            {
                        
                                smartApp.Logger.Info($"PerformPeriod - Will print ticket for Printer: {discCustomPrinter} ; PrintMerchantReceipt:{tpaSettings.PrintMerchantReceipt}");
 
                                PrintTickets(discCustomPrinter, merchantReceipt, ticket, tpaSettings.PrintMerchantReceipt, tpaSettings.PrintTicketOrder);
                                
                                smartApp.Logger.Info($"PerformPeriod - Ticket printed at printer [{discCustomPrinter}]");
                                
                            }
                            catch (Exception ex)
                            {
                                smartApp.Logger.Error(ex, $"PerformPeriod - Exception on print at printer {discCustomPrinter}");
                            }



                            // Period tickets are stored only when at least one receipt has text.
                            // The insert itself returns without writing when offline.
                            if (!string.IsNullOrEmpty(merchantReceipt) || !string.IsNullOrEmpty(ticket))
                            {
                                try
                                {
                                    smartApp.Logger.Info($"PerformPeriod - Will insert Tpa ticket...");

                                    InsertUX_SD_Cashless_Period_Tickets(offline, merchantReceipt, ticket);

                                    smartApp.Logger.Debug($"PerformPeriod - Ticket recorded with sucess");
                                }
                                catch (Exception ex)
                                {
                                    smartApp.Logger.Error(ex, $"PerformPeriod - Exception on InsertUX_SD_Cashless_Period_Tickets {ex.Message}");
                                }
                            }
                            else
                            {
                                smartApp.Logger.Debug($"PerformPeriod - No merchant or customer ticket, the process will be ignored");
                            }
                        }
                        catch (Exception ex)
                        {
                            smartApp.Logger.Error(ex, $"PerformPeriod - Exception");
                            result = Tuple.Create(false, ex.Message);
                        }

                    });
                    smartApp.Logger.Info($"PerformPeriod - End [Tpa Period Operation: {tpaPeriodState}, PDQ Result:{result?.Item1 ?? false}, Message: {(result?.Item2 != null ? " Message: " + result?.Item2 : string.Empty)}]");
                    // A null result is normalized to (false, ""), so callers always get a non-null
                    // tuple with non-null text.
                    return Tuple.Create(result?.Item1 ?? false, result?.Item2 ?? string.Empty);
                }


            }
            catch (Exception ex)
            {
                // Covers profile loading, such as a missing offline file, and exceptions rethrown
                // by the await.
                smartApp.Logger.Error(ex, "PerformPeriod - exception");
                return Tuple.Create(false, ex.Message);
            }

            finally
            {
                smartApp.Logger.Info("PerformPeriod - Ended");
            }
        }

        /// <summary>
        /// Writes one row keyed by document, serial, number and tender, which is the key
        /// GetUX_SD_Cashless_Transaction_ExtraData and GetUX_SD_Cashless_Transaction_Tickets search
        /// on. Offline calls write nothing. Errors are logged with inner message and stack trace
        /// and not rethrown, so the caller cannot tell whether the row was written.
        /// </summary>
        public void InsertUX_SD_Cashless_Transaction(string transDocument, string transSerial, long transDocNumber, short tenderID, string extraData, bool offline, string merchantTicket = "", string customerTicket = "")
        {
            if (offline)
                return;

            try
            {
                var sql = @"INSERT INTO [dbo].[UX_SD_Cashless_Transaction]
                                   ([TransDocument]
                                  ,[TransSerial]
                                  ,[TransDocNumber]
                                  ,[ExtraData]
                                  ,[TenderID]
                                  ,[MerchantTicket]
                                  ,[CustomerTicket])
                             VALUES
                                   (@p_TransDocument ,
                                    @p_TransSerial,
                                    @p_TransDocNumber,
                                    @p_ExtraData,
                                    @p_TenderID,
                                    @p_MerchantTicket,
                                    @p_CustomerTicket)";

                List<IDataParameter> parameters = new List<IDataParameter>()
                {
                    smartApp.DTO.CreateParameter("@p_TransDocument", transDocument, DbType.String)
                };
                parameters.Add(smartApp.DTO.CreateParameter("@p_TransSerial", transSerial, DbType.String));
                parameters.Add(smartApp.DTO.CreateParameter("@p_TransDocNumber", transDocNumber, DbType.Int64));
                // Only a null extraData becomes NULL; an empty string is stored as it is.
                parameters.Add(smartApp.DTO.CreateParameter("@p_ExtraData", extraData ?? (object)DBNull.Value, DbType.String));
                // tenderID is a short but is sent as Int32.
                parameters.Add(smartApp.DTO.CreateParameter("@p_TenderID", tenderID, DbType.Int32));
                // Empty or null tickets are stored as NULL instead of empty text.
                parameters.Add(smartApp.DTO.CreateParameter("@p_MerchantTicket", string.IsNullOrEmpty(merchantTicket) ? (object)DBNull.Value : merchantTicket, DbType.String));
                parameters.Add(smartApp.DTO.CreateParameter("@p_CustomerTicket", string.IsNullOrEmpty(customerTicket) ? (object)DBNull.Value : customerTicket, DbType.String));
                int rows = smartApp.DTO.ExecuteCommandCommandWithAffectedRows(sql, 15, parameters.ToArray());
                smartApp?.Logger.Info(string.Format("New Insert UX_SD_Cashless_Transaction done. [Rows Inserted: {0} ; TransDocument: {1} ; TransSerial: {2} ; TransDocNumber: {3} ; ]", rows, transDocument, transSerial, transDocNumber));

            }
            catch (Exception ex)
            {
                smartApp?.Logger.Error(ex, "Error On InsertUX_SD_Cashless_Transaction. Message:" + ex.Message + "; InnerException: " + ex.InnerException?.Message + "; " + "StackTrace: " + ex.StackTrace);
            }
        }



        /// <summary>
        /// Inserts only ExtraData and the two receipts, so TransDocument, TransSerial,
        /// TransDocNumber and TenderID get no value from this statement. Here an empty extraData
        /// also becomes NULL, unlike the keyed insert. Offline calls write nothing, and errors are
        /// logged, not rethrown.
        /// </summary>
        public void InsertUX_SD_Cashless_Transaction_Standalone(string extraData, bool offline, string merchantTicket = "", string customerTicket = "",int value = 0)
        {
            if (offline)
                return;

            try
            {
                var sql = @"INSERT INTO [dbo].[UX_SD_Cashless_Transaction]
                                   (
                                  [ExtraData]
                                  ,[MerchantTicket]
                                  ,[CustomerTicket])
                             VALUES
                                   (@p_ExtraData,
                                    @p_MerchantTicket,
                                    @p_CustomerTicket)";

                List<IDataParameter> parameters = new List<IDataParameter>();

                parameters.Add(smartApp.DTO.CreateParameter("@p_ExtraData", !string.IsNullOrEmpty(extraData) ? (object)extraData : DBNull.Value, DbType.String));
                parameters.Add(smartApp.DTO.CreateParameter("@p_MerchantTicket", !string.IsNullOrEmpty(merchantTicket) ? (object)merchantTicket : DBNull.Value, DbType.String));
                parameters.Add(smartApp.DTO.CreateParameter("@p_CustomerTicket", !string.IsNullOrEmpty(customerTicket) ? (object)customerTicket : DBNull.Value, DbType.String));
                int rows = smartApp.DTO.ExecuteCommandCommandWithAffectedRows(sql, 15, parameters.ToArray());
                smartApp?.Logger.Info(string.Format("New Insert UX_SD_Cashless_Transaction_Standalone// done. [Rows Inserted: {0} ]", rows));

            }
            catch (Exception ex)
            {
                smartApp?.Logger.Error(ex, "Error On InsertUX_SD_Cashless_Transaction_Standalone(). Message:" + ex.Message + "; InnerException: " + ex.InnerException?.Message + "; " + "StackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Stores shift receipts in UX_SD_Cashless_Period_Tickets, with empty receipts turned into
        /// NULL. Offline calls write nothing, and failures are only logged.
        /// </summary>
        public void InsertUX_SD_Cashless_Period_Tickets(bool offline, string merchantTicket = "", string customerTicket = "")
        {
            if (offline)
                return;

            try
            {
                var sql = @"INSERT INTO [dbo].[UX_SD_Cashless_Period_Tickets]
                                   (
                                  [MerchantTicket]
                                  ,[CustomerTicket])
                             VALUES
                                   (@p_MerchantTicket,
                                    @p_CustomerTicket)";

                List<IDataParameter> parameters = new List<IDataParameter>();

                parameters.Add(smartApp.DTO.CreateParameter("@p_MerchantTicket", !string.IsNullOrEmpty(merchantTicket) ? (object)merchantTicket : DBNull.Value, DbType.String));
                parameters.Add(smartApp.DTO.CreateParameter("@p_CustomerTicket", !string.IsNullOrEmpty(customerTicket) ? (object)customerTicket : DBNull.Value, DbType.String));
                int rows = smartApp.DTO.ExecuteCommandCommandWithAffectedRows(sql, 15, parameters.ToArray());
                smartApp?.Logger.Info(string.Format("New Insert UX_SD_Cashless_Transaction_Standalone// done. [Rows Inserted: {0} ]", rows));

            }
            catch (Exception ex)
            {
                smartApp?.Logger.Error(ex, "Error On InsertUX_SD_Cashless_Transaction_Standalone(). Message:" + ex.Message + "; InnerException: " + ex.InnerException?.Message + "; " + "StackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns at most 999 period rows, newest first by DtIns. DtIns is copied into DtAlt. If
        /// reading fails partway, the error is logged and the rows mapped so far are returned.
        /// </summary>
        public static List<UX_SD_Cashless_Period_Tickets> GetUX_SD_Cashless_Period_Tickets(ISmartApp smartApp) {
            var result = new List<UX_SD_Cashless_Period_Tickets>();
            try
            {
                var Sql = @"SELECT TOP (999) * FROM [UX_SD_Cashless_Period_Tickets] (nolock) ORDER BY DtIns DESC;";
                using (var dt = smartApp.DTO.GetDataTable(Sql, 15))
                {
                    dt.Rows.Cast<DataRow>().ToList().ForEach(dr => {
                        result.Add(new UX_SD_Cashless_Period_Tickets() {
                            Id = Convert.ToInt32(dr["ID"]),
                            DtAlt = Convert.ToDateTime(dr["DtIns"]),
                            MerchantTicket = dr["MerchantTicket"]?.ToString(),
                        });
                    });
                }
            }
            catch (Exception ex )
            {
                smartApp?.Logger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Returns the newest stored ExtraData for a transaction key. It returns null when nothing
        /// is found or when the query fails, since failures are logged rather than thrown.
        /// </summary>
        public string GetUX_SD_Cashless_Transaction_ExtraData(string transDocument, string transSerial, long transDocNumber, short tenderID)
        {
            string extraData = null;

            try
            {
                // The template uses only the {2} and {3} slots. Document and serial are bound as
                // parameters, while the number and the optional TenderID clause are written into
                // the SQL text.
                string querytemplate = @"SELECT TOP 1 ExtraData FROM UX_SD_Cashless_Transaction (nolock) 
				    WHERE TransDocument = @p_TransDocument AND TransSerial = @p_TransSerial AND TransDocNumber = {2} {3} 
				    ORDER BY tstamp DESC";

                // The first pass adds "AND TenderID = n" through the {3} slot.
                string query = string.Format(querytemplate, transDocument, transSerial, transDocNumber, string.Format("AND TenderID = {0}", tenderID));

                object objexdata = smartApp.DTO.ExecuteScalar(query, 15, CreateTransactionKeyParameters(smartApp, transDocument, transSerial));

                // A missing row (null) and a NULL column (DBNull) both leave extraData null, and
                // either case triggers the unfiltered second pass.
                if (objexdata != null && objexdata != DBNull.Value)
                    extraData = objexdata.ToString();

                // Example: rows for number 12 exist only with TenderID 3, and the caller asks for
                // tender 5. The first pass finds nothing, then {3} is left empty, so the newest
                // row for that document, serial and number is returned, which is the tender 3 row.
                if (extraData == null)
                {
                    query = string.Format(querytemplate, transDocument, transSerial, transDocNumber, string.Empty, string.Empty);
                    
                    // A new parameter pair is created for the second query rather than reusing the
                    // first array.
                    objexdata = smartApp.DTO.ExecuteScalar(query, 15, CreateTransactionKeyParameters(smartApp, transDocument, transSerial));

                    if (objexdata != null && objexdata != DBNull.Value)
                        extraData = objexdata.ToString();
                }
            }
            catch (Exception ex)
            {
                var innerex = ex.InnerException != null ? ex.InnerException.Message : string.Empty;
                smartApp?.Logger.Error(ex, string.Format("Não foi possivel carregar os dados do transacionamento. Error: {0}, Inner: {1}, Stack: {2}", ex.Message, innerex, ex.StackTrace));
            }

            return extraData;
        }

        /// <summary>
        /// Returns (found, merchant, customer) for the newest row by DtIns matching the key and
        /// tender, with no fallback across tenders. found is true whenever a row exists, even if
        /// both receipts are empty, and errors return (false, "", "").
        /// </summary>
        public static Tuple<bool, string, string> GetUX_SD_Cashless_Transaction_Tickets(ISmartApp smartApp, string transDocument, string transSerial, double transDocNumber, short tenderID)
        {
            bool success = false;
            string merchantTicket = string.Empty;
            string customerTicket = string.Empty;

            try
            {
                string querytemplate = @"SELECT TOP 1 MerchantTicket, CustomerTicket FROM UX_SD_Cashless_Transaction (nolock) 
				    WHERE TransDocument = @p_TransDocument AND TransSerial = @p_TransSerial AND TransDocNumber = {2} {3} 
				    ORDER BY DtIns DESC";

                string query = string.Format(querytemplate, transDocument, transSerial, transDocNumber, string.Format("AND TenderID = {0}", tenderID));
                using (DataTable result = smartApp.DTO.GetDataTable(query, 15, CreateTransactionKeyParameters(smartApp, transDocument, transSerial)))
                {
                    if (result.Rows.Count > 0)
                    {
                        success = true;
                        // NULL receipt columns come back as empty strings, because DBNull.ToString
                        // returns "".
                        merchantTicket = result.Rows[0]?["MerchantTicket"]?.ToString();
                        customerTicket = result.Rows[0]?["CustomerTicket"]?.ToString();

                    }
                }

            }
            catch (Exception ex)
            {
                smartApp?.Logger.Error(ex);
            }

            return Tuple.Create(success, merchantTicket, customerTicket);
        }

        /// <summary>
        /// Builds the document and serial parameters shared by both lookups. Null inputs become
        /// empty strings, so they match rows holding empty text rather than comparing against SQL
        /// NULL.
        /// </summary>
        private static object[] CreateTransactionKeyParameters(ISmartApp smartApp, string transDocument, string transSerial)
        {
            return new object[]
            {
                smartApp.DTO.CreateParameter("@p_TransDocument", transDocument ?? string.Empty, DbType.String),
                smartApp.DTO.CreateParameter("@p_TransSerial", transSerial ?? string.Empty, DbType.String)
            };
        }

        /// <summary>
        /// Picks the first IPv4 address the DNS lookup of the local host name returns. A host with
        /// only IPv6 addresses gives an empty string, and a failed lookup throws the Dns exception
        /// to the caller.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            var ipv4Address = host.AddressList
                .FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetwork);
            if (ipv4Address == null)
                return string.Empty;
            return ipv4Address.ToString();
        }

        /// <summary>
        /// Carrega os campos extra para a combobox
        /// </summary>
        public void LoadExtraFields(ComboBox comboBox, string extraFieldId, string connectionString)
        {
            // Any failure, including a non-numeric extraFieldId, is caught and logged, which
            // leaves the combo box in whatever state it had reached.
            try
            {

                // Only extra fields whose MainID is "O" are listed, and that value is bound as a
                // VarChar parameter.
                string sql = @"SELECT ID, Name FROM dbo.ACL_ExtraFields (nolock) 
                                WHERE MainID = @MainID";

                SqlParameter[] parameters = new[] {
                    new SqlParameter("@MainID", SqlDbType.VarChar){Value = "O"}
                };

                using (DataTable dtExtraFields = smartApp.DTO.GetDataTable(sql, 15, parameters))
                {
                    // A null or empty table returns before any binding, so the combo box keeps its
                    // previous items and selection.
                    if (dtExtraFields == null || dtExtraFields.Rows.Count == 0)
                        return;


                    var dataValues = new List<object>();
                    foreach (DataRow row in dtExtraFields.Rows)
                    {
                        // A NULL Id becomes 0 and a NULL Name becomes an empty string, so binding
                        // never sees DBNull.
                        dataValues.Add(new { Id = row["Id"] != DBNull.Value ? Convert.ToInt32(row["Id"]) : 0, Name = row["Name"] != DBNull.Value ? row["Name"].ToString() : string.Empty });
                    }
                    // The list holds anonymous objects typed as object, so Id is read through
                    // dynamic to sort ascending.
                    dataValues = dataValues.OrderBy(x => ((dynamic)x).Id).ToList();


                    // DisplayMember and ValueMember are set before DataSource, so the new binding
                    // shows Name and uses Id as the value.
                    comboBox.DisplayMember = "Name";
                    comboBox.ValueMember = "Id";

                    comboBox.DataSource = dataValues;
                    if (!string.IsNullOrEmpty(extraFieldId))
                    {
                        // extraFieldId must parse as an integer. For example, "7" selects the item
                        // with Id 7, while "abc" throws FormatException into the catch below.
                        int value = Convert.ToInt32(extraFieldId);
                        comboBox.SelectedValue = value;
                    }

                }

            }
            catch (Exception ex)
            {
                smartApp?.Logger.Error(ex, "Error on LoadExtraFields(): " + ex.Message);
            }
        }

        /// <summary>
        /// Prints the receipts in the given order and returns the outcome of the last print
        /// attempt. It returns null when nothing was printed, for example when both receipts are
        /// empty.
        /// </summary>
        public static Tuple<bool, Exception> PrintTickets(string printer, string merchantTicket, string clientTicket = "", bool printMerchantReceipt = true, params Enums.Enums.TicketKind[] order)
        {
            // A blank printer returns a failure tuple before anything is printed. Callers receive
            // this as a value, not as an exception.
            if (string.IsNullOrWhiteSpace(printer))
            {
                return Tuple.Create(false, new Exception("Não foi possível encontrar a impressora. Certifique-se que as configurações para o terminal de pagamento foram configuradas"));
            }

            // Without an explicit order, the merchant receipt prints first and the client receipt
            // second.
            if (order == null || order.Length == 0)
            {
                order = new Enums.Enums.TicketKind[] { Enums.Enums.TicketKind.Merchant, Enums.Enums.TicketKind.Client };
            }

            // A merchant receipt containing "completo" in any letter case forces merchant-first
            // order when the order begins with Client then Merchant. For example, {Client,
            // Merchant} becomes {Merchant, Client}, and any entries after the first two are
            // dropped.
            if (!string.IsNullOrEmpty(merchantTicket) && merchantTicket.ToLowerInvariant().Contains("completo"))
            {
                if (order.Length > 1 && order[0] == Enums.Enums.TicketKind.Client && order[1] == Enums.Enums.TicketKind.Merchant)
                {
                    order = new Enums.Enums.TicketKind[] { Enums.Enums.TicketKind.Merchant, Enums.Enums.TicketKind.Client };
                }
            }

            Tuple<bool, Exception> result = null;
            foreach (var kind in order)
            {
                switch (kind)
                {
                    case Enums.Enums.TicketKind.Merchant:
                        // continue moves to the next kind in the order, so an empty merchant
                        // receipt leaves result as it was.
                        if (string.IsNullOrEmpty(merchantTicket)) continue;
                        var useLegacyPrinting = merchantTicket.ToLowerInvariant().Contains("completo");
                        // The merchant receipt prints when printMerchantReceipt is true or when
                        // its text contains "completo". For example, printMerchantReceipt false
                        // with a "COMPLETO" receipt still prints it.
                        if (!printMerchantReceipt && !useLegacyPrinting) continue;
#pragma warning disable CS0618 // Type or member is obsolete
                        result = PrinterHelper.PrintTextUsingWindowsPrinting(printer, merchantTicket);
#pragma warning restore CS0618 // Type or member is obsolete
                        break;
                    case Enums.Enums.TicketKind.Client:
                        if (!string.IsNullOrEmpty(clientTicket))
                        {
#pragma warning disable CS0618 // Type or member is obsolete
                            // A client receipt containing "interno" in any case goes through
                            // PrintTextUsingWindowsPrintingV2; any other text goes through the
                            // original method.
                            result = clientTicket.ToLowerInvariant().Contains("interno") ? PrinterHelper.PrintTextUsingWindowsPrintingV2(printer, clientTicket) : PrinterHelper.PrintTextUsingWindowsPrinting(printer, clientTicket);
#pragma warning restore CS0618 // Type or member is obsolete
                        }

                        break;
                    default:
                        continue;
                }

            }
            return result;
        }

        /// <summary>
        /// Resolves the printer and print options from the profile bound to the tender and
        /// workstation, then delegates to the main PrintTickets.
        /// </summary>
        public static Tuple<bool, Exception> PrintTickets(ISmartApp smartApp, short tenderID, short workstationID, string merchantTicket, string clientTicket, bool offline)
        {
            IProviderSettings providerSettings = new SQL(smartApp).GetProfileByTenderID(tenderID, workstationID.ToString(), offline);
            if (providerSettings == null)
            {
                // A missing profile returns a failure tuple naming the workstation and tender
                // instead of throwing.
                return Tuple.Create(false, new Exception(string.Format("{0} - WorkstationID: {1} - TenderID: {2}", Localization.Global.ProfileNotFoundForWorkstationID, workstationID, tenderID)));
            }
            // The cast assumes a TPA profile; a profile of any other type throws
            // InvalidCastException.
            var tpaSettings = (TPAsSettingsModel)providerSettings;

            // The printer comes from the first workstation entry of the profile. workstationID is
            // used only in the profile lookup, not to pick the entry.
            var printer = tpaSettings?.Workstations?.FirstOrDefault()?.PrinterDefault;

            return PrintTickets(printer, merchantTicket, clientTicket, tpaSettings.PrintMerchantReceipt, tpaSettings.PrintTicketOrder);
        }

        /// <summary>
        /// Reprints stored receipts and returns a localized text for the user. Each failed step
        /// returns its own message, and the success text is returned only after a print call has
        /// been made.
        /// </summary>
        public static string PrintTransactionTickets(ISmartApp smartApp, string transDocument, string transSerial, double transDocNumber, short tenderID, bool offline, string workstationID)
        {
            if (string.IsNullOrEmpty(transDocument) || string.IsNullOrEmpty(transSerial))
            {
                return Localization.Global.InfoNoTransactionLoaded;
            }


            string transinfo = string.Format("(Doc: {0}, serial: {1}, number:{2})", transDocument, transSerial, transDocNumber);

            //Vai buscar os tickets guardados
            var tickets = GetUX_SD_Cashless_Transaction_Tickets(smartApp, transDocument, transSerial, transDocNumber, tenderID);
            // found false means no stored row matched the document, serial, number and tender.
            if (tickets == null || !tickets.Item1)
            {
                return Localization.Global.InfoNoTicketsRecordForTransaction + " " + transinfo;
            }

            // A stored row with both receipts empty or NULL gives a separate message, because
            // nothing would be printed.
            if (string.IsNullOrEmpty(tickets.Item2) && string.IsNullOrEmpty(tickets.Item3))
            {
                return Localization.Global.InfoTicketsRecordFoundButEmptyForTransaction + " " + transinfo;
            }

            //Obter o perfil para ir buscar a impressora para imprimir os tickets
            IProviderSettings providerSettings = new SQL(smartApp).GetProfileByTenderID(tenderID, workstationID, offline);
            if (providerSettings == null)
            {
                return string.Format("{0} - WorkstationID: {1} - TenderID: {2}", Localization.Global.ProfileNotFoundForWorkstationID, workstationID, tenderID);
            }

            // Unlike the tender-only overload, this picks the workstation entry whose
            // WorkstationID matches.
            var printer = providerSettings.Workstations?.FirstOrDefault(c => c.WorkstationID == workstationID)?.PrinterDefault;

            if (string.IsNullOrEmpty(printer))
            {
                return Localization.Global.PrinterNotFoundForWorkstationID + " " + workstationID;
            }

            // No print options are passed, so the merchant receipt always prints when present, and
            // the order is merchant then client.
            Tuple<bool, Exception> printresult = PrintTickets(printer, tickets.Item2, tickets.Item3);

            // A null print result, meaning nothing was printed, is reported as success. Only a
            // tuple with false returns the exception message.
            return printresult != null && !printresult.Item1 ? printresult.Item2?.Message : Localization.Global.InfoPrintSuccess;
        }

        public static void SibsSendCustomerDataReqRequest(TPASibs tPASibs)
        {
            // Blocks the calling thread until the request task finishes. A faulted task surfaces
            // as an AggregateException from Wait.
            tPASibs.SendCustomerDataReqRequest().Wait();
        }

        public static void SibsSendLoyaltyInquiryReqRequest(TPASibs tPASibs)
        {
            // Blocks synchronously like the customer data request, with the same
            // AggregateException behaviour on failure.
            tPASibs.SendLoyaltyInquiryReqRequest().Wait();
        }

        /// <summary>
        /// Maps a provider to its concrete settings model. The three MBWay providers share
        /// MBWaySettingsModel, and None or any unlisted provider returns null.
        /// </summary>
        public static IProviderSettings DeserializeSettings(Enums.Enums.Provider provider, string json)
        {
            switch (provider)
            {
                case Enums.Enums.Provider.EasypayMbWay:
                    return DeserializeProfile<MBWaySettingsModel>(json);
                case Enums.Enums.Provider.IfthenpayMBWay:
                    return DeserializeProfile<MBWaySettingsModel>(json);
                case Enums.Enums.Provider.VivaWalletTPA:
                    return DeserializeProfile<VWSettingsModel>(json);
                case Enums.Enums.Provider.KlarnaAPP:
                    return DeserializeProfile<KlarnaSettingsModel>(json);
                case Enums.Enums.Provider.VerifoneTPA:
                    return DeserializeProfile<VerifoneSettingsModel>(json);
                case Enums.Enums.Provider.SibsTPA:
                    return DeserializeProfile<SibsSettingsModel>(json);
                case Enums.Enums.Provider.NewNoteTPA:
                    return DeserializeProfile<NewNoteSettingsModel>(json);
                case Enums.Enums.Provider.PetrotecTPA:
                    return DeserializeProfile<PetrotecSettingsModel>(json);
                case Enums.Enums.Provider.VerifoneSibsTPA:
                    return DeserializeProfile<VerifoneSibsSettingsModel>(json);
                    case Enums.Enums.Provider.SibsMBWay:
                    return DeserializeProfile<MBWaySettingsModel>(json);
                case Enums.Enums.Provider.MockTPA:
                    return DeserializeProfile<MockSettingsModel>(json);
                case Enums.Enums.Provider.None:
                    return null;
                default:
                    return null;
            }
        }

        public static T DeserializeProfile<T>(string profileString) where T : IProviderSettings
        {
            // T names the concrete model, so no converter is passed, unlike ReadProfilesDataBase.
            return JsonConvert.DeserializeObject<T>(profileString);
        }

        /// <summary>
        /// Upserts one profile row identified by ProviderType and profileName, with ProfileData
        /// holding a container with just that profile. It returns true when the insert or update
        /// affected at least one row.
        /// </summary>
        public bool SaveProvider(IProviderSettings providerSettings, string profileName, bool offline)
        {
            ProfileContainer profileContainer = ReadProfilesDataBase(offline);
            // The in-memory match uses the profile name only, while the database check below also
            // requires the same provider type.
            var existingProfile = profileContainer.Profiles.FirstOrDefault(x => x.ProfileName == profileName);
            if (existingProfile != null)
            {
                profileContainer.Profiles.Remove(existingProfile);
            }

            // Workstation assignments are copied from an existing profile with the same name; a
            // new name leaves Workstations null. The caller's providerSettings object is modified
            // in place.
            providerSettings.Workstations = existingProfile != null ? existingProfile.Workstations : null;

            profileContainer.Profiles.Add(providerSettings);
            // A single-profile container is serialized with ProviderSettingsConverter, which is
            // the per-row shape ReadProfilesDataBase deserializes and merges.
            var profiles = JsonConvert.SerializeObject(new ProfileContainer() { Profiles = { providerSettings } }, new ProviderSettingsConverter());
            var query = "SELECT ProviderType,ProfileData FROM SD_Cashless_Settings WHERE ProviderType = @p2 AND ProfileName = @p3";

            // ExecuteScalar returns null when no row matches, and that selects INSERT; any
            // matching row selects UPDATE.
            if (smartApp.DTO.ExecuteScalar(query, 15, new[] {
                smartApp.DTO.CreateParameter("@p2",providerSettings.ProviderType.ToString(),System.Data.DbType.String ),
                smartApp.DTO.CreateParameter("@p3",profileName,System.Data.DbType.String ),
            }) == null)
            {
                query = "INSERT INTO SD_Cashless_Settings (ProviderType,ProfileName,ProfileData) VALUES (@p2,@p3,@p4)";
            }
            else
            {
                query = "UPDATE SD_Cashless_Settings SET ProfileData=@p4 , ProviderType = @p2 WHERE ProviderType = @p2 AND ProfileName = @p3";
            }

            return smartApp.DTO.ExecuteCommandCommandWithAffectedRows(query, 15, new[] {
                smartApp.DTO.CreateParameter("@p2",providerSettings.ProviderType.ToString(),System.Data.DbType.String ),
                smartApp.DTO.CreateParameter("@p3",profileName,System.Data.DbType.String ),
                smartApp.DTO.CreateParameter("@p4",profiles,System.Data.DbType.String ),
            }) > 0;
        }

        /// <summary>
        /// Returns false when no profile matches, and otherwise true when at least one row was
        /// deleted.
        /// </summary>
        public bool DeleteProvider(string profileName, bool offline)
        {
            var profileContainer = ReadProfilesDataBase(offline);
            // The profile is found by ProfileName or ID, but the delete uses that profile's
            // ProviderType and ProfileName, so a match by ID still deletes by name.
            var existingProfile = profileContainer.Profiles.FirstOrDefault(x => x.ProfileName == profileName || x.ID == profileName);
            if (existingProfile != null)
            {
                profileContainer.Profiles.Remove(existingProfile);
            }
            else
            {
                return false;
            }
            var profiles = JsonConvert.SerializeObject(profileContainer, new ProviderSettingsConverter());
            var query = "DELETE FROM SD_Cashless_Settings WHERE ProviderType = @p2 AND ProfileName = @p3";

            // Every row with that provider type and profile name is deleted, including duplicates.
            return smartApp.DTO.ExecuteCommandCommandWithAffectedRows(query, 15, new[] {
                smartApp.DTO.CreateParameter("@p2",existingProfile.ProviderType.ToString(),System.Data.DbType.String ),
                smartApp.DTO.CreateParameter("@p3",existingProfile.ProfileName,System.Data.DbType.String ),
                smartApp.DTO.CreateParameter("@p4",profiles,System.Data.DbType.String )
            }) > 0;
        }
    }
}
