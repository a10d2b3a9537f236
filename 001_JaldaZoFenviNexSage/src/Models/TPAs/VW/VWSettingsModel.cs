/*
 * Settings for the VW provider on top of the shared TPA settings: terminal and merchant
 * identifiers plus endpoint and ISV identifier and key values for a sandbox and a production
 * environment. The four environment-dependent getters each choose the matching Dev or Prod
 * constant from IsSandbox at the moment of the read. The endpoint URLs are built from the API
 * base, so toggling IsSandbox switches all of them together. A local ConfigWorkstation holds a
 * workstation identifier defaulting to "1".
 */
using JaldaZo.FenviNex.Sage.Enums;

namespace JaldaZo.FenviNex.Sage.Models.TPAs.VW
{
    public class ConfigWorkstation
    {
        private string workstationID = "1";
        public ConfigWorkstation() { }
        public string WorkstationID
        {
            get{ return workstationID; }
            set { workstationID = value; }
        }
    }

    public class VWSettingsModel : TPAsSettingsModel
    {
        #region Public constantes

        ///SandBox
        public const string _uRLToAPIDev = "https://demo-api.vivapayments.com/ecr/isv/v1/";
        public const string _uRLLoginDev = "https://demo-accounts.vivapayments.com/connect/token/";
        public const string _iSV_IDDev = "YOUR_SANDBOX_ISV_CLIENT_ID";
        public const string _iSV_KeyDev = "YOUR_SANDBOX_ISV_CLIENT_SECRET";

        ///Production
        public const string _uRLToAPIProd = "https://api.vivapayments.com/ecr/isv/v1/";
        public const string _uRLLoginProd = "https://accounts.vivapayments.com/connect/token/";
        public const string _iSV_IDProd = "YOUR_PRODUCTION_ISV_CLIENT_ID";
        public const string _iSV_KeyProd = "YOUR_PRODUCTION_ISV_CLIENT_SECRET";

        #endregion

        #region Private Fields
        private string _uRLToAPI;
        private string _uRLLogin;
        private string _iSV_ID;
        private string _iSV_Key;
        private string _TPAID;
        private string _terminalMerchantId;
        /// <summary>
        /// Defaults to false, so a new model resolves every environment-dependent getter to its
        /// production constant.
        /// </summary>
        private bool _isSandbox;
        #endregion

        public VWSettingsModel() : base() { }

        public string URLToAPI
        {
            get
            {
                // Overwrites the backing field on each read with the constant chosen by IsSandbox,
                // so the value returned matches the current IsSandbox flag; URLLogin, ISV_ID and
                // ISV_Key follow the same pattern.
                _uRLToAPI = IsSandbox ? _uRLToAPIDev : _uRLToAPIProd;
                return _uRLToAPI;
            }
            set { _uRLToAPI = value; }
        }

        public string URLLogin
        {
            get
            {
                _uRLLogin = IsSandbox ? _uRLLoginDev : _uRLLoginProd;
                return _uRLLogin;
            }
            set { _uRLLogin = value; }
        }

        public string ISV_ID
        {
            get
            {
                _iSV_ID = IsSandbox ? _iSV_IDDev : _iSV_IDProd;
                return _iSV_ID;
            }
            set { _iSV_ID = value; }
        }

        public string ISV_Key
        {
            get
            {
                _iSV_Key = IsSandbox ? _iSV_KeyDev : _iSV_KeyProd;
                return _iSV_Key;
            }
            set { _iSV_Key = value; }
        }

        /// <summary>
        /// Appended to the current URLToAPI. With IsSandbox true this is the sandbox API base
        /// followed by order/sales; with false it is the production base followed by it. The
        /// refund, session and validate URLs are built the same way.
        /// </summary>
        public string URLOrderSales { get { return URLToAPI + "order/sales"; } }
        public string URLOrderRefund { get { return URLToAPI + "order/refund"; } }

        public string URLSession { get { return URLToAPI + "session"; } }

        public string URLPOSValidate { get { return URLToAPI + "posdevice/validate"; } }


        public string TPAID
        {
            get { return _TPAID; }
            set { _TPAID = value; }
        }
        public string TerminalMerchantId
        {
            get { return _terminalMerchantId; }
            set { _terminalMerchantId = value; }
        }

        public bool IsSandbox
        {
            get { return _isSandbox; }
            set { _isSandbox = value; }
        }
    }
}
