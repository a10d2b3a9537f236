/*
 * Holds one error's details as plain settable properties: three integer codes, a severity string,
 * and short and long text.
 */
namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Class of Shift4Error
    /// </summary>
    public class Shift4Error
    {
        /// <summary>
        /// The integer codes read 0 until set, so a 0 is indistinguishable from an unset code.
        /// </summary>
        public int code
        {
            get; set;
        }

        public int primaryCode
        {
            get; set;
        }

        public int secondaryCode
        {
            get; set;
        }

        public string severity
        {
            get; set;
        }

        public string shortText
        {
            get; set;
        }

        public string longText
        {
            get; set;
        }
    }
}
