namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Model of device info
    /// </summary>
    public class Shift4Device
    {
        /// <summary>
        /// Gets or sets the cloud
        /// </summary>
        private bool cloudValue;
        public bool cloud
        {
            get { return cloudValue; }
            set { cloudValue = value; }
        }

        /// <summary>
        /// Gets or sets the manufacturer value of device
        /// </summary>
        private string manufacturerValue;
        public string manufacturer
        {
            get { return manufacturerValue; }
            set { manufacturerValue = value; }
        }

        /// <summary>
        /// Gets or sets the SerialNumber value of device
        /// </summary>
        private string serialNumberValue;
        public string serialNumber
        {
            get { return serialNumberValue; }
            set { serialNumberValue = value; }
        }
    }
}
