using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using VelvaTo.SQLServer.CustomAttributes;
using VelvaTo.SQLServer.Interfaces;
using JsonConvert = Newtonsoft.Json.JsonConvert;

namespace VelvaTo.SQLServer.Controllers.Web
{
    public class LicenseKeyController : ApiController
    {
        private readonly ISmartApp SmartApp;

        public LicenseKeyController()
        {
            SmartApp = Shared.SmartApp;
        }

        public LicenseKeyController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        // GET: v2/Framework/LicenseKey
        /// <summary>
        /// Get the local license key of the current application.
        /// </summary>
        /// <returns>Returns the license key.</returns>
        [HttpGet]
        [ResponseType(typeof(JObject))]
        [Route("v2/Framework/LicenseKey")]
        public HttpResponseMessage V2Get()
        {
            string licenseKey = SmartApp.Licensing.GetLocalLicenseKey(SmartApp._appName);
            return Request.CreateResponse(HttpStatusCode.OK, licenseKey);
        }

        // GET: v2/Framework/LicenseKey/{appName}
        /// <summary>
        /// Get the local license key of the given application.
        /// </summary>
        /// <param name="appName">The application name</param>
        /// <response code="200">Returns the license key.</response>
        [HttpGet]
        [SwaggerOperation(OperationId = "GetFrameworkLicenseKey")]
        [ResponseType(typeof(JObject))]
        [Route("v2/Framework/LicenseKey/{appName}")]
        public HttpResponseMessage V2Get(string appName)
        {
            string licenseKey = SmartApp.Licensing.GetLocalLicenseKey(appName);
            return Request.CreateResponse(HttpStatusCode.OK, licenseKey);
        }

        // POST: v2/Framework/LicenseKey
        /// <summary>
        /// Stores the local license key of the current application.
        /// </summary>
        /// <param name="Obj">An object holding the licenseKey.</param>
        /// <response code="200">Returns the stored license key.</response>
        [HttpPost]
        [ValidateJson]
        [ResponseType(typeof(JObject))]
        [Route("v2/Framework/LicenseKey")]
        public HttpResponseMessage V2Post([FromBody] JObject Obj)
        {
            try
            {
                var converter = new ExpandoObjectConverter();
                dynamic request = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(Obj.ToString(Newtonsoft.Json.Formatting.None), converter);

                SmartApp.Licensing.SetLocalLicenseKey(SmartApp._appName, request.licenseKey);
                return V2Get();
            }
            catch (Exception error)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, error.InnerException);
            }
        }
    }
}
