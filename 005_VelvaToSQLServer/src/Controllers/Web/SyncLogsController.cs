using System.Data;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Swashbuckle.Swagger.Annotations;
using Newtonsoft.Json.Linq;
using VelvaTo.SQLServer.Interfaces;
using VelvaTo.SQLServer.Utilities;
using Newtonsoft.Json;
using System.Web.Http.Description;

namespace VelvaTo.SQLServer.Controllers.Web
{
    /// <summary>
    /// Sync Logs Controller
    /// </summary>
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

        // GET: v2/Framework/SyncLogs
        /// <summary>
        /// Get the sync log entries.
        /// </summary>
        /// <remarks>Get a list of all sync log records, newest first.</remarks>
        /// <returns>Returns the list of entries.</returns>
        [HttpGet]
        [ResponseType(typeof(JObject))]
        [Route("v2/Framework/SyncLogs")]

        public HttpResponseMessage V2Get()
        {
            DataTable response = new SQLUtility(SmartApp).GetDataTable("SELECT * FROM UX_SD_SyncLogs ORDER BY ID DESC");

            var json = JsonConvert.SerializeObject(response);
            return Request.CreateResponse(HttpStatusCode.OK, JArray.Parse(json));
        }
    }
}
