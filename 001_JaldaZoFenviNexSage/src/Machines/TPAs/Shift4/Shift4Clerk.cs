namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Model of clerk info
    /// </summary>
    public class Shift4Clerk
    {
        /// <summary>
        /// Gets or sets the numericId value of clerk
        /// </summary>
        private int numericIdValue;
        public int numericId
        {
            get { return numericIdValue; }
            set { numericIdValue = value; }
        }
    }
}
