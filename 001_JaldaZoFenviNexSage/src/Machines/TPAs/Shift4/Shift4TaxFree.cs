/*
 * Holds eight strings about a card and its holder, attached to a transaction result as taxFree.
 * Each property stores and returns its field with no parsing, so expiryMonth and expiryYear stay
 * separate strings and are never combined or range-checked. Shift4TransactionResult turns off
 * output of this object through ShouldSerializetaxFree, so these values can be filled in but are
 * left out when the result is serialized.
 */
namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4TaxFree
    {
        private string _maskedPAN;
        private string _cardCountry;
        private string _cardBrand;
        private string _cardType;
        private string _expiryMonth;
        private string _expiryYear;
        private string _cardholderName;
        private string _pspReferenceNumber;

        public Shift4TaxFree()
        {
        }

        public string maskedPAN
        {
            get => this._maskedPAN;
            set => this._maskedPAN = value;
        }

        public string cardCountry
        {
            get => this._cardCountry;
            set => this._cardCountry = value;
        }

        public string cardBrand
        {
            get => this._cardBrand;
            set => this._cardBrand = value;
        }

        public string cardType
        {
            get => this._cardType;
            set => this._cardType = value;
        }

        /// <summary>
        /// Kept exactly as received, so a leading zero such as "07" survives because nothing
        /// converts it to a number.
        /// </summary>
        public string expiryMonth
        {
            get => this._expiryMonth;
            set => this._expiryMonth = value;
        }

        public string expiryYear
        {
            get => this._expiryYear;
            set => this._expiryYear = value;
        }

        public string cardholderName
        {
            get => this._cardholderName;
            set => this._cardholderName = value;
        }

        public string pspReferenceNumber
        {
            get => this._pspReferenceNumber;
            set => this._pspReferenceNumber = value;
        }
    }
}
