namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Model of Shift4AccessTokenRequest
    /// </summary>
    public class Shift4AccessTokenRequest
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
    }
}
