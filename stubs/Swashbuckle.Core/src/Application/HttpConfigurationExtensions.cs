// Stand-in for Swashbuckle.Core (not served by NuGet here): adds the routes of the Swagger document
// (swagger/docs/{apiVersion}) and of its page (swagger/ui/{*assetPath}, and swagger itself, which
// leads to swagger/ui/index).
using System;
using System.Web.Http;
using System.Web.Http.Routing;

namespace Swashbuckle.Application
{
    /// <summary>
    /// Maps only Swashbuckle's default route templates: Swashbuckle also has EnableSwagger and
    /// EnableSwaggerUi overloads that take a custom route template, and this stub has none of them.
    /// </summary>
    public static class HttpConfigurationExtensions
    {
        internal const string DocsRouteTemplate = "swagger/docs/{apiVersion}";
        internal const string UiRouteTemplate = "swagger/ui/{*assetPath}";

        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, Action<SwaggerDocsConfig> configure = null)
        {
            var docsConfig = new SwaggerDocsConfig();
            configure?.Invoke(docsConfig);

            httpConfig.Routes.MapHttpRoute(
                name: "swagger_docs",
                routeTemplate: DocsRouteTemplate,
                defaults: null,
                constraints: null,
                handler: new SwaggerDocsHandler(docsConfig));

            return new SwaggerEnabledConfiguration(httpConfig, docsConfig);
        }
    }

    public class SwaggerEnabledConfiguration
    {
        private readonly HttpConfiguration _httpConfig;
        private readonly SwaggerDocsConfig _docsConfig;

        internal SwaggerEnabledConfiguration(HttpConfiguration httpConfig, SwaggerDocsConfig docsConfig)
        {
            _httpConfig = httpConfig;
            _docsConfig = docsConfig;
        }

        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure = null)
        {
            var uiConfig = new SwaggerUiConfig();
            configure?.Invoke(uiConfig);

            _httpConfig.Routes.MapHttpRoute(
                name: "swagger_ui",
                routeTemplate: HttpConfigurationExtensions.UiRouteTemplate,
                defaults: null,
                constraints: null,
                handler: new SwaggerUiHandler(_docsConfig, uiConfig));

            _httpConfig.Routes.MapHttpRoute(
                name: "swagger_ui_shortcut",
                routeTemplate: "swagger",
                defaults: null,
                constraints: null,
                handler: new RedirectHandler("swagger/ui/index"));
        }
    }
}
