/*
 * Checks, before an action runs, that a JSON request body parses, and answers 400 with a localized
 * message when it does not.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelvaTo.Core.Localization;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace VelvaTo.SQLServer.CustomAttributes
{

    public class ValidateJsonAttribute : ActionFilterAttribute
    {
        private const string _mediaType = "application/json";

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            HttpRequestMessage request = actionContext.Request;

            // MediaType excludes parameters, so "application/json; charset=utf-8" also matches,
            // but the comparison is case-sensitive. Other content types are not checked.
            if (request.Content != null && request.Content.Headers.ContentType?.MediaType == _mediaType)
            {
                // Reads the body synchronously by blocking on the task.
                string body = request.Content.ReadAsStringAsync().Result;

                try
                {
                    JToken.Parse(body);
                }
                catch (JsonException)
                {
                    // Setting Response stops the action from running. The base call below still
                    // runs.
                    actionContext.Response = request.CreateErrorResponse(HttpStatusCode.BadRequest, Global.ErrorInvalidJSONFormat);
                }
            }

            base.OnActionExecuting(actionContext);
        }
    }
}
