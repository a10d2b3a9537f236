/*
 * Exposes GET GetEnums on the self-hosted Web API and delegates to the core EnumController,
 * passing its status code through. The parameterless constructor takes SmartApp from Shared, which
 * lets Web API's default activator create the controller. The other constructor accepts it
 * directly.
 */
using VelvaTo.SQLite.Interfaces;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.UI;
using System.Web.SessionState;
using Swashbuckle.Swagger.Annotations;
using System.Web.Http.Description;
using VelvaTo.Core.Controllers;
using System.Collections.Generic;
using VelvaTo.Core.Models;
using Newtonsoft.Json.Linq;

namespace VelvaTo.SQLite.Controllers.Web
{
    public class EnumController : ApiController
    {
        private readonly ISmartApp SmartApp;

        public EnumController()
        {
            SmartApp = Shared.SmartApp;
        }

        public EnumController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        [HttpGet, Route("GetEnums"), ResponseType(typeof(List<ExternalEnum>))]
        public HttpResponseMessage GetEnums(string AssemblyName = "", string EnumName = "")
        {
            HttpResponseMessage response = null;
            var responseModel = VelvaTo.Core.Controllers.EnumController.GetEnums(AssemblyName, EnumName);
            // On OK the data must be a List<ExternalEnum>. On any other status it must be a
            // JToken, or the cast throws.
            if (responseModel.Status == HttpStatusCode.OK)
                response = Request.CreateResponse(responseModel.Status, (List<ExternalEnum>)responseModel.Data);
            else
                response = Request.CreateResponse(responseModel.Status, (JToken)responseModel.Data);

            return response;
        }
    }
}
