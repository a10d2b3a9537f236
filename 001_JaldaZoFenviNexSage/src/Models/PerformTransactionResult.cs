/*
 * Mutable outcome of a transaction attempt, with flags for success and for an unknown outcome, a
 * message and an untyped extra payload.
 */
namespace JaldaZo.FenviNex.Sage.Models
{
    public class PerformTransactionResult
    {
        private bool _outcomeUnknow;
        private bool _success;
        /// <summary>
        /// Starts empty rather than null, so Message can be read without a null check.
        /// </summary>
        private string _message = string.Empty;
        /// <summary>
        /// Typed as object, so readers must cast it back to whatever type was stored.
        /// </summary>
        private object _extraData;

        public bool OutcomeUnknown
        {
            get => _outcomeUnknow;
            set => _outcomeUnknow = value;
        }

        public bool Success
        {
            get => _success;
            set => _success = value;
        }

        public string Message
        {
            get => _message;
            set => _message = value;
        }

        public object ExtraData
        {
            get => _extraData;
            set => _extraData = value;
        }
    }
}
