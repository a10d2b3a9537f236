/*
 * Plain mutable data holder for one customer's identity, billing, sales and contact data. Each
 * public property reads and writes its own private field without checks, so any value, including
 * null, passes straight through. Only the currency and the two lists start with non-default
 * values; every other reference starts null and every number at zero.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using VelvaTo.Core.Models;

#endregion

namespace JaldaZo.FenviNex.Sage.Models
{
    /// <summary>
    /// Data model for customer entity
    /// </summary>
    public class Customer
    {
        #region PRIVATE MEMBERS

        //Sale information
        private double _customerId;

        //Billing information
        private string _organizationName;
        private string _email;
        private string _federalTaxId;
        private string _countryId;
        private string _provinceId;
        private string _localityId;
        /// <summary>
        /// Starts from the shared default in Constants.Features rather than null, so a customer
        /// built without a currency still carries one, until something assigns a different value
        /// through CurrencyID.
        /// </summary>
        private string _currencyId = Constants.Features.SD_Features_DefaultCurrency;

        //Sales informatin
        private int _salesmanId;
        /// <summary>
        /// The carrier, payment, tender, price-line, fiscal-status and zone references are 16-bit
        /// shorts, so they hold at most 32767, while the salesman reference is a full int.
        /// </summary>
        private short _carrierId;
        private short _paymentId;
        private short _tenderId;
        private short _priceLineId;
        private string _addressLine1;
        private string _addressLine2;
        private string _postalCode;
        private short _fiscalStatusId;
        private short _zoneId;
        private string _telephone1;
        private string _telephone2;
        private string _telephone3;
        private string _telephone4;
        private string _mobileTelephone1;
        private string _mobileTelephone2;

        /// <summary>
        /// Both addresses and the authorization object start null, so code reading their members
        /// must assign them first or check for null. They are stored separately from the flat
        /// AddressLine1, AddressLine2 and PostalCode fields, so setting one does not change the
        /// other.
        /// </summary>
        private Address _billingAddress;
        private Address _shippingAddress;
        private PartyAuthorization _partyAuthorization;

        /// <summary>
        /// Both lists are created up front so callers can add entries without a null check, but the
        /// setters accept any list, including null, and keep the caller's instance rather than a
        /// copy.
        /// </summary>
        private List<BankAccount> _bankAccounts = new List<BankAccount>();
        private List<ContractList> _contractList = new List<ContractList>();

        #endregion

        #region PUBLIC PROPERTIES

        /// <summary>
        /// The identifier is a double, so whole numbers are exact only up to 2^53 and comparisons
        /// use floating-point equality.
        /// </summary>
        public double CustomerID
        {
            get => _customerId;
            set => _customerId = value;
        }
        public string OrganizationName
        {
            get => _organizationName;
            set => _organizationName = value;
        }
        public string Email
        {
            get => _email;
            set => _email = value;
        }
        public string FederalTaxId
        {
            get => _federalTaxId;
            set => _federalTaxId = value;
        }
        public string CountryID
        {
            get => _countryId;
            set => _countryId = value;
        }
        public string ProvinceID
        {
            get => _provinceId;
            set => _provinceId = value;
        }
        public string LocalityID
        {
            get => _localityId;
            set => _localityId = value;
        }
        public int SalesmanId
        {
            get => _salesmanId;
            set => _salesmanId = value;
        }
        public short CarrierID
        {
            get => _carrierId;
            set => _carrierId = value;
        }
        public short PaymentID
        {
            get => _paymentId;
            set => _paymentId = value;
        }
        public short TenderID
        {
            get => _tenderId;
            set => _tenderId = value;
        }
        public short PriceLineID
        {
            get => _priceLineId;
            set => _priceLineId = value;
        }
        public string AddressLine1
        {
            get => _addressLine1;
            set => _addressLine1 = value;
        }
        public string AddressLine2
        {
            get => _addressLine2;
            set => _addressLine2 = value;
        }
        public string PostalCode
        {
            get => _postalCode;
            set => _postalCode = value;
        }
        public short EntityFiscalStatusID
        {
            get => _fiscalStatusId;
            set => _fiscalStatusId = value;
        }
        public short ZoneID
        {
            get => _zoneId;
            set => _zoneId = value;
        }
        public string Telephone1
        {
            get => _telephone1;
            set => _telephone1 = value;
        }
        public string Telephone2
        {
            get => _telephone2;
            set => _telephone2 = value;
        }
        public string Telephone3
        {
            get => _telephone3;
            set => _telephone3 = value;
        }
        public string Telephone4
        {
            get => _telephone4;
            set => _telephone4 = value;
        }
        public string MobileTelephone1
        {
            get => _mobileTelephone1;
            set => _mobileTelephone1 = value;
        }
        public string MobileTelephone2
        {
            get => _mobileTelephone2;
            set => _mobileTelephone2 = value;
        }
        public string CurrencyID
        {
            get => _currencyId;
            set => _currencyId = value;
        }

        public Address BillingAddress
        {
            get => _billingAddress;
            set => _billingAddress = value;
        }
        public Address ShippingAddress
        {
            get => _shippingAddress;
            set => _shippingAddress = value;
        }
        public PartyAuthorization PartyAuthorization
        {
            get => _partyAuthorization;
            set => _partyAuthorization = value;
        }

        /// <summary>
        /// The getter hands out the live list, so adding or removing entries through it changes
        /// this customer's bank accounts directly.
        /// </summary>
        public List<BankAccount> BankAccounts
        {
            get => _bankAccounts;
            set => _bankAccounts = value;
        }
        public List<ContractList> ContractList
        {
            get => _contractList;
            set => _contractList = value;
        }

        #endregion
    }
}
