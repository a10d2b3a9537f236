// Stand-in for the Verifone payment SDK wrapper: the event data and enums its callers read.
namespace VerifonePayment.Lib.Enums
{
    public enum PaymentType
    {
        CreditSale,
        Refund
    }

    public enum EventType
    {
        PaymentTransaction,
        CommunicationSdk,
        StartSession,
        CloseSession,
        LoginCredentials,
        PrintCompletedTicket,
        EndSession,
        PaymentQuestion
    }
}

namespace VerifonePayment.Lib.Models
{
    public class PaymentEventArgs : global::System.EventArgs
    {
        public string Status { get; set; }
        public global::VerifonePayment.Lib.Enums.EventType Type { get; set; }
        public string Message { get; set; }
    }
}
