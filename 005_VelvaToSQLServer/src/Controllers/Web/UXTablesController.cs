/*
 * Provides generic HTTP create, read, update and delete endpoints at "UXTables" and forwards each
 * request to a per-table controller registered in SmartApp.SageControllers.UXTables. Each action
 * lowercases the tableName query value and takes the first registered controller whose EntityName
 * equals it. When none matches, it replies 404 with a localized message. Post and Patch turn the
 * request body into an instance of the matched controller's Type before forwarding. The HTTP
 * status comes from the per-table response. Error data is cast to JToken, while successful data
 * passes through, or is replaced by an empty body on Delete.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Swashbuckle.Swagger.Annotations;
using VelvaTo.Core.Interfaces.API;
using VelvaTo.SQLServer.CustomAttributes;
using VelvaTo.SQLServer.Interfaces;
using System.Collections.Generic;

namespace VelvaTo.SQLServer.Controllers.Web
{
    public class UXTablesController : ApiController, IUXTablesController
    {
        private readonly ISmartApp SmartApp;
        /// <summary>
        /// Localized text sent as the body of every 404 reply when no table controller matches the
        /// given name.
        /// </summary>
        private string InfoControllerNotFoundProvidedName = Core.Localization.Global.InfoControllerNotFoundProvidedTableName;

        public UXTablesController()
        {
            SmartApp = Shared.SmartApp;
        }

        public UXTablesController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        // GET: UXTables
        /// <summary>
        /// Get collection/one entity of the provided tableName.
        /// </summary>
        /// <param name="tableName">The tableName to get</param>
        /// <param name="WhereClause">The WhereClause</param>
        /// <returns>The requested entity is retrieved.</returns>
        [ResponseType(typeof(List<object>))]
        [HttpGet]
        [Route("UXTables")]
        public HttpResponseMessage Get(string tableName, string WhereClause = "")
        {
            HttpResponseMessage httpResponseMessage = null;
            // Only the request value is lowercased, so "UX_Users" and "ux_users" both match an
            // EntityName of "ux_users", but an EntityName containing capitals can never match; a
            // missing tableName makes ToLower throw.
            var controller = SmartApp.SageControllers.UXTables.FirstOrDefault(c => c.EntityName == tableName.ToLower());
            if (controller != null)
            {
                // WhereClause is forwarded unchanged; when omitted, the per-table controller
                // receives an empty string.
                var response = controller.Get(WhereClause);
                // A successful result's Data is cast to List<object>, and any other status casts
                // Data to JToken, so the per-table controller must supply those types on the
                // matching path.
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

        // POST: UXTables
        /// <summary>
        /// Create new entity of the provided tableName.
        /// </summary>
        /// <param name="tableName">The tableName to create</param>
        /// <param name="entity">The entity object</param>
        /// <returns>The new entity is created.</returns>
        [HttpPost]
        [ValidateJson]
        [ResponseType(typeof(object))]
        [Route("UXTables")]
        public HttpResponseMessage Post(string tableName, object entity)
        {
            HttpResponseMessage httpResponseMessage = null;
            var controller = SmartApp.SageControllers.UXTables.FirstOrDefault(c => c.EntityName == tableName.ToLower());
            if (controller != null)
            {
                // entity.ToString() gives the body's JSON text, which is deserialized into
                // controller.Type; a body {"Name":"A"} becomes an instance of that type with Name
                // set to "A", or fails if the JSON does not fit it.
                var response = controller.Post(JsonConvert.DeserializeObject(entity.ToString(), controller.Type));
                if (response.Status == HttpStatusCode.OK)
                    httpResponseMessage = Request.CreateResponse(response.Status, response.Data);
                else
                    httpResponseMessage = Request.CreateResponse(response.Status, (JToken)response.Data);
            }
            else
            {
                httpResponseMessage = Request.CreateResponse(HttpStatusCode.NotFound, InfoControllerNotFoundProvidedName);
            }

            return httpResponseMessage;
        }

        // PATCH: UXTables
        /// <summary>
        /// Update existing entity of the provided tableName.
        /// </summary>
        /// <param name="tableName">The tableName to update</param>
        /// <param name="entity">The entity object</param>
        /// <returns>The existing entity is updated.</returns>
        [HttpPatch]
        [ValidateJson]
        [ResponseType(typeof(object))]
        [Route("UXTables")]
        public HttpResponseMessage Patch(string tableName, object entity)
        {
            HttpResponseMessage httpResponseMessage = null;
            
            var controller = SmartApp.SageControllers.UXTables.FirstOrDefault(c => c.EntityName == tableName.ToLower());
            if (controller != null)
            {
                // Uses the same body conversion as Post, so the per-table Patch receives a typed
                // entity rather than raw JSON.
                var response = controller.Patch(JsonConvert.DeserializeObject(entity.ToString(), controller.Type));
                if (response.Status == HttpStatusCode.OK)
                    httpResponseMessage = Request.CreateResponse(response.Status, response.Data);
                else
                    httpResponseMessage = Request.CreateResponse(response.Status, (JToken)response.Data);
            }
            else
            {
                httpResponseMessage = Request.CreateResponse(HttpStatusCode.NotFound, InfoControllerNotFoundProvidedName);
            }

            return httpResponseMessage;
        }

        /// <summary>
        /// ID comes from the route segment and tableName from the query string, e.g.
        /// "UXTables/5?tableName=x"; on success the reply body is an empty string rather than the
        /// deleted record.
        /// </summary>
        [HttpDelete]
        [ValidateJson]
        [Route("UXTables/{ID}")]
        public HttpResponseMessage Delete(string tableName, long ID)
        {
            HttpResponseMessage httpResponseMessage = null;
            var controller = SmartApp.SageControllers.UXTables.FirstOrDefault(c => c.EntityName == tableName.ToLower());
            if (controller != null)
            {
                var response = controller.Delete(ID);
                if (response.Status == HttpStatusCode.OK)
                    httpResponseMessage = Request.CreateResponse(response.Status, "");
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
