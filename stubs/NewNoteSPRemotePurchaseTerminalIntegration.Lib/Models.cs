// Stand-in for the NewNote SP300 terminal library: the result and receipt types its callers read.
namespace NewNoteSPRemotePurchaseTerminalIntegration.Lib.Enums
{
    public enum ReceiptWidth
    {
        Char40,
        _20_WIDE
    }
}

namespace NewNoteSPRemotePurchaseTerminalIntegration.Lib.Models
{
    public class Result
    {
        public bool Success { get; set; }
        public bool OutcomeUnknown { get; set; }
        public string Message { get; set; }
        public string MessageDescription { get; set; }
        public object ExtraData { get; set; }
    }

    public class ReceiptData
    {
        public string MerchantCopy { get; set; }
        public string ClientCopy { get; set; }
    }

    public class PurchaseResult
    {
        public string TransactionId { get; set; }
        public string Amount { get; set; }
        public string OriginalPosIdentification { get; set; }
        public string OriginalReceiptData { get; set; }
        public ReceiptData ReceiptData { get; set; }
    }
}
