/*
 * Payment states PAID, UNPAID, CANC and UNKN; PAID is 0, the default value.
 */
namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    public enum PaymentStatus
    {
        PAID, UNPAID, CANC, UNKN
    }
}
