/*
 * Serves licence data from SmartApp.Licensing over GET v2/Framework/LicenseData, either for the
 * local app or for a named app given as a path segment. Both actions always answer 200 with
 * whatever the licensing object returns.
 */
using VelvaTo.SQLite.Interfaces;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.UI;
using System.Web.SessionState;
using Swashbuckle.Swagger.Annotations;
using System.Web.Http.Description;
using VelvaTo.Core.Models;
using Newtonsoft.Json.Linq;

namespace VelvaTo.SQLite.Controllers.Web
{
    public class LicenseDataController : ApiController
    {
        private readonly ISmartApp SmartApp;

        public LicenseDataController()
        {
            SmartApp = Shared.SmartApp;
        }

        public LicenseDataController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        [HttpGet, Route("v2" + "/Framework/LicenseData"), ResponseType(typeof(JObject))]
        public HttpResponseMessage V2Get()
        {
            return Request.CreateResponse(HttpStatusCode.OK, SmartApp.Licensing.GetLocalLicenseData());
        }

        /// <summary>
        /// Both actions share the method name V2Get, so the explicit OperationId gives this
        /// overload a distinct Swagger operation name.
        /// </summary>
        [HttpGet, Route("v2" + "/Framework/LicenseData/{appName}"), ResponseType(typeof(JObject)), SwaggerOperation(OperationId = "GetFrameworkLicenseData")]
        public HttpResponseMessage V2Get(string appName)
        {
            return Request.CreateResponse(HttpStatusCode.OK, SmartApp.Licensing.GetLocalLicenseData(appName));
        }
    }
}
