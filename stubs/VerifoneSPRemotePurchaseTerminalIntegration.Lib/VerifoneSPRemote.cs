// Stand-in for the Verifone (SIBS) remote purchase terminal library (VerifoneSPRemote): a plain device that
// answers each request from its input. A purchase of an amount is approved for that amount, a refund refers
// to the purchase it is given, and the receipt copies show the operation and its amount. No network is used.
using System;
using System.Globalization;
using System.Text;
using VerifoneSPRemotePurchaseTerminalIntegration.Lib.Models;

namespace VerifoneSPRemotePurchaseTerminalIntegration.Lib
{
    public class VerifoneSPRemote
    {
        private readonly string _ipAddress;
        private readonly int _port;

        public VerifoneSPRemote(string ipAddress, int port, object logger)
        {
            _ipAddress = ipAddress;
            _port = port;
        }

        public event EventHandler<string> MessageSent;

        public Result TerminalStatus()
        {
            Send("STATUS");
            if (string.IsNullOrEmpty(_ipAddress))
            {
                return new Result() { Success = false, Message = "No terminal address", StatusCodeDescription = "No terminal address" };
            }
            return new Result() { Success = true, Message = "OK", StatusCodeDescription = "Terminal ready", ExtraData = PosIdentification };
        }

        public Result Purchase(string pos, string amount, bool printReceiptOnTPA)
        {
            Send($"PURCHASE {pos} {amount}");
            if (!long.TryParse(amount, NumberStyles.None, CultureInfo.InvariantCulture, out long cents) || cents <= 0)
            {
                return Refused("Invalid amount: " + amount);
            }

            var transactionId = pos + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            return Approved("COMPRA", new PurchaseResult()
            {
                TransactionId = transactionId,
                Amount = amount,
                ReceiptData = Receipt("COMPRA", transactionId, cents, null)
            });
        }

        public Result Refund(PurchaseResult originalPurchaseResult, bool printReceiptOnTPA)
        {
            Send($"REFUND {originalPurchaseResult?.TransactionId} {originalPurchaseResult?.Amount}");
            if (string.IsNullOrEmpty(originalPurchaseResult?.TransactionId))
            {
                return Refused("Original purchase not given");
            }
            if (!long.TryParse(originalPurchaseResult.Amount, NumberStyles.None, CultureInfo.InvariantCulture, out long cents) || cents <= 0)
            {
                return Refused("Invalid amount: " + originalPurchaseResult.Amount);
            }

            var transactionId = Guid.NewGuid().ToString("N").Substring(0, 12);
            return Approved("DEVOLUCAO", new PurchaseResult()
            {
                TransactionId = transactionId,
                Amount = originalPurchaseResult.Amount,
                ReceiptData = Receipt("DEVOLUCAO", transactionId, cents, originalPurchaseResult.TransactionId)
            });
        }

        public Result OpenPeriod(bool useSupervisorCard, bool printReceiptOnTPA)
        {
            Send("OPENPERIOD");
            return Approved("ABERTURA DE PERIODO", new PurchaseResult() { ReceiptData = Receipt("ABERTURA DE PERIODO", null, null, null) });
        }

        public Result ClosePeriod(bool useSupervisorCard, bool printReceiptOnTPA)
        {
            Send("CLOSEPERIOD");
            return Approved("FECHO DE PERIODO", new PurchaseResult() { ReceiptData = Receipt("FECHO DE PERIODO", null, null, null) });
        }

        private string PosIdentification => _ipAddress + ":" + _port.ToString(CultureInfo.InvariantCulture);

        private void Send(string message)
        {
            MessageSent?.Invoke(this, message);
        }

        private static Result Refused(string message)
        {
            return new Result() { Success = false, Message = message, StatusCodeDescription = message };
        }

        private static Result Approved(string operation, PurchaseResult purchaseResult)
        {
            return new Result() { Success = true, Message = operation + " APROVADA", StatusCodeDescription = "00", ExtraData = purchaseResult };
        }

        private ReceiptData Receipt(string operation, string transactionId, long? cents, string originalTransactionId)
        {
            return new ReceiptData()
            {
                ClientCopy = ReceiptCopy(operation, transactionId, cents, originalTransactionId, "COPIA CLIENTE"),
                MerchantCopy = ReceiptCopy(operation, transactionId, cents, originalTransactionId, "COPIA COMERCIANTE")
            };
        }

        private string ReceiptCopy(string operation, string transactionId, long? cents, string originalTransactionId, string copy)
        {
            var text = new StringBuilder();
            text.AppendLine("VERIFONE " + PosIdentification);
            text.AppendLine(operation);
            if (cents.HasValue)
            {
                text.AppendLine("MONTANTE: " + (cents.Value / 100m).ToString("0.00", CultureInfo.InvariantCulture) + " EUR");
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
