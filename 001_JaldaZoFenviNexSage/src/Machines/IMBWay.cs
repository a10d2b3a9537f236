/*
 * Payment contract extending IHardware. RequestPayment takes the amount as a string and returns a
 * response model, while RequestRefund takes an integer amount and a ref exit flag.
 */
using JaldaZo.FenviNex.Sage.Models;

namespace JaldaZo.FenviNex.Sage.Machines
{
    public interface IMBWay : IHardware
    {
        #region Methods

        PaymentResponseModel RequestPayment(string MBWayKey, string AccountID, string ReceiverAccountID, string TransactionAmount, Customer Customer, string Reference, string Description, bool isTest, string ExtraData);

        bool RequestRefund(int transactionAmount, string phoneNumber, object transaction, ref bool exit);

        #endregion Methods
    }
}
