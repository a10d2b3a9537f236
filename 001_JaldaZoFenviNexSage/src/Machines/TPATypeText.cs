/*
 * Holds the hardware type text that TPAMock reports.
 */
namespace JaldaZo.FenviNex.Sage.Machines
{
    public static class TPATypeText
    {
        public const string TPA = "TPA";
    }
}
