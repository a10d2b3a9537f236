/*
 * Mutable result of a payment request: a code with its description, a request URL and a success
 * flag, each stored and returned unchanged, with the strings null and Success false until
 * assigned.
 */
namespace JaldaZo.FenviNex.Sage.Models
{
    /// <summary>
    /// Simple Response Model for easy conversion between HTTP Response and System.Response
    /// </summary>
    public class PaymentResponseModel
    {
        private string _code;
        private string _codeDescription;
        private string _request_URL;
        private bool _success;


        public string Code
        {
            get => _code;
            set => _code = value;
        }

        public string CodeDescription
        {
            get => _codeDescription;
            set => _codeDescription = value;
        }

        public string Request_URL
        {
            get => _request_URL;
            set => _request_URL = value;
        }

        /// <summary>
        /// Set on its own and not derived from Code.
        /// </summary>
        public bool Success
        {
            get => _success;
            set => _success = value;
        }
    }
}
