/*
 * Exposes a single compile-time integer constant for other code to share.
 */
namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4 {
    public static class Shift4ReceiptDefaults
    {
        /// <summary>
        /// As a const, this value is compiled directly into any code that uses it.
        /// </summary>
        public const int PaxColumns = 29;
    }
}
