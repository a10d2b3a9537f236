// Stand-in for the SIBS terminal front library: the request, response and notification types its callers use.
using System.Collections.Generic;

namespace SimpleWebSocketServer.SIBS.Front.Enums
{
    public class Enums
    {
        public enum PairingStep
        {
            Step_Code,
            Step_Cancel
        }
    }

    public enum TerminalEventSpecificCode
    {
        TerminalReady
    }
}

namespace SimpleWebSocketServer.SIBS.Front.Models
{
    public class AmountData
    {
        public double Amount { get; set; }
    }

    public class ProcessPaymentReq
    {
        public AmountData AmountData { get; set; }
    }

    public class PaymentData
    {
        public int ErrorCode { get; set; }
        public double Amount { get; set; }
        public string PaymentType { get; set; }
        public string ServerDateTime { get; set; }
        public string SdkId { get; set; }
        public string ServerId { get; set; }
        public string TransactionType { get; set; }
    }

    public class ProcessPaymentReqResponse
    {
        public PaymentData PaymentData { get; set; }
    }

    public class OriginalTransactionData
    {
        public string PaymentType { get; set; }
        public string ServerDateTime { get; set; }
        public string SdkId { get; set; }
        public string ServerId { get; set; }
        public string TransactionType { get; set; }
    }

    public class RefundReq
    {
        public double Amount { get; set; }
        public OriginalTransactionData OriginalTransactionData { get; set; }
    }

    public class RefundData
    {
        public int ErrorCode { get; set; }
        public double Amount { get; set; }
        public string ServerId { get; set; }
        public OriginalTransactionData OriginalTransactionData { get; set; }
    }

    public class RefundReqResponse
    {
        public RefundData RefundData { get; set; }
    }

    public class ReconciliationReq
    {
        public string Iban { get; set; }
    }

    public class OperationTotalItem
    {
        public string PaymentName { get; set; }
        public int NrTotalTransactions { get; set; }
        public double TotalPaymentAmount { get; set; }
    }

    public class ReconciliationData
    {
        public int ErrorCode { get; set; }
        public string PeriodId { get; set; }
        public string Iban { get; set; }
        public List<OperationTotalItem> OperationTotalItems { get; set; }
    }

    public class ReconciliationReqResponse
    {
        public ReconciliationData ReconciliationData { get; set; }
    }

    public class ErrorNotification
    {
        public string Message { get; set; }
        public string MessagePT { get; set; }
    }

    public class CustomerData
    {
        public string FiscalNumber { get; set; }
        public string FiscalNumberCountryISO2Code { get; set; }
    }

    public class CustomerDataResponse
    {
        public CustomerData CustomerData { get; set; }
    }

    public class LoyaltyInquiryResponse
    {
        public int SatisfactionScore { get; set; }
    }

    public class PairingReq
    {
        public string PairingCode { get; set; }
        public SimpleWebSocketServer.SIBS.Front.Enums.Enums.PairingStep PairingStep { get; set; }
    }

    public class RegisterFrontResponse
    {
        public string FrontId { get; set; }
    }

    public class MerchantData { }
    public class SetMerchantDataReq : MerchantData { }
    public class GetMerchantDataReq { }
    public class CustomerDataReq { }
    public class LoyaltyInquiryReq { }
    public class PendingReversalsReq { }
    public class DeletePendingReversalsReq { }
    public class ConfigTerminalReq { }
    public class SetAuthCredentialsReq { }
    public class TerminalStatusReqResponse { }
    public class TerminalDisconnected { }
    public class SetAuthCredentialsReqResponse { }
    public class ReceiptNotification { }
    public class EventNotification { }
    public class PairingReqResponse { }
    public class HeartbeatNotification { }
    public class PairingNotification { }
    public class CommunicationsReqResponse { }
    public class PendingReversalsReqResponse { }
    public class DeletePendingReversalsReqResponse { }
    public class SetMerchantDataReqResponse { }
    public class GetMerchantDataReqResponse { }
    public class ConfigTerminalReqResponse { }
}
