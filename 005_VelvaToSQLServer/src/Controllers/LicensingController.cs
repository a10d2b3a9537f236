/*
 * Fetches a license record from a remote license server, or sends notes to it and gets the updated
 * record back. Each public call first logs in through GetJaldaZoToken and sends the returned token
 * as a bearer header. It then posts the key, the app's secret and the fiscal number as a form
 * body. The reply is decrypted with the same per-app secret and deserialized into a License. A
 * missing token or any reported HTTP error gives null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLServer.Controllers.Base;
using VelvaTo.SQLServer.Interfaces;
using VelvaTo.SQLServer.Utilities;
using System.Collections.Generic;
using System.Net;
using System.Web;

namespace VelvaTo.SQLServer.Controllers
{
    public class LicensingController : LicensingControllerBase
    {
        public LicensingController(ISmartApp smartApp, bool canShowMessages = true)
            : base(smartApp, "https://lic2.example/asdasdsad", canShowMessages)
        { }

        public override License GetRemote(string appName, string key, string fiscalNumber)
        {
            // A new login runs on every call; no token is kept between calls.
            LicenseToken token = GetJaldaZoToken();

            // When no token is returned, no license request is sent.
            if (token == null)
                return null;

            Dictionary<string, string> Headers = new Dictionary<string, string>
            {
                { "Authorization", $"Bearer {token.Token}" }
            };

            // The fiscal number travels in the form field named ip.
            string result = HTTPUtility.EXECUTE(Url + "/license.php", $"key={key}&secret={LicenseUtility.GetSecretKey(appName)}&ip={fiscalNumber}", "POST", "", Headers, out string errorType, out string errorDescription, string.Empty, "application/json", 20000);

            // A non-blank errorType or errorDescription counts as failure. This method returns
            // null without logging, unlike SetRemoteNotes.
            if (!string.IsNullOrWhiteSpace(errorType) || !string.IsNullOrWhiteSpace(errorDescription))
                return null;

            // The reply is ciphertext keyed by the same secret that GetSecretKey supplies for the
            // request body.
            string license2 = CryptoUtility.Decrypt(result, LicenseUtility.GetSecretKey(appName));
            // JToken.Parse throws on text that is not JSON, so a bad decryption surfaces as an
            // exception to the caller rather than as null.
            License license = JsonConvert.DeserializeObject<License>(JToken.Parse(license2).ToString());

            return license;
        }

        /// <summary>
        /// Send the user notes to the license server.
        /// </summary>
        /// <param name="appName">The software subscription name</param>
        /// <param name="key">Serial key</param>
        /// <param name="fiscalNumber">Fiscal number</param>
        /// <param name="notes">White notes</param>
        /// <returns>The remote license and cleans the user notes</returns>
        public override License SetRemoteNotes(string appName, string key, string fiscalNumber, string notes)
        {
            LicenseToken token = GetJaldaZoToken();

            if (token == null)
                return null;

            Dictionary<string, string> Headers = new Dictionary<string, string>
            {
                { "Authorization", $"Bearer {token.Token}" }
            };

            string result = HTTPUtility.EXECUTE(Url + "/license_ucpn.php", $"key={key}&secret={LicenseUtility.GetSecretKey(appName)}&ip={fiscalNumber}&notes={notes}", "POST", "", Headers, out string errorType, out string errorDescription, string.Empty, "application/json", 20000);

            if (!string.IsNullOrWhiteSpace(errorType) || !string.IsNullOrWhiteSpace(errorDescription))
            {
                // When SmartApp is null, the failure is not logged and null is still returned.
                SmartApp?.Logger.Info("SetRemoteNotes. ErrorType: " + errorType + ". ErrorDescription: " + errorDescription);
                return null;
            }

            string license2 = CryptoUtility.Decrypt(result, LicenseUtility.GetSecretKey(appName));
            License license = JsonConvert.DeserializeObject<License>(JToken.Parse(license2).ToString());

            return license;
        }

        /// <summary>
        /// Posts a fixed JSON login body with no headers. The error outputs are ignored, so callers
        /// see a failed login only as a null token.
        /// </summary>
        private LicenseToken GetJaldaZoToken()
        {
            HTTPUtility.EXECUTE<LicenseToken>(Url + "/login.php",
                            "", "POST", @"{""username"":""license-user"",""password"":""<LICENSE_SERVER_PASSWORD>""}",
                            new Dictionary<string, string>(), out LicenseToken tokenJaldaZoServer, out string errorType, out string errorDescription, string.Empty, "application/json",
                            1200, SecurityProtocolType.SystemDefault);

            return tokenJaldaZoServer;
        }
    }
}
