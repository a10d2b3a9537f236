namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Shift4Server model
    /// </summary>
    public class Shift4Server
    {
        /// <summary>
        /// Gets or sets name value
        /// </summary>
        private string nameValue;
        public string name
        {
            get { return nameValue; }
            set { nameValue = value; }
        }
    }
}
