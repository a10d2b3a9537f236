/*
 * Exposes HTTP endpoints that read and store license keys through SmartApp.Licensing. Two GET
 * routes return the stored key, either for the running app (SmartApp._appName) or for the app
 * named in the route. The POST route always stores the key for the running app and then answers by
 * calling the parameterless V2Get, so the response echoes what was just saved.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;


using VelvaTo.Core.Models;
using VelvaTo.SQLite.Interfaces;
using VelvaTo.SQLite.CustomAttributes;

namespace VelvaTo.SQLite.Controllers.Web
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

		/// <summary>
		/// Get the license for a current app
		/// http://localhost:8080/api/v2/Framework/LicenseKey
		/// </summary>
		[HttpGet]
		[ResponseType(typeof(JObject))]
		[Route("v2/Framework/LicenseKey")]
		public HttpResponseMessage V2Get()
		{
			return Request.CreateResponse(HttpStatusCode.OK, SmartApp.Licensing.GetLocalLicenseKey(SmartApp._appName));
		}

		/// <summary>
		/// Get the license for a provided app
		/// http://localhost:8080/api/v2/Framework/LicenseKey
		/// </summary>
		[HttpGet]
		[ResponseType(typeof(JObject))]
		[Route("v2/Framework/LicenseKey/{appName}")]
		[SwaggerOperation(OperationId = "GetFrameworkLicenseKey")]
		public HttpResponseMessage V2Get(string appName)
		{
			return Request.CreateResponse(HttpStatusCode.OK, SmartApp.Licensing.GetLocalLicenseKey(appName));
		}

		/// <summary>
		/// Allows post of a license key
		/// http://localhost:8080/api/v2/Framework/LicenseKey
		/// </summary>
		[HttpPost]
		[ValidateJson]
		[ResponseType(typeof(JObject))]
		[Route("v2/Framework/LicenseKey")]
		public HttpResponseMessage V2Post([FromBody] JObject Obj)
		{
			try
			{
				var expandoConverter = new ExpandoObjectConverter();
				// The body is turned into an ExpandoObject so that licenseKey can be read
				// dynamically; if that property is absent, the dynamic access throws and the catch
				// below answers with a 500.
				dynamic val = JsonConvert.DeserializeObject<ExpandoObject>(Obj.ToString(), expandoConverter);

				SmartApp.Licensing.SetLocalLicenseKey(SmartApp._appName, val.licenseKey);
				return V2Get();
			}
			catch (Exception ex)
			{
				// The response body carries the exception's InnerException rather than the
				// exception itself.
				return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.InnerException);
			}
		}
	}
}
