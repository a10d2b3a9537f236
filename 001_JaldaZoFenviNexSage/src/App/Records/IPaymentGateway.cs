/*
 * Internal gateway contract that requests a payment or releases one by order ID, each returning a
 * PaymentResponseModel.
 */
using JaldaZo.FenviNex.Sage.Models;

namespace App.Records
{
    internal interface IPaymentGateway
    {
        PaymentResponseModel RequestPayment(string url, string apiKey, string accountID, string receiverAccountID, bool isTest, string extraData);
        PaymentResponseModel Release(string url, string apiKey, string accountID, string receiverAccountID, bool isTest, string orderID, string extraData);
    }
}
