/*
 * Carries one order identifier string, null until set, never validated.
 */
namespace JaldaZo.FenviNex.Sage.Models
{
    public class KlarnaExtraDataModel
    {
        private string _orderId;

        public string Order_ID
        {
            get => _orderId;
            set => _orderId = value;
        }
    }
}
