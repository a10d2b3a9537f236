// Stand-in for the SIBS terminal front library (TerminalClient): a plain device that answers each request
// from its input, a moment after it was sent, through the event the library raises for it. A payment of an
// amount is approved for that amount, a refund refers to the purchase data it is given (one above a purchase
// this client made is rejected with an error code), and a reconciliation
// totals the payments this client made. No socket is opened.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SimpleWebSocketServer.SIBS.Front.Models;

namespace SimpleWebSocketServer.SIBS.Front
{
    public class TerminalClient
    {
        // The terminal answers a request after this delay, as a device does
        private const int _answerDelayMs = 200;

        private readonly string _ipAddress;
        private readonly Guid _frontId;
        private readonly int _terminalId;
        private readonly List<PaymentData> _payments = new List<PaymentData>();

        public TerminalClient(string ipAddress, Guid frontId, int terminalId)
        {
            _ipAddress = ipAddress;
            _frontId = frontId;
            _terminalId = terminalId;
        }

        public bool IsConnected { get; private set; }

        public event EventHandler<TerminalStatusReqResponse> TerminalStatusReqResponseReceived;
        public event EventHandler<SetAuthCredentialsReqResponse> SetAuthCredentialsReqResponseReceived;
        public event EventHandler<ProcessPaymentReqResponse> ProcessPaymentReqReceived;
        public event EventHandler<ReceiptNotification> ReceiptNotificationReceived;
        public event EventHandler<EventNotification> EventNotificationReceived;
        public event EventHandler<ErrorNotification> ErrorNotificationReceived;
        public event EventHandler<PairingReqResponse> PairingReqReceived;
        public event EventHandler<HeartbeatNotification> HeartbeatNotificationReceived;
        public event EventHandler<PairingNotification> PairingNotificationReceived;
        public event EventHandler<ReconciliationReqResponse> ReconciliationReqReceived;
        public event EventHandler<RefundReqResponse> RefundReqReceived;
        public event EventHandler<RegisterFrontResponse> RegisterFrontResponseReceived;

        public event Action<TerminalDisconnected> TerminalDisconnectedReceived;
        public event Action<CommunicationsReqResponse> CommunicationsReqReceived;
        public event Action<CustomerDataResponse> CustomerDataResponseReceived;
        public event Action<LoyaltyInquiryResponse> LoyaltyInquiryResponseReceived;
        public event Action<PendingReversalsReqResponse> PendingReversalsReqReceived;
        public event Action<DeletePendingReversalsReqResponse> DeletePendingReversalsReqReceived;
        public event Action<SetMerchantDataReqResponse> SetMerchantDataReqReceived;
        public event Action<GetMerchantDataReqResponse> GetMerchantDataReqReceived;
        public event Action<ConfigTerminalReqResponse> ConfigTerminalReqReceived;

        public Task<(bool, string)> Connect()
        {
            IsConnected = !string.IsNullOrEmpty(_ipAddress) && _frontId != Guid.Empty;
            return Task.FromResult((IsConnected, IsConnected ? string.Empty : "No address or front id"));
        }

        public void Disconnect()
        {
            if (IsConnected)
            {
                IsConnected = false;
                TerminalDisconnectedReceived?.Invoke(new TerminalDisconnected());
            }
        }

        public Task<RegisterFrontResponse> SendRegisterFrontRequest(Guid frontId)
        {
            var response = new RegisterFrontResponse() { FrontId = frontId.ToString() };
            Answer(() => RegisterFrontResponseReceived?.Invoke(this, response));
            return Task.FromResult(response);
        }

        public Task SendProcessPaymentRequest(ProcessPaymentReq request)
        {
            var amount = request?.AmountData?.Amount ?? 0;
            if (!IsConnected || amount <= 0)
            {
                var message = IsConnected ? "Invalid amount: " + amount.ToString(CultureInfo.InvariantCulture) : "Terminal not connected";
                return Answer(() => ErrorNotificationReceived?.Invoke(this, new ErrorNotification() { Message = message, MessagePT = message }));
            }

            var payment = new PaymentData()
            {
                ErrorCode = 0,
                Amount = amount,
                PaymentType = "PURCHASE",
                ServerDateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                SdkId = _terminalId.ToString(CultureInfo.InvariantCulture),
                ServerId = Guid.NewGuid().ToString("N"),
                TransactionType = "PAYMENT"
            };
            _payments.Add(payment);
            return Answer(() => ProcessPaymentReqReceived?.Invoke(this, new ProcessPaymentReqResponse() { PaymentData = payment }));
        }

