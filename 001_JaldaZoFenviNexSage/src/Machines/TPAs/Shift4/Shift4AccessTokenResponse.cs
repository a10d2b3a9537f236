using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Model of Shift4AccessTokenResponse
    /// </summary>
    public class Shift4AccessTokenResponse
    {
        /// <summary>
        /// Gets or sets the result
        /// </summary>
        private List<Shift4AccessTokenResult> resultValue;
        public List<Shift4AccessTokenResult> result
        {
            get { return resultValue; }
            set { resultValue = value; }
        }
    }
}
