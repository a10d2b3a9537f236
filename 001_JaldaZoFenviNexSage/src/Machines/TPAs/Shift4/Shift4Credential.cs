namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Shift4Credential model
    /// </summary>
    public class Shift4Credential
    {
        /// <summary>
        /// Gets or sets authToken value
        /// </summary>
        private string authTokenValue;
        public string authToken
        {
            get { return authTokenValue; }
            set { authTokenValue = value; }
        }

        /// <summary>
        /// Gets or sets clientGuid value
        /// </summary>
        private string clientGuidValue;
        public string clientGuid
        {
            get { return clientGuidValue; }
            set { clientGuidValue = value; }
        }

        /// <summary>
        /// Gets or sets accessToken value
        /// </summary>
        private string accessTokenValue;
        public string accessToken
        {
            get { return accessTokenValue; }
            set { accessTokenValue = value; }
        }
    }
}
