// Stand-in for the Petrotec remote purchase terminal library (PetrotecRemote): a plain device that answers
// each request from its input. A purchase of an amount (in euros, as the caller writes it) is approved for
// that amount, a refund refers to the purchase it is given, and the receipt copies show the operation and
// its amount. No network is used.
using System;
using System.Globalization;
using System.Text;
using PetrotecRemotePurchaseTerminalIntegration.Lib.Models;

namespace PetrotecRemotePurchaseTerminalIntegration.Lib
{
    public class PetrotecRemote
    {
        private readonly string _terminalAddress;
        private readonly string _localSystemAddress;

        public PetrotecRemote(string terminalAddress, string localSystemAddress)
        {
            _terminalAddress = terminalAddress;
            _localSystemAddress = localSystemAddress;
        }

        public event EventHandler<string> MessageSent;

        public Result TerminalStatus()
        {
            Send("STATUS " + _localSystemAddress);
            if (string.IsNullOrEmpty(_terminalAddress))
            {
                return new Result() { Success = false, Message = "No terminal address" };
            }
            return new Result() { Success = true, Message = "Terminal ready", ExtraData = _terminalAddress };
        }

        public Result Purchase(string amount, bool printReceiptOnTPA)
        {
            Send("PURCHASE " + amount);
            if (!decimal.TryParse(amount, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal euros) || euros <= 0)
            {
                return new Result() { Success = false, Message = "Invalid amount: " + amount };
            }

            var transactionId = Guid.NewGuid().ToString("N").Substring(0, 12);
            return Approved("COMPRA", new PurchaseResult() { TransactionId = transactionId, Amount = euros, ReceiptData = Receipt("COMPRA", transactionId, euros, null) });
        }

        public Result Refund(PurchaseResult originalPurchaseResult)
        {
            Send($"REFUND {originalPurchaseResult?.TransactionId} {originalPurchaseResult?.Amount}");
            if (string.IsNullOrEmpty(originalPurchaseResult?.TransactionId))
            {
                return new Result() { Success = false, Message = "Original purchase not given" };
            }
            if (originalPurchaseResult.Amount <= 0)
            {
                return new Result() { Success = false, Message = "Invalid amount: " + originalPurchaseResult.Amount.ToString(CultureInfo.InvariantCulture) };
            }

            var transactionId = Guid.NewGuid().ToString("N").Substring(0, 12);
            return Approved("DEVOLUCAO", new PurchaseResult()
            {
                TransactionId = transactionId,
                Amount = originalPurchaseResult.Amount,
                ReceiptData = Receipt("DEVOLUCAO", transactionId, originalPurchaseResult.Amount, originalPurchaseResult.TransactionId)
            });
        }

        public Result OpenPeriod()
        {
            Send("OPENPERIOD");
            return Approved("ABERTURA DE PERIODO", new PurchaseResult() { ReceiptData = Receipt("ABERTURA DE PERIODO", null, null, null) });
        }

        public Result ClosePeriod()
        {
            Send("CLOSEPERIOD");
            return Approved("FECHO DE PERIODO", new PurchaseResult() { ReceiptData = Receipt("FECHO DE PERIODO", null, null, null) });
        }

        private void Send(string message)
        {
            MessageSent?.Invoke(this, message);
        }

        private static Result Approved(string operation, PurchaseResult purchaseResult)
        {
            return new Result() { Success = true, Message = operation + " APROVADA", ExtraData = purchaseResult };
        }

        private ReceiptData Receipt(string operation, string transactionId, decimal? euros, string originalTransactionId)
        {
            return new ReceiptData()
            {
                MerchantCopy = ReceiptCopy(operation, transactionId, euros, originalTransactionId, "COPIA COMERCIANTE"),
                ClientCopy = ReceiptCopy(operation, transactionId, euros, originalTransactionId, "COPIA CLIENTE")
            };
        }

        private string ReceiptCopy(string operation, string transactionId, decimal? euros, string originalTransactionId, string copy)
        {
            var text = new StringBuilder();
            text.AppendLine("PETROTEC " + _terminalAddress);
            text.AppendLine(operation);
            if (euros.HasValue)
            {
                text.AppendLine("MONTANTE: " + euros.Value.ToString("0.00", CultureInfo.InvariantCulture) + " EUR");
            }
            if (!string.IsNullOrEmpty(transactionId))
            {
                text.AppendLine("REF: " + transactionId);
            }
            if (!string.IsNullOrEmpty(originalTransactionId))
            {
                text.AppendLine("REF. ORIGINAL: " + originalTransactionId);
            }
            text.Append(copy);
            return text.ToString();
        }
    }
}
