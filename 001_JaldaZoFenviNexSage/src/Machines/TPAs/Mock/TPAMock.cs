/*
 * Simulates a payment terminal in process, with no device. Each operation casts its settings to
 * MockSettingsModel and lets its Scenario choose the outcome. Receive, Release and the period
 * calls all go through Simulate first; it clears the tickets, sleeps for the configured delay, and
 * returns the failures shared by every operation, or null so the call can go on. An approval
 * builds a MockTransaction, sets TransactionMessage and both tickets, and returns the transaction
 * as ExtraData. These three properties are instance state that the last call overwrites, so they
 * must be read right after the call.
 */
using Newtonsoft.Json;
using JaldaZo.FenviNex.Sage.Localization;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using JaldaZo.FenviNex.Sage.Models.TPAs.Mock;
using JaldaZo.FenviNex.Sage.Utilities;
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Mock
{
    /// <summary>
    /// Data of a transaction made on the mock terminal (kept as the transaction's ExtraData).
    /// </summary>
    public class MockTransaction
    {
        /// <summary>
        /// A new GUID text for each approval; Release needs it to be non-empty on the original.
        /// </summary>
        public string TransactionId { get; set; }
        /// <summary>
        /// Set only on refunds, to the purchase's TransactionId; BuildTicket adds a reference line
        /// when it is non-empty.
        /// </summary>
        public string OriginalTransactionId { get; set; }
        /// <summary>
        /// Holds one of the two operation constants; Release accepts an original only when this
        /// equals the purchase value.
        /// </summary>
        public string Operation { get; set; }
        /// <summary>
        /// Amount in cents, as passed in; BuildTicket prints it in euros through
        /// Currency.CentToEuro.
        /// </summary>
        public int Amount { get; set; }
        public DateTime DateTime { get; set; }
    }

    /// <summary>
    /// Terminal simulated in process (no device): answers as its MockSettingsModel scenario says.
    /// </summary>
    public class TPAMock : IPDQ, IHardware, IDisposable
    {
        #region Constants

        /// <summary>
        /// These texts go into the tickets and TransactionMessage, and Release compares a
        /// deserialized original against the purchase text. Changing that text makes purchases
        /// stored under the old text unrefundable.
        /// </summary>
        private const string _purchaseOperation = "COMPRA";
        private const string _refundOperation = "DEVOLUCAO";

        #endregion

        #region Private Attributes

        /// <summary>
        /// Shared by all instances; Random is not thread-safe, so RandomFailure draws from it under
        /// a lock.
        /// </summary>
        private static readonly Random _random = new Random();
        /// <summary>
        /// Makes every Dispose call after the first a no-op.
        /// </summary>
        private bool _disposed;

        #endregion

        #region Constructor

        public TPAMock()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gives "Mock-Mock TPA".
        /// </summary>
        public string HardwareID => HardwareBrand + "-" + HardwareModel;
        public string HardwareType => TPATypeText.TPA;
        public string HardwareBrand => "Mock";
        public string HardwareModel => "Mock TPA";
        /// <summary>
        /// Callers get null here, not an image.
        /// </summary>
        public Bitmap HardwareLogo => null;

        public bool IsServer { get; set; } = false;
        public string TransactionMessage { get; set; }
        public string ClientTicket { get; set; }
        public string MerchantTicket { get; set; }
        public string FederalTaxID { get; set; }
        public string FederalTaxIDISO2Code { get; set; }
        public int SatisfactionScore { get; set; } = -1;

        #endregion

        #region Events

        public event EventHandler<TicketPrintedEventArgs> TicketPrinted;

        #endregion

        #region Public Methods

        public bool Initialize()
        {
            return true;
        }

        /// <summary>
        /// Only the ProviderUnavailable scenario fails to connect; every other scenario clears
        /// TransactionMessage and succeeds.
        /// </summary>
        public bool Connection(TPAsSettingsModel tPAsSettingsModel, bool autoStartServer = false, bool showForm = false)
        {
            // A direct cast, so any other TPAsSettingsModel subtype throws InvalidCastException.
            // Null passes the cast but throws NullReferenceException when Scenario is read.
            var mockSettings = (MockSettingsModel)tPAsSettingsModel;
            if (mockSettings.Scenario == Enums.Enums.MockScenario.ProviderUnavailable)
            {
                TransactionMessage = "Mock TPA: provider unavailable";
                return false;
            }

            TransactionMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// The checks run in order: first Simulate's shared failures, then Declined and
        /// DuplicateTransaction. Any other scenario approves a purchase of transactionAmount.
        /// </summary>
        public PerformTransactionResult Receive(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, ref bool exit, string tillID, string salesman, Form transactionForm, short tenderID, object transaction = null)
        {
            var mockSettings = (MockSettingsModel)tPAsSettingsModel;
            var result = Simulate(mockSettings);
            if (result != null)
            {
                return result;
            }

            if (mockSettings.Scenario == Enums.Enums.MockScenario.Declined)
            {
                return Fail("Mock TPA: payment declined by issuer");
            }

            if (mockSettings.Scenario == Enums.Enums.MockScenario.DuplicateTransaction)
            {
                return Fail("Mock TPA: duplicate transaction");
            }

            return Approve(new MockTransaction()
            {
                TransactionId = Guid.NewGuid().ToString(),
                Operation = _purchaseOperation,
                Amount = transactionAmount,
                DateTime = DateTime.Now
            });
        }

        /// <summary>
        /// originalPurchaseResult must be JSON that deserializes to a MockTransaction with a
        /// TransactionId and the purchase Operation. Null or empty input fails as
        /// original-not-found. Declined and DuplicateTransaction are not checked here.
        /// </summary>
        public PerformTransactionResult Release(TPAsSettingsModel tPAsSettingsModel, int transactionAmount, string tillID, string salesman, Form transactionForm, string originTransDocument, string originTransSerial, string originTransDocNumber, short tenderID, object transaction, string originalPurchaseResult = null)
        {
            var mockSettings = (MockSettingsModel)tPAsSettingsModel;
            var result = Simulate(mockSettings);
            if (result != null)
            {
                return result;
            }

            // Malformed JSON makes JsonConvert throw here instead of returning a failed result.
            MockTransaction original = string.IsNullOrEmpty(originalPurchaseResult) ? null : JsonConvert.DeserializeObject<MockTransaction>(originalPurchaseResult);
            // An original whose Operation is the refund text is rejected, so a refund cannot
            // itself be refunded.
            if (original == null || string.IsNullOrEmpty(original.TransactionId) || original.Operation != _purchaseOperation)
            {
                return Fail(Global.ErrorOriginalTransactionNotFound);
            }

            // Full refunds always pass this check; partial refunds pass only under PartialRefund.
            // For a purchase of 1000: a refund of 1000 passes, a refund of 400 fails unless the
            // scenario is PartialRefund, and a refund of 1200 fails in every scenario.
            if (transactionAmount > original.Amount || (transactionAmount != original.Amount && mockSettings.Scenario != Enums.Enums.MockScenario.PartialRefund))
            {
                return Fail($"Mock TPA: refund of {transactionAmount} not allowed for a purchase of {original.Amount}");
            }

            // OriginalTransactionId links the refund to its purchase and adds the reference line
            // to its tickets.
            return Approve(new MockTransaction()
            {
                TransactionId = Guid.NewGuid().ToString(),
                OriginalTransactionId = original.TransactionId,
                Operation = _refundOperation,
                Amount = transactionAmount,
                DateTime = DateTime.Now
            });
        }

        /// <summary>
        /// Nothing is simulated here: the call returns true and leaves the tickets and the message
        /// as they were.
        /// </summary>
        public bool Cancel(TPAsSettingsModel tPAsSettingsModel, object transaction)
        {
            return true;
        }

        public Tuple<bool, string> OpenPeriod(TPAsSettingsModel tPAsSettingsModel)
        {
            // The period calls share Simulate's failures and delay with transactions but return a
            // success-and-message tuple.
            return Period((MockSettingsModel)tPAsSettingsModel, "ABERTURA DE PERIODO");
        }

        public Tuple<bool, string> ClosePeriod(TPAsSettingsModel tPAsSettingsModel, string iban = "")
        {
            return Period((MockSettingsModel)tPAsSettingsModel, "FECHO DE PERIODO");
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

        #endregion

        #region Private Methods

        /// <summary>
        /// Waits the simulated delay and answers the failures common to every operation (null when the operation goes on).
        /// </summary>
        private PerformTransactionResult Simulate(MockSettingsModel mockSettings)
        {
            // The tickets are cleared before any failure is returned, so a failed call never
            // leaves the previous approval's tickets in place.
            MerchantTicket = string.Empty;
            ClientTicket = string.Empty;

            if (mockSettings.SimulatedDelayMs > 0)
            {
                // The delay is capped at the timeout: with SimulatedDelayMs 5000 and
                // TimerTimeoutSeconds 3, the call sleeps 3000 ms. A timeout of zero skips the
                // wait, and a negative one makes Thread.Sleep throw. The sleep blocks the calling
                // thread.
                Thread.Sleep(Math.Min(mockSettings.SimulatedDelayMs, mockSettings.TimerTimeoutSeconds * 1000));
            }

            switch (mockSettings.Scenario)
            {
                case Enums.Enums.MockScenario.Timeout:
                    var timeout = Fail(Global.ErrorTPATimeoutError);
                    // Only this scenario sets OutcomeUnknown, which sets a lost answer apart from
                    // a definite failure.
                    timeout.OutcomeUnknown = true;
                    return timeout;
                case Enums.Enums.MockScenario.CommunicationError:
                    return Fail("Mock TPA: communication error");
                // Also caught in Connection, so under this scenario the connection and every
                // operation fail.
                case Enums.Enums.MockScenario.ProviderUnavailable:
                    return Fail("Mock TPA: provider unavailable");
                case Enums.Enums.MockScenario.RandomFailure:
                    double draw;
                    lock (_random)
                    {
                        draw = _random.NextDouble();
                    }
                    // NextDouble returns a value in [0,1). A FailureRate of 0.25 fails about one
                    // call in four, 0 never fails, and 1 or more always fails.
                    return draw < mockSettings.FailureRate ? Fail("Mock TPA: random failure") : null;
                default:
                    // Every other scenario, including Declined, DuplicateTransaction and
                    // PartialRefund, goes on to the caller's own checks.
                    return null;
            }
        }

        private PerformTransactionResult Fail(string message)
        {
            // The message is stored in TransactionMessage and also returned in the result, so both
            // carry the same text.
            TransactionMessage = message;
            return new PerformTransactionResult()
            {
                Success = false,
                Message = message
            };
        }

        private PerformTransactionResult Approve(MockTransaction mockTransaction)
        {
            TransactionMessage = mockTransaction.Operation + " APROVADA";
            // Both tickets come from the same transaction and differ only in their final copy
            // label.
            MerchantTicket = BuildTicket(mockTransaction, "COPIA COMERCIANTE");
            ClientTicket = BuildTicket(mockTransaction, "COPIA CLIENTE");
            return new PerformTransactionResult()
            {
                Success = true,
                Message = TransactionMessage,
                ExtraData = mockTransaction
            };
        }

        private Tuple<bool, string> Period(MockSettingsModel mockSettings, string operation)
        {
            var result = Simulate(mockSettings);
            if (result != null)
            {
                return Tuple.Create(false, result.Message);
            }

            TransactionMessage = operation + " OK";
            var ticket = new StringBuilder();
            ticket.AppendLine(HardwareModel);
            ticket.AppendLine(operation);
            ticket.AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            // Concatenating the StringBuilder calls its ToString, so each ticket is the three
            // lines followed by the copy label.
            MerchantTicket = ticket + "COPIA COMERCIANTE";
            ClientTicket = ticket + "COPIA CLIENTE";
            return Tuple.Create(true, TransactionMessage);
        }

        private string BuildTicket(MockTransaction mockTransaction, string copy)
        {
            var ticket = new StringBuilder();
            ticket.AppendLine(HardwareModel);
            ticket.AppendLine(mockTransaction.Operation);
            // Formatted with two decimals and the invariant culture, so the separator is a dot on
            // any machine locale.
            ticket.AppendLine("Montante: " + Currency.CentToEuro(mockTransaction.Amount).ToString("0.00", CultureInfo.InvariantCulture) + " EUR");
            ticket.AppendLine("Ref: " + mockTransaction.TransactionId);
            if (!string.IsNullOrEmpty(mockTransaction.OriginalTransactionId))
            {
                ticket.AppendLine("Ref. original: " + mockTransaction.OriginalTransactionId);
            }
            ticket.AppendLine(mockTransaction.DateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            // Append, not AppendLine, so the copy label ends the ticket with no trailing newline.
            ticket.Append(copy);
            return ticket.ToString();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// No resources are held; the flag only makes repeated calls no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Follows the standard dispose pattern; the class declares no finalizer.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
