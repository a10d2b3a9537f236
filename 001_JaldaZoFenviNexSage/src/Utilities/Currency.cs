/*
 * Converts between integer cent amounts and double euro amounts by dividing or multiplying by 100.
 */
namespace JaldaZo.FenviNex.Sage.Utilities
{
    public class Currency
    {
        public static double CentToEuro(int cent)
        {
            return cent / 100.00;
        }

        public static int EuroToCent(double euro)
        {
            return System.Convert.ToInt32(euro * 100);
        }
    }
}
