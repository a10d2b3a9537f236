namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Model for card on file
    /// </summary>
    public class Shift4CardOnFile
    {
        /// <summary>
        /// Gets or sets the type
        /// </summary>
        private string typeValue;
        public string type
        {
            get { return typeValue; }
            set { typeValue = value; }
        }
    }
}