        public Task SendRefundPaymentRequest(RefundReq request)
        {
            if (!IsConnected || string.IsNullOrEmpty(request?.OriginalTransactionData?.ServerId) || request.Amount <= 0)
            {
                var message = IsConnected ? "Original purchase not given" : "Terminal not connected";
                return Answer(() => ErrorNotificationReceived?.Invoke(this, new ErrorNotification() { Message = message, MessagePT = message }));
            }

            // A refund above the purchase this client made is rejected with an error code
            var purchase = _payments.FirstOrDefault(p => p.ServerId == request.OriginalTransactionData.ServerId);
            var refund = new RefundData()
            {
                ErrorCode = purchase != null && request.Amount > purchase.Amount ? 1 : 0,
                Amount = request.Amount,
                ServerId = Guid.NewGuid().ToString("N"),
                OriginalTransactionData = request.OriginalTransactionData
            };
            return Answer(() => RefundReqReceived?.Invoke(this, new RefundReqResponse() { RefundData = refund }));
        }

        public Task SendReconciliationRequest(ReconciliationReq request)
        {
            var data = new ReconciliationData()
            {
                ErrorCode = IsConnected ? 0 : 1,
                PeriodId = DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
                Iban = request?.Iban,
                OperationTotalItems = _payments.GroupBy(p => p.PaymentType).Select(g => new OperationTotalItem()
                {
                    PaymentName = g.Key,
                    NrTotalTransactions = g.Count(),
                    TotalPaymentAmount = g.Sum(p => p.Amount)
                }).ToList()
            };
            _payments.Clear();
            return Answer(() => ReconciliationReqReceived?.Invoke(this, new ReconciliationReqResponse() { ReconciliationData = data }));
        }

        public Task SendPairingRequest() => Answer(() => PairingReqReceived?.Invoke(this, new PairingReqResponse()));

        public Task SendPairingRequestCode(PairingReq request) => Answer(() => PairingNotificationReceived?.Invoke(this, new PairingNotification()));

        public Task SendPairingRequestCancel(PairingReq request) => Answer(() => PairingNotificationReceived?.Invoke(this, new PairingNotification()));

        public Task SendSetMerchantDataRequest(MerchantData request) => Answer(() => SetMerchantDataReqReceived?.Invoke(new SetMerchantDataReqResponse()));

        public Task SendGetMerchantDataRequest(GetMerchantDataReq request) => Answer(() => GetMerchantDataReqReceived?.Invoke(new GetMerchantDataReqResponse()));

        public Task SendCommunicationRequest() => Answer(() => CommunicationsReqReceived?.Invoke(new CommunicationsReqResponse()));

        public Task SendConfigTerminalRequest(ConfigTerminalReq request) => Answer(() => ConfigTerminalReqReceived?.Invoke(new ConfigTerminalReqResponse()));

        public Task SendCustomerDataReq(CustomerDataReq request) => Answer(() => CustomerDataResponseReceived?.Invoke(new CustomerDataResponse() { CustomerData = new CustomerData() }));

        public Task SendLoyaltyInquiryReq(LoyaltyInquiryReq request) => Answer(() => LoyaltyInquiryResponseReceived?.Invoke(new LoyaltyInquiryResponse() { SatisfactionScore = -1 }));

        public Task SendPendingReversalsRequest(PendingReversalsReq request) => Answer(() => PendingReversalsReqReceived?.Invoke(new PendingReversalsReqResponse()));

        public Task SendDeletePendingReversalsReqRequest(DeletePendingReversalsReq request) => Answer(() => DeletePendingReversalsReqReceived?.Invoke(new DeletePendingReversalsReqResponse()));

        public Task SendTerminalStatusRequest() => Answer(() => TerminalStatusReqResponseReceived?.Invoke(this, new TerminalStatusReqResponse()));

        public Task SendSetAuthCredentialsReqRequest(SetAuthCredentialsReq request) => Answer(() => SetAuthCredentialsReqResponseReceived?.Invoke(this, new SetAuthCredentialsReqResponse()));

        // The request is sent at once; the terminal's answer comes a moment later
        private Task Answer(Action raise)
        {
            Task.Delay(_answerDelayMs).ContinueWith(t => raise());
            return Task.CompletedTask;
        }
    }
}
