/*
 * Lets a double euro amount call Currency.EuroToCent as an extension method.
 */
namespace JaldaZo.FenviNex.Sage.Utilities
{
    public static class CurrencyExtensions
    {
        public static int EuroToCent(this double euro)
        {
            return Currency.EuroToCent(euro);
        }
    }
}
