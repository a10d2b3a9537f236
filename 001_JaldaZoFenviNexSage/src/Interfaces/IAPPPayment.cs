/*
 * Declares one payment contract whose two calls take an endpoint URL, API key, account IDs, test
 * flag and extra data, and return a PaymentResponseModel.
 */
namespace JaldaZo.FenviNex.Sage.Interfaces
{
    interface IAPPPayment
    {
        Models.PaymentResponseModel RequestPayment(string url, string apiKey, string accountID, string receiverAccountID, bool isTest, string extraData);
        Models.PaymentResponseModel Release(string url, string apiKey, string accountID, string receiverAccountID, bool isTest, string orderID, string extraData);
    }
}
