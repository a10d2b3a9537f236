/*
 * Returns every row of the UX_SD_SyncLogs table over HTTP, newest first by ID, with no filtering
 * or paging.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelvaTo.Core.Interfaces.API;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.CustomAttributes;
using VelvaTo.SQLite.Utilities;
using VelvaTo.SQLite.Interfaces;
using Swashbuckle.Swagger.Annotations;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;

namespace VelvaTo.SQLite.Controllers.Web
{
	public class SyncLogsController : ApiController
	{
		private readonly ISmartApp SmartApp;

		public SyncLogsController()
		{
			SmartApp = Shared.SmartApp;
		}

		public SyncLogsController(ISmartApp smartApp)
		{
			SmartApp = smartApp;
		}
			   
		/// <summary>
		/// http://localhost:8080/api/v2/Framework/SyncLogs
		/// </summary>
		[HttpGet]
		[ResponseType(typeof(JObject))]
		[Route("v2/Framework/SyncLogs")]
		public HttpResponseMessage V2Get()
		{					
			var dt = new SQLUtility(SmartApp).GetDataTable("SELECT * FROM UX_SD_SyncLogs ORDER BY ID DESC");

			// The table is serialized to a JSON string and parsed back as a JArray, so the body is
			// a JSON array holding one object per row.
			var data = JsonConvert.SerializeObject(dt);

			return Request.CreateResponse(HttpStatusCode.OK, JArray.Parse(data));
		}
	}
}
