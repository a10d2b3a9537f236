using VelvaTo.SQLite.Services;
using Sentry;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace VelvaTo.SQLite.Filters
{
    /// <summary>
    /// Filtro global de exceções da Web API que envia todas as exceções não tratadas para o Sentry
    /// </summary>
    public class SentryExceptionFilter : ExceptionFilterAttribute
    {
        /// <summary>
        /// Método chamado quando uma exceção não tratada ocorre em qualquer action da Web API
        /// </summary>
        /// <param name="context">Contexto da exceção</param>
        public override void OnException(HttpActionExecutedContext context)
        {
            if (context?.Exception != null)
            {
                var sentryService = SentryService.GetInstance();

                if (sentryService.IsInitialized)
                {
                    try
                    {
                        // Tags para organizar as exceções no Sentry
                        var tags = new Dictionary<string, object>
                        {
                            { "controller", context.ActionContext.ControllerContext.ControllerDescriptor.ControllerName },
                            { "action", context.ActionContext.ActionDescriptor.ActionName },
                            { "http_method", context.Request.Method.Method },
                            { "http_path", context.Request.RequestUri.PathAndQuery }
                        };

                        // Contexto adicional da requisição HTTP
                        var additionalContext = new Dictionary<string, object>
                        {
                            { "http_status_code", context.Response?.StatusCode },
                            { "user_agent", context.Request.Headers.UserAgent?.ToString() }
                        };

                        // Tenta extrair o request body se disponível
                        try
                        {
                            if (context.Request.Content != null)
                            {
                                var requestContent = context.Request.Content.ReadAsStringAsync().Result;
                                if (!string.IsNullOrEmpty(requestContent))
                                {
                                    additionalContext["request_body"] = requestContent;
                                }
                            }
                        }
                        catch
                        {
                            // Ignora se não conseguir ler o request content
                        }

                        // Tenta extrair parâmetros da rota se disponíveis
                        try
                        {
                            if (context.ActionContext.ControllerContext.RouteData != null)
                            {
                                var routeData = context.ActionContext.ControllerContext.RouteData;
                                if (routeData != null && routeData.Values.Count > 0)
                                {
                                    var routeParams = new Dictionary<string, object>();
                                    foreach (var kvp in routeData.Values)
                                    {
                                        routeParams[kvp.Key] = kvp.Value;
                                    }
                                    additionalContext["route_parameters"] = routeParams;
                                }
                            }
                        }
                        catch
                        {
                            // Ignora se não conseguir ler os route parameters
                        }

                        // Captura a exceção com contexto completo para o Sentry
                        sentryService.CaptureException(context.Exception, SentryLevel.Error, tags, additionalContext);
                    }
                    catch
                    {
                        // Não propaga exceções do Sentry para não atrapalhar o tratamento normal
                    }
                }
            }

            // Chama o método base para manter o comportamento original
            base.OnException(context);
        }
    }
}
