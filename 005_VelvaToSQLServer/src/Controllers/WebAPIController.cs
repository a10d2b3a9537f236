/*
 * Hosts the app's Web API in-process through OWIN self-hosting, and the constructor starts it at
 * once. Start builds one HttpConfiguration with JSON-only formatting, attribute routes plus a
 * conventional route, and a security-headers handler and a request-logging handler. It also adds
 * global API key and licence filters. JWT bearer authentication is added only when issuer,
 * audience and secret are all present. The returned disposable is kept in WebServer so Stop and
 * Restart can close the listener, and failures are reported in the SmartResponse instead of being
 * thrown.
 */
using Microsoft.IdentityModel.Tokens;
using Microsoft.Owin.Hosting;
using Microsoft.Owin.Security.Jwt;
using Owin;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLServer.CustomAttributes;
using VelvaTo.SQLServer.Filters;
using VelvaTo.SQLServer.Interfaces;
using VelvaTo.SQLServer.Security;
using VelvaTo.SQLServer.Utilities;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Formatting;
using System.Web.Http;
using System.Web.Http.Dispatcher;

namespace VelvaTo.SQLServer.Controllers
{
    public class WebAPIController
    {
        public ISmartApp SmartApp { get; set; }
        public IDisposable WebServer { get; set; }
        public const string _SMART_JWT_ISSUER = "SMART_JWT_ISSUER";
        public const string _SMART_JWT_AUDIENCE = "SMART_JWT_AUDIENCE";
        public const string _SMART_JWT_SECRET = "SMART_JWT_SECRET";

        public WebAPIController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
            Start();
        }

        public SmartResponse Start()
        {
            var result = new SmartResponse() { Status = HttpStatusCode.OK };
            try
            {
                var host = $"{SmartApp._apiProtocol}://*:{SmartApp._apiPort}/";
                WebServer = WebApp.Start(host,
                    appBuilder =>
                    {
                        var httpConfiguration = new HttpConfiguration();

                        SwaggerConfig.Register(httpConfiguration, SmartApp);

                        // Clearing the formatters removes XML and form-URL-encoded output, so
                        // responses are JSON whatever the Accept header asks for.
                        httpConfiguration.Formatters.Clear();
                        httpConfiguration.Formatters.Add(new JsonMediaTypeFormatter());

                        // IAssembliesResolver decides which assemblies Web API scans for
                        // controller types.
                        httpConfiguration.Services.Replace(typeof(IAssembliesResolver), new SiblingAssemblyExclusionResolver());

                        httpConfiguration.MapHttpAttributeRoutes();

                        // A path such as v2/Enum/5 maps to the Enum controller with ID 5. The ID
                        // segment may be omitted.
                        httpConfiguration.Routes.MapHttpRoute(
                            name: "DefaultApi",
                            routeTemplate: "{apiVersion}/{controller}/{ID}",
                            defaults: new { id = RouteParameter.Optional }
                        );

                        // Message handlers wrap each request in the order they are added, so the
                        // security-headers handler sits outside the logging handler.
                        httpConfiguration.MessageHandlers.Add(new SecurityHeadersHandler());
                        httpConfiguration.MessageHandlers.Add(new CustomLogHandler(SmartApp));

                        // Global filters apply to every action. The API key check uses
                        // SmartApp.xAPIKeys, and the licence check is given an empty list.
                        httpConfiguration.Filters.Add(new Filters.AuthenticationAttribute(SmartApp.xAPIKeys));
                        httpConfiguration.Filters.Add(new LicenseRequiredAttribute(new List<string>()));

                        if (string.IsNullOrWhiteSpace(JwtConfig.Issuer) ||
                            string.IsNullOrWhiteSpace(JwtConfig.Audience) ||
                            string.IsNullOrWhiteSpace(JwtConfig.Base64Secret))
                        {
                            // Without all three values, the API still starts, with no bearer
                            // authentication, and this is only logged at Info level.
                            SmartApp.Logger.Info("WebAPIController Start. JWT Configuration is missing. Please ensure that the environment variables SMART_JWT_ISSUER, SMART_JWT_AUDIENCE, and SMART_JWT_SECRET are set.");
                        }
                        else
                        {
                            // Active mode validates any bearer token on each request and sets the
                            // user. It does not itself reject requests that carry no token.
                            appBuilder.UseJwtBearerAuthentication(new JwtBearerAuthenticationOptions
                            {
                                AuthenticationMode = Microsoft.Owin.Security.AuthenticationMode.Active,
                                TokenValidationParameters = new TokenValidationParameters()
                                {
                                    ValidIssuer = JwtConfig.Issuer,
                                    ValidAudience = JwtConfig.Audience,
                                    IssuerSigningKey = JwtConfig.GetSecurityKey()
                                }
                            });
                        }

                        // Web API is registered last, so the JWT middleware, when present, runs
                        // before it in the OWIN pipeline.
                        appBuilder.UseWebApi(httpConfiguration);
                    });

                result.Data = "WebAPI running under: " + host;
            }
            catch (Exception ex)
            {
                // On failure WebServer keeps its previous value, and the exception object itself
                // is returned in Data.
                result.Status = HttpStatusCode.InternalServerError;
                result.Data = ex;
                SmartApp.Logger.Error("WebAPIController Start. Error: " + ex.Message + ". InnerException: " + (ex.InnerException != null ? ex.InnerException.Message : string.Empty) + ". StackTrace: " + ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// Always reports OK, even when no server was running.
        /// </summary>
        public SmartResponse Stop()
        {
            if (WebServer != null)
            {
                WebServer.Dispose();
            }
            return new SmartResponse() { Status = HttpStatusCode.OK };
        }

        public SmartResponse Restart()
        {
            Stop();
            return Start();
        }
    }
}
