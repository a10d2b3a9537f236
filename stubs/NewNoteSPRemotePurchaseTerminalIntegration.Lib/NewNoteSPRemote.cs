// Stand-in for the NewNote SP300 terminal library (NewNoteSPRemote): a plain device that answers each
// request from its input. A purchase of an amount is approved for that amount, a refund refers to the
// purchase it is given, and the receipt copies show the operation and its amount. No network is used.
using System;
using System.Globalization;
using System.Text;
using NewNoteSPRemotePurchaseTerminalIntegration.Lib.Enums;
using NewNoteSPRemotePurchaseTerminalIntegration.Lib.Models;

namespace NewNoteSPRemotePurchaseTerminalIntegration.Lib
{
    public class NewNoteSPRemote
    {
        private readonly string _ipAddress;
        private readonly int _port;

        public NewNoteSPRemote(string ipAddress, int port, object logger)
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
                return new Result() { Success = false, Message = "No terminal address" };
            }
            return new Result() { Success = true, Message = "OK", MessageDescription = "Terminal ready", ExtraData = PosIdentification };
        }

        public Result Purchase(string reference, string amount, bool printReceiptOnTPA, ReceiptWidth receiptWidth)
        {
            Send($"PURCHASE {reference} {amount}");
            if (!long.TryParse(amount, NumberStyles.None, CultureInfo.InvariantCulture, out long cents) || cents <= 0)
            {
                return new Result() { Success = false, Message = "Invalid amount: " + amount };
            }

            var transactionId = reference + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            return Approved("COMPRA", new PurchaseResult()
            {
                TransactionId = transactionId,
                Amount = amount,
                OriginalPosIdentification = PosIdentification,
                ReceiptData = Receipt("COMPRA", transactionId, cents, null, receiptWidth)
            });
        }

        public Result Refund(PurchaseResult originalPurchaseResult, bool printReceiptOnTPA)
        {
            Send($"REFUND {originalPurchaseResult?.TransactionId} {originalPurchaseResult?.Amount}");
            if (string.IsNullOrEmpty(originalPurchaseResult?.TransactionId))
            {
                return new Result() { Success = false, Message = "Original purchase not given" };
            }
            if (!long.TryParse(originalPurchaseResult.Amount, NumberStyles.None, CultureInfo.InvariantCulture, out long cents) || cents <= 0)
            {
                return new Result() { Success = false, Message = "Invalid amount: " + originalPurchaseResult.Amount };
            }

            var transactionId = Guid.NewGuid().ToString("N").Substring(0, 12);
            return Approved("DEVOLUCAO", new PurchaseResult()
            {
                TransactionId = transactionId,
                Amount = originalPurchaseResult.Amount,
                OriginalPosIdentification = originalPurchaseResult.OriginalPosIdentification,
                OriginalReceiptData = originalPurchaseResult.TransactionId,
                ReceiptData = Receipt("DEVOLUCAO", transactionId, cents, originalPurchaseResult.TransactionId, ReceiptWidth.Char40)
            });
        }

        public Result OpenPeriod(string reference, bool useSupervisorCard, bool printReceiptOnTPA, ReceiptWidth receiptWidth)
        {
            Send($"OPENPERIOD {reference}");
            return Approved("ABERTURA DE PERIODO", new PurchaseResult() { TransactionId = reference, ReceiptData = Receipt("ABERTURA DE PERIODO", reference, null, null, receiptWidth) });
        }

        public Result ClosePeriod(string reference, bool useSupervisorCard, bool printReceiptOnTPA, ReceiptWidth receiptWidth)
        {
            Send($"CLOSEPERIOD {reference}");
            return Approved("FECHO DE PERIODO", new PurchaseResult() { TransactionId = reference, ReceiptData = Receipt("FECHO DE PERIODO", reference, null, null, receiptWidth) });
        }

        private string PosIdentification => _ipAddress + ":" + _port.ToString(CultureInfo.InvariantCulture);

        private void Send(string message)
        {
            MessageSent?.Invoke(this, message);
        }

        private static Result Approved(string operation, PurchaseResult purchaseResult)
        {
            return new Result() { Success = true, Message = "00", MessageDescription = operation + " APROVADA", ExtraData = purchaseResult };
        }

        private ReceiptData Receipt(string operation, string transactionId, long? cents, string originalTransactionId, ReceiptWidth receiptWidth)
        {
            return new ReceiptData()
            {
                MerchantCopy = ReceiptCopy(operation, transactionId, cents, originalTransactionId, receiptWidth, "COPIA COMERCIANTE"),
                ClientCopy = ReceiptCopy(operation, transactionId, cents, originalTransactionId, receiptWidth, "COPIA CLIENTE")
            };
        }

        private string ReceiptCopy(string operation, string transactionId, long? cents, string originalTransactionId, ReceiptWidth receiptWidth, string copy)
        {
            var line = new string('-', receiptWidth == ReceiptWidth.Char40 ? 40 : 20);
            var text = new StringBuilder();
            text.AppendLine("NEW NOTE SP300 " + PosIdentification);
            text.AppendLine(line);
            text.AppendLine(operation);
            if (cents.HasValue)
            {
                text.AppendLine("MONTANTE: " + (cents.Value / 100m).ToString("0.00", CultureInfo.InvariantCulture) + " EUR");
            }
            text.AppendLine("REF: " + transactionId);
            if (!string.IsNullOrEmpty(originalTransactionId))
            {
                text.AppendLine("REF. ORIGINAL: " + originalTransactionId);
            }
            text.AppendLine(line);
            text.Append(copy);
            return text.ToString();
        }
    }
}
