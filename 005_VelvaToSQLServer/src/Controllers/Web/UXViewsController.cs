/*
 * Provides a read-only GET endpoint at "UXViews" that forwards to a per-view controller in
 * SmartApp.SageControllers.UXViews. It matches on the lowercased ViewName, replies 404 with a
 * localized message when nothing matches, and otherwise passes the view controller's status and
 * data back as the HTTP reply.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Swashbuckle.Swagger.Annotations;
using VelvaTo.Core.Interfaces.API;
using VelvaTo.SQLServer.CustomAttributes;
using VelvaTo.SQLServer.Interfaces;
using System.Collections.Generic;

namespace VelvaTo.SQLServer.Controllers.Web
{
    public class UXViewsController : ApiController, IUXViewsController
    {
        private readonly ISmartApp SmartApp;
        /// <summary>
        /// The 404 body reuses the localized "table name" text, since views share that message.
        /// </summary>
        private string InfoControllerNotFoundProvidedName = Core.Localization.Global.InfoControllerNotFoundProvidedTableName;

        public UXViewsController()
        {
            SmartApp = Shared.SmartApp;
        }

        public UXViewsController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        // GET: UXViews
        /// <summary>
        /// Get collection/one entity of the provided ViewName.
        /// </summary>
        /// <param name="ViewName">The ViewName to get</param>
        /// <param name="WhereClause">The WhereClause</param>
        /// <returns>The requested entity is retrieved.</returns>
        [HttpGet]
        [Route("UXViews")]
        public HttpResponseMessage Get(string ViewName, string WhereClause = "")
        {
            HttpResponseMessage httpResponseMessage = null;

            // The first controller whose EntityName equals the lowercased ViewName is used;
            // EntityName values with capitals never match, and a missing ViewName makes ToLower
            // throw.
            var controller = SmartApp.SageControllers.UXViews.FirstOrDefault(c => c.EntityName == ViewName.ToLower());
            if (controller != null)
            {
                var response = controller.Get(WhereClause);
                // Successful data must be a List<object> and error data a JToken, because each is
                // cast before the reply is built.
                if (response.Status == HttpStatusCode.OK)
                    httpResponseMessage = Request.CreateResponse(response.Status, (List<object>)response.Data);
                else
                    httpResponseMessage = Request.CreateResponse(response.Status, (JToken)response.Data);
            }
            else
            {
                httpResponseMessage = Request.CreateResponse(HttpStatusCode.NotFound, InfoControllerNotFoundProvidedName);
            }

            return httpResponseMessage;
        }
    }
}
