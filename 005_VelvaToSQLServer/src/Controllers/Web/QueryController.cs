/*
 * Exposes a POST endpoint at route "Query" that runs a caller-supplied select statement and
 * returns its rows as JSON. The flow matches the Sage PostV2: validate the statement, then read a
 * table through SQLUtility.GetDataTable, and log and report any failure. Every outcome is first
 * set on a SmartResponse, then converted in one place into the HTTP reply, using the response's
 * Status and Data.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Swashbuckle.Swagger.Annotations;
using VelvaTo.Core.Interfaces.API;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLServer.CustomAttributes;
using VelvaTo.SQLServer.Utilities;

namespace VelvaTo.SQLServer.Controllers.Web
{
    [DisplayName("Query")]
    public class QueryController : ApiController, IQueryController
    {
        private readonly ISmartApp SmartApp;

        /// <summary>
        /// With no argument, the controller falls back to the shared Shared.SmartApp instance.
        /// </summary>
        public QueryController()
        {
            SmartApp = Shared.SmartApp;
        }

        public QueryController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        // POST: Query
        /// <summary>
        /// Runs a select query.
        /// </summary>
        /// <remarks>
        /// Only valid select statements are executed.
        ///</remarks>
        /// <param name="Obj">The query to run.</param>
        /// <response code="200">Returns the query result.</response>
        [HttpPost]
        [ValidateJson]
        [Route("Query")]
        public HttpResponseMessage V2Post([FromBody] QueryModel Obj)
        {
            SmartResponse smartResponse = new SmartResponse();
            try
            {
                // Text that fails the select check is never executed; it is logged and answered
                // with a forbidden response.
                if (SQLUtility.IsValidSelectStatement(Obj.Query))
                {
                    using (DataTable response = new SQLUtility(SmartApp).GetDataTable(Obj.Query))
                    {                        
                        // Unlike the Sage version, the DataTable itself is handed over rather than
                        // a JToken built from it.
                        smartResponse = smartResponse.OkWithoutSerializer(response);
                    }
                }
                else
                {
                    SmartApp.Logger.Info($"QueryController->PostV2. Query: {Obj.Query}");
                    smartResponse = smartResponse.PostForbidden("Query", "");
                }
            }
            catch (Exception error)
            {
                // The full error detail goes to the log, while the caller receives only
                // error.Message through PostFailed.
                SmartApp.Logger.Error($"Error: {error.Message}. InnerException: {(error.InnerException != null ? error.InnerException.Message : string.Empty)}. StackTrace: {error.StackTrace}");
                smartResponse = smartResponse.PostFailed("Query", error.Message);
            }

            // The success, forbidden and failed paths all end here, so the HTTP status comes from
            // SmartResponse.Status and the body from Data cast to JToken.
            return Request.CreateResponse(smartResponse.Status, (JToken)smartResponse.Data);
        }
    }
}
