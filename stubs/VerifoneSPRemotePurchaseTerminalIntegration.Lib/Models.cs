// Stand-in for the Verifone (SIBS) remote purchase terminal library: the result and receipt types its callers read.
namespace VerifoneSPRemotePurchaseTerminalIntegration.Lib.Models
{
    public class Result
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string StatusCodeDescription { get; set; }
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
        public ReceiptData ReceiptData { get; set; }
    }
}
