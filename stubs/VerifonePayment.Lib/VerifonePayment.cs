// Stand-in for the Verifone payment SDK wrapper (VerifonePayment): a plain device that answers each call
// with the event the SDK raises for it ("OK" when the call can be served). A payment or refund of a
// positive amount is answered "Payment success"; no network is used.
using global::System;
using global::VerifonePayment.Lib.Enums;
using global::VerifonePayment.Lib.Models;

namespace VerifonePayment.Lib
{
    public class VerifonePayment
    {
        private readonly string _ipAddress;
        private bool _sessionOpen;

        public VerifonePayment(string ipAddress)
        {
            _ipAddress = ipAddress;
        }

        public event EventHandler<PaymentEventArgs> StatusEventOccurred;
        public event EventHandler<PaymentEventArgs> TransactionEventOccurred;
        public event EventHandler<PaymentEventArgs> DeviceVitalsInformationEventOccurred;
        public event EventHandler<PaymentEventArgs> BasketEventOccurred;
        public event EventHandler<PaymentEventArgs> NotificationEventOccurred;
        public event EventHandler<PaymentEventArgs> PaymentCompletedEventOccurred;
        public event EventHandler<PaymentEventArgs> CommerceEventOccurred;

        public void CommunicateWithPaymentSDK()
        {
            var reachable = !string.IsNullOrEmpty(_ipAddress);
            Raise(StatusEventOccurred, EventType.CommunicationSdk, reachable, reachable ? "Success" : "No terminal address");
        }

        public void LoginWithCredentials()
        {
            Raise(TransactionEventOccurred, EventType.LoginCredentials, true, "Success");
        }

        public bool StartSession(string invoiceId)
        {
            _sessionOpen = !string.IsNullOrEmpty(invoiceId);
            Raise(TransactionEventOccurred, EventType.StartSession, _sessionOpen, _sessionOpen ? "Success" : "No invoice");
            return _sessionOpen;
        }

        public void AddMerchandise()
        {
            Raise(BasketEventOccurred, EventType.PaymentTransaction, _sessionOpen, _sessionOpen ? "Success" : "No session");
        }

        public void PaymentTransaction(long amount, PaymentType paymentType, int scale)
        {
            var served = _sessionOpen && amount > 0;
            Raise(PaymentCompletedEventOccurred, EventType.PaymentQuestion, served,
                served ? "Payment success" : (_sessionOpen ? "Invalid amount: " + amount : "No session"));
        }

        public bool EndSession()
        {
            var wasOpen = _sessionOpen;
            _sessionOpen = false;
            Raise(TransactionEventOccurred, EventType.CloseSession, true, "Success");
            return wasOpen;
        }

        public void TearDown()
        {
            Raise(StatusEventOccurred, EventType.EndSession, true, "Success");
        }

        private void Raise(EventHandler<PaymentEventArgs> handler, EventType type, bool ok, string message)
        {
            handler?.Invoke(this, new PaymentEventArgs() { Type = type, Status = ok ? "OK" : "KO", Message = message });
        }
    }
}
