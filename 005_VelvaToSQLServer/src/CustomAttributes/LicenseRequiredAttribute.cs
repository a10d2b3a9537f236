/*
 * Restricts access to Web API actions by licence: a request passes only when an active Web API
 * licence setting covers its URL path, and otherwise it gets 403 with a fixed message. Active
 * settings are read from LicenseUtility on every authorization check.
 */
using VelvaTo.SQLServer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;

namespace VelvaTo.SQLServer.CustomAttributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method,
                Inherited = true, AllowMultiple = true)]
    class LicenseRequiredAttribute : AuthorizeAttribute
    {
        public List<string> ModuleNames { get; }
        public LicenseRequiredAttribute(List<string> moduleNames)
        {
            this.ModuleNames = moduleNames;
        }
        /// <summary>
        /// Overriding IsAuthorized replaces the base user and role check. For example, the path
        /// "/Sales/Orders" passes with an active prefix "/sales", because the match ignores case. A
        /// setting with a null prefix covers every path, and no active settings means every request
        /// is refused.
        /// </summary>
        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            var path = actionContext.Request.RequestUri.AbsolutePath;
            return LicenseUtility.GetActiveWebApiLicenseSettings().Any(s => s.ApiEndpointPrefix == null || path.StartsWith(s.ApiEndpointPrefix, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Returns 403 Forbidden instead of the base class's 401, so the client can tell an
        /// inactive licence apart from failed authentication.
        /// </summary>
        protected override void HandleUnauthorizedRequest(HttpActionContext actionContext)
        {
            actionContext.Response = actionContext.ControllerContext.Request.CreateResponse(
                HttpStatusCode.Forbidden,
                "License for this module is not active."
            );
        }
    }
}
