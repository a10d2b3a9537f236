// Stand-in for Swashbuckle.Core (not served by NuGet here): the handlers behind the Swagger routes.
// swagger/docs/{apiVersion} answers the JSON document, swagger/ui/index a plain page that shows it,
// and swagger leads to that page.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json;

namespace Swashbuckle.Application
{
    internal class SwaggerDocsHandler : HttpMessageHandler
    {
        private readonly SwaggerDocsConfig _config;

        public SwaggerDocsHandler(SwaggerDocsConfig config)
        {
            _config = config;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var generator = new SwaggerGenerator(_config, request.GetConfiguration());
            string apiVersion = request.GetRouteData().Values["apiVersion"]?.ToString();

            try
            {
                var swaggerDoc = generator.GetSwagger(GetRootUri(request), apiVersion);
                string json = JsonConvert.SerializeObject(swaggerDoc, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    Formatting = _config.Indented ? Formatting.Indented : Formatting.None
                });
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent(json, Encoding.UTF8, "application/json")
                });
            }
            catch (UnknownApiVersion ex)
            {
                return Task.FromResult(request.CreateErrorResponse(HttpStatusCode.NotFound, ex));
            }
        }

        internal static Uri GetRootUri(HttpRequestMessage request)
        {
            string virtualPathRoot = request.GetRequestContext()?.VirtualPathRoot ?? "/";
            return new Uri(request.RequestUri.GetLeftPart(UriPartial.Authority) + "/" + virtualPathRoot.Trim('/'));
        }
    }

    internal class SwaggerUiHandler : HttpMessageHandler
    {
        private readonly SwaggerDocsConfig _docsConfig;
        private readonly SwaggerUiConfig _uiConfig;

        public SwaggerUiHandler(SwaggerDocsConfig docsConfig, SwaggerUiConfig uiConfig)
        {
            _docsConfig = docsConfig;
            _uiConfig = uiConfig;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            string assetPath = request.GetRouteData().Values["assetPath"]?.ToString();
            // Only the asset path index is answered, and every other path gets 404. Swashbuckle
            // serves all of the embedded swagger-ui files under this route, including its scripts,
            // styles and images.
            if (!string.Equals(assetPath, "index", StringComparison.OrdinalIgnoreCase))
                return Task.FromResult(request.CreateResponse(HttpStatusCode.NotFound));

            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(SwaggerUiPage.Render(_docsConfig, _uiConfig), Encoding.UTF8, "text/html")
            });
        }
    }

    internal class RedirectHandler : HttpMessageHandler
    {
        private readonly string _redirectPath;

        public RedirectHandler(string redirectPath)
        {
            _redirectPath = redirectPath;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = request.CreateResponse(HttpStatusCode.MovedPermanently);
            response.Headers.Location = new Uri(SwaggerDocsHandler.GetRootUri(request).ToString().TrimEnd('/') + "/" + _redirectPath);
            return Task.FromResult(response);
        }
    }
}
