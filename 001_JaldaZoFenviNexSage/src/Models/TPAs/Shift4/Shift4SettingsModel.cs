/*
 * Holds the payment-terminal integration settings on top of the shared TPA settings base, and
 * derives from them the endpoint addresses used for each call. IsSandbox chooses between the test
 * and production cloud hosts and decides which client GUID is returned. OnPremise together with a
 * non-blank DeviceIpAddress moves the sale, refund, invoice-query and print endpoints to a direct
 * http address on the device. The credentials endpoint stays on the cloud host either way.
 * Properties marked JsonIgnore are left out when Newtonsoft.Json serializes the object, while the
 * plain public settings are written.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Models.TPAs.Shift4
{
    public class Shift4SettingsModel : TPAsSettingsModel
    {
        /// <summary>
        /// The public getters of ClientGuid and URLBase write into these fields on every read, so
        /// they hold the last computed value.
        /// </summary>
        private string _clienteGuid { get; set; }
        private string _urlBase { get; set; }

        public const string _clientGuidDev = "YOUR-SHIFT4-CLIENT-GUID";
        public const string _clientGuidProd = "";
        public const string _companyName = "JaldaZo";
        public const string _interfaceName = "FenviNex";
        public const string _interfaceVersion = "V21.5.4";
        public const string _urlBaseDev = "https://api.shift4test.com/api/rest/v1";
        public const string _urlBaseProd = "https://api.shift4api.net/api/rest/v1";

        public Shift4SettingsModel() : base()
        {
            // Replaces the inherited period list with a new empty one.
            _tpaPeriods = new List<Enums.Enums.TpaPeriodState>();
        }

        [JsonIgnore]
        public string ClientGuid
        {
            // Returns the dev GUID constant when IsSandbox is true and an empty string otherwise,
            // whatever was set before.
            get { return _clienteGuid = this.IsSandbox ? _clientGuidDev : ""; }
            set { _clienteGuid = value; }
        }

        /// <summary>
        /// Sandbox picks the test host, otherwise the production host.
        /// </summary>
        [JsonIgnore]
        public string URLBaseCloud => this.IsSandbox ? _urlBaseDev : _urlBaseProd;

        [JsonIgnore]
        public string URLBase
        {
            // With OnPremise true, a non-blank DeviceIpAddress and the default port, this gives
            // http, that address, a colon and 8085; a blank or whitespace-only address falls back
            // to the cloud base even on premise.
            get { return _urlBase = (this.OnPremise && !string.IsNullOrWhiteSpace(this.DeviceIpAddress)) ? $"http://{this.DeviceIpAddress}:{this.DevicePort}" : this.URLBaseCloud; }
            set { _urlBase = value; }
        }

        /// <summary>
        /// Defaults to Constants.SystemType, not to the _companyName constant.
        /// </summary>
        private string _companyNameValue { get; set; } = Constants.Constants.SystemType;

        public string CompanyName
        {
            get { return _companyNameValue; }
            set { _companyNameValue = value; }
        }

        private string _interfaceNameValue { get; set; } = "FenviNexSage";

        public string InterfaceName
        {
            get { return _interfaceNameValue; }
            set { _interfaceNameValue = value; }
        }

        /// <summary>
        /// Read once at construction; a value present in deserialized JSON then replaces it.
        /// </summary>
        private string _interfaceVersionValue { get; set; } = CommonUtils.GetAppVersion();

        public string InterfaceVersion
        {
            get { return _interfaceVersionValue; }
            set { _interfaceVersionValue = value; }
        }

        /// <summary>
        /// New instances target the sandbox host until this is cleared.
        /// </summary>
        private bool _isSandbox { get; set; } = true;

        public bool IsSandbox
        {
            get { return _isSandbox; }
            set { _isSandbox = value; }
        }

        private bool _printReceiptsOnTerminal { get; set; } = false;

        public bool PrintReceiptsOnTerminal
        {
            get { return _printReceiptsOnTerminal; }
            set { _printReceiptsOnTerminal = value; }
        }

        private string _authToken { get; set; } = null;

        public string AuthToken
        {
            get { return _authToken; }
            set { _authToken = value; }
        }

        /// <summary>
        /// Built on URLBaseCloud, so credentials are always fetched from the cloud host, even on
        /// premise.
        /// </summary>
        [JsonIgnore]
        public string URLCredentials => $"{this.URLBaseCloud}/authentication/credentials";

        /// <summary>
        /// These four follow URLBase, so on premise the sales path is appended to the device
        /// address instead of the cloud base.
        /// </summary>
        [JsonIgnore]
        public string URLSale => $"{this.URLBase}/sales";

        [JsonIgnore]
        public string URLRefund => $"{this.URLBase}/refunds";

        [JsonIgnore]
        public string URLInvoice => $"{this.URLBase}/tenders/query";

        [JsonIgnore]
        public string URLPrint => $"{this.URLBase}/device/notifications";

        public bool AuthTokenEncrypted { get; set; } = false;

        private string _accessToken = null;

        public string AccessToken
        {
            get { return _accessToken; }
            set { _accessToken = value; }
        }

        public bool AccessTokenEncrypted { get; set; } = false;

        /// <summary>
        /// Defaults to the element at index 4 of that shared array.
        /// </summary>
        private string _deviceManufacturer = NFe.Utils.Constants.PAYMENTTYPEIP[4];

        public string DeviceManufacturer
        {
            get { return _deviceManufacturer; }
            set { _deviceManufacturer = value; }
        }

        private string _deviceSerialNumber { get; set; } = null;

        public string DeviceSerialNumber
        {
            get { return _deviceSerialNumber; }
            // Trimmed on set; null stays null.
            set { _deviceSerialNumber = value?.Trim(); }
        }

        private bool _onPremise { get; set; } = false;

        public bool OnPremise
        {
            get { return _onPremise; }
            set { _onPremise = value; }
        }

        private string _deviceIpAddress { get; set; }

        public string DeviceIpAddress
        {
            get { return _deviceIpAddress; }
            // Trimmed because URLBase inserts it directly into the address; whitespace-only input
            // becomes empty and is then ignored.
            set { _deviceIpAddress = value?.Trim(); }
        }

        /// <summary>
        /// Only used when URLBase builds the on-premise device address.
        /// </summary>
        private int _devicePort { get; set; } = 8085;

        public int DevicePort
        {
            get { return _devicePort; }
            set { _devicePort = value; }
        }

    }
}
