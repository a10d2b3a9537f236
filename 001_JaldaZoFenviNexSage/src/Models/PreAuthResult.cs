/*
 * Carries the outcome of a pre-authorization on top of everything PerformTransactionResult already
 * holds. Each added value is a plain stored property with no checks or conversion on get or set,
 * so whatever the filling code writes is read back unchanged.
 */
using JaldaZo.FenviNex.Sage.Enums;

namespace JaldaZo.FenviNex.Sage.Models
{
    public class PreAuthResult : PerformTransactionResult
    {
        private Enums.Enums.PreAuthStatus status;

        private string invoice;

        private string cardToken;

        /// <summary>
        /// No range or sign check is applied on set, so zero or negative amounts are stored as
        /// given.
        /// </summary>
        private int approvedAmount;

        private string authorizationCode;

        private string cardType;

        /// <summary>
        /// Leaves every field at its default: Status at the enum's zero value, the strings null and
        /// ApprovedAmount 0.
        /// </summary>
        public PreAuthResult()
        {
        }

        public Enums.Enums.PreAuthStatus Status
        {
            get
            {
                return this.status;
            }
            set
            {
                this.status = value;
            }
        }

        public string Invoice
        {
            get
            {
                return this.invoice;
            }
            set
            {
                this.invoice = value;
            }
        }

        public string CardToken
        {
            get
            {
                return this.cardToken;
            }
            set
            {
                this.cardToken = value;
            }
        }

        public int ApprovedAmount
        {
            get
            {
                return this.approvedAmount;
            }
            set
            {
                this.approvedAmount = value;
            }
        }

        public string AuthorizationCode
        {
            get
            {
                return this.authorizationCode;
            }
            set
            {
                this.authorizationCode = value;
            }
        }

        public string CardType
        {
            get
            {
                return this.cardType;
            }
            set
            {
                this.cardType = value;
            }
        }
    }
}
