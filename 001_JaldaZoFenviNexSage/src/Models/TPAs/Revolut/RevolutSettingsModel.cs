/*
 * Holds the settings for Revolut payments and derives every endpoint address from them. IsSandbox
 * picks one of two base addresses, and each URL property appends a fixed path to whichever base is
 * current, so changing IsSandbox moves all endpoints at once. Location and terminal identifiers
 * are trimmed as they are stored. The secret key is kept as given, alongside a flag saying whether
 * it is encrypted, and the API version comes from a constant that no setter can change.
 */
using JaldaZo.FenviNex.Sage.Enums;
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Models.TPAs.Revolut
{
    public class RevolutSettingsModel : TPAsSettingsModel
    {
        public const string _urlBaseDev = "https://sandbox-merchant.revolut.com/api";

        public const string _urlBaseProd = "https://merchant.revolut.com/api";

        public const string _apiVersion = "2026-08-17";

        /// <summary>
        /// Defaults are production endpoints, no key or identifiers, euro currency and a 180-second
        /// payment timeout.
        /// </summary>
        private bool isSandbox = false;
        private string secretKey = null;
        private bool secretKeyEncrypted = false;
        private string locationId = null;
        private string terminalId = null;
        private string currency = "EUR";

        /// <summary>
        /// No bounds check on set, so zero or negative values are kept as given.
        /// </summary>
        private int paymentTimeoutSeconds = 180;

        public RevolutSettingsModel()
        {
            // The inherited period list starts empty rather than null.
            this._tpaPeriods = new List<Enums.Enums.TpaPeriodState>();
        }

        public bool IsSandbox
        {
            get
            {
                return this.isSandbox;
            }
            set
            {
                this.isSandbox = value;
            }
        }

        public string SecretKey
        {
            get
            {
                return this.secretKey;
            }
            set
            {
                this.secretKey = value;
            }
        }

        public bool SecretKeyEncrypted
        {
            get
            {
                return this.secretKeyEncrypted;
            }
            set
            {
                this.secretKeyEncrypted = value;
            }
        }

        public string LocationID
        {
            get
            {
                return this.locationId;
            }
            set
            {
                // Trimming on set turns " abc " into "abc"; null stays null, and an all-blank
                // value becomes an empty string rather than null.
                this.locationId = value != null ? value.Trim() : null;
            }
        }

        public string TerminalID
        {
            get
            {
                return this.terminalId;
            }
            set
            {
                this.terminalId = value != null ? value.Trim() : null;
            }
        }

        public string Currency
        {
            get
            {
                return this.currency;
            }
            set
            {
                this.currency = value;
            }
        }

        public int PaymentTimeoutSeconds
        {
            get
            {
                return this.paymentTimeoutSeconds;
            }
            set
            {
                this.paymentTimeoutSeconds = value;
            }
        }

        public string ApiVersion
        {
            get
            {
                // Returns the constant, so the version is the same for sandbox and production.
                return  _apiVersion;
            }
        }

        public string URLBase
        {
            get
            {
                // Evaluated on every access, so the URL properties below follow the current
                // IsSandbox value rather than the one at construction.
                return this.IsSandbox ? _urlBaseDev : _urlBaseProd;
            }
        }

        public string URLOrders
        {
            get
            {
                // With IsSandbox true this is the sandbox base followed by "/orders"; no trailing
                // slash is added.
                return this.URLBase + "/orders";
            }
        }

        public string URLTerminals
        {
            get
            {
                return this.URLBase + "/terminals";
            }
        }

        public string URLLocations
        {
            get
            {
                return this.URLBase + "/locations";
            }
        }

        public string URLPaymentIntents
        {
            get
            {
                return this.URLBase + "/payment-intents";
            }
        }

        public string URLPayments
        {
            get
            {
                return this.URLBase + "/payments";
            }
        }
    }
}
