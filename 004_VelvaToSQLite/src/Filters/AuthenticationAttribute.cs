/*
 * Web API authorization filter that lets a request through on a matching API key or a valid JWT
 * bearer token, and otherwise answers 401. Actions and controllers marked AllowAnonymous bypass it
 * entirely. Every value of the Authorization and X-API-KEY headers is checked against the
 * configured keys first, and the bearer token is tried only after no key matched. On success it
 * sets Thread.CurrentPrincipal to a fixed identity name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Threading;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Web.Http.Results;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.IdentityModel.Tokens;
using VelvaTo.SQLite.Security;

namespace VelvaTo.SQLite.Filters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class AuthenticationAttribute : AuthorizationFilterAttribute
    {
        /// <summary>
        /// A null list means no key can match, leaving JWT as the only way in.
        /// </summary>
        private readonly List<string> ApiKeys;

        public AuthenticationAttribute(List<string> apiKeys) { ApiKeys = apiKeys; }

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            if (actionContext.ActionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any() ||
                actionContext.ControllerContext.ControllerDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any())
            {
                return;
            }

            // Header names are matched case-insensitively. The full header value is compared, so
            // an Authorization value such as "Bearer abc" is tried as a key too.
            var headerNames = new List<string> { "Authorization", "X-API-KEY" };

            foreach (var apiKey in actionContext.Request.Headers
                .Where(x => headerNames.Any(h => x.Key.Equals(h, StringComparison.InvariantCultureIgnoreCase)))
                .SelectMany(x => x.Value)
                .ToList())
            {
                try
                {
                    // The comparison ignores case, so a key matches whatever the letter case of
                    // the header.
                    string privateKey = ApiKeys?.FirstOrDefault(x => x.Equals(apiKey.ToUpper(), StringComparison.InvariantCultureIgnoreCase));

                    // Passes only when a configured key was found and has at least one character.
                    if (privateKey?.Any() == true)
                    {
                        // The identity has a fixed name and no roles.
                        Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("admin"), null);
                        return;
                    }
                }
                catch (Exception)
                {
                    // Any exception ends the request as unauthorized at once, without trying the
                    // remaining header values or the JWT path.
                    HandleUnathorized(actionContext);
                    return;
                }
            }//foreach

            // JWT Bearer token support
            var authHeader = actionContext.Request.Headers.Authorization;
            // Scheme is compared case-insensitively, so "bearer" is accepted as well.
            if (authHeader?.Scheme.Equals("Bearer", StringComparison.InvariantCultureIgnoreCase) == true)
            {
                var token = authHeader.Parameter;
                if (!string.IsNullOrEmpty(token) && ValidateJwtToken(token))
                {
                    Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("jwt-user"), null);
                    return;
                }
            }

            HandleUnathorized(actionContext);
        }

        private static void HandleUnathorized(HttpActionContext actionContext)
        {
            // Setting Response short-circuits the Web API pipeline, so the action does not run.
            actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized);
        }

        /// <summary>
        /// Checks issuer, audience, lifetime and signature against JwtConfig. Any thrown validation
        /// error, such as an expired token, bad signature or malformed input, becomes false.
        /// </summary>
        private bool ValidateJwtToken(string token)
        {
            try
            {
                var tokenHandler = new JwtSecurityTokenHandler();
                var validationParameters = new TokenValidationParameters
                {
                    ValidateIssuer = true,
                    ValidateAudience = true,
                    ValidateLifetime = true,
                    ValidateIssuerSigningKey = true,
                    ValidIssuer = JwtConfig.Issuer,
                    ValidAudience = JwtConfig.Audience,
                    IssuerSigningKey = JwtConfig.GetSecurityKey()
                };

                var principal = tokenHandler.ValidateToken(token, validationParameters, out var validatedToken);
                return principal.Identity.IsAuthenticated;
            }
            catch
            {
                return false;
            }
        }
    }
}
