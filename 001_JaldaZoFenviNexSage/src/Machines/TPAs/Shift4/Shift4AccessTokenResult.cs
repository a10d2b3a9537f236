namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Model of Shift4AccessTokenResult
    /// </summary>
    public class Shift4AccessTokenResult
    {
        /// <summary>
        /// Gets or sets the dateTime
        /// </summary>
        private string dateTimeValue;
        public string dateTime
        {
            get { return dateTimeValue; }
            set { dateTimeValue = value; }
        }

        /// <summary>
        /// Gets or sets the credential
        /// </summary>
        private Shift4Credential credentialValue;
        public Shift4Credential credential
        {
            get { return credentialValue; }
            set { credentialValue = value; }
        }

        /// <summary>
        /// Gets or sets the server
        /// </summary>
        private Shift4Server serverValue;
        public Shift4Server server
        {
            get { return serverValue; }
            set { serverValue = value; }
        }
    }
}
