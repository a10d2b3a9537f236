using VelvaTo.SQLite.Interfaces;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Principal;
using System.Threading;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace VelvaTo.SQLite.Filters
{
    public class XAPIKeyAuthenticationAttribute : AuthorizationFilterAttribute
    {
        private ISmartApp SmartApp;

        public XAPIKeyAuthenticationAttribute() : base() { }

        /// <summary>
        /// Fired as soon as app reads api Keys from memory
        /// </summary>
        /// <param name="smartApp">Get the SmartApp instance</param>
        public XAPIKeyAuthenticationAttribute(ISmartApp smartApp) : this()
        {
            this.SmartApp = smartApp;
        }

        /// <summary>
        /// Validate if a request has xAPIkey header and if it is valid or not.
        /// </summary>
        /// <param name="actionContext">Get the http info request</param>
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var apiKey = actionContext.Request.Headers.FirstOrDefault(x => x.Key.Equals("X-API-KEY", StringComparison.InvariantCultureIgnoreCase));

            if (apiKey.Value == null)
            {
                HandleUnathorized(actionContext);
                return;
            }
            else
            {
                try
                {
                    //Get app xAPIkeys
                    var xApiKeyResult = this.SmartApp.xAPIKeys.FirstOrDefault(x => x.Equals(apiKey.Value.FirstOrDefault().ToUpper(), StringComparison.InvariantCultureIgnoreCase));

                    //adicionar admin no principal
                    if (xApiKeyResult != null && xApiKeyResult.Count() > 0)
                    {
                        Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("admin"), null);
                        return;
                    }
                }
                catch (Exception)
                {
                    HandleUnathorized(actionContext);
                    return;
                }
            }

            HandleUnathorized(actionContext);
        }

        private static void HandleUnathorized(HttpActionContext actionContext)
        {
            actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized);
        }
    }
}
