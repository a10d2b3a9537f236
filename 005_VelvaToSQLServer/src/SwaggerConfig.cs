/*
 * Sets up Swagger documentation and its UI on a Web API configuration. It builds a single v2
 * document titled with the app name and declares two header-based API key schemes. It reads XML
 * comments from a file next to the assembly and applies custom operation and document filters. The
 * UI offers input for both headers.
 */
using Swashbuckle.Application;
using System;
using System.Linq;
using System.Web.Http;
using VelvaTo.SQLServer;
using VelvaTo.SQLServer.Filters;
using VelvaTo.SQLServer.Interfaces;
using System.IO;
using System.Reflection;

namespace VelvaTo.SQLServer
{
    public class SwaggerConfig
    {
        public const string _XApiKey = "x-api-key";
        public const string _Authorization = "Authorization";
        public const string _Header = "header";

        public static void Register(HttpConfiguration config, ISmartApp smartApp)
        {
            //  Important On : Edit > Properties > Build : XML documentation file

            config.EnableSwagger(c =>
                {
                    // The title falls back to an empty string when the app name is null.
                    c.SingleApiVersion("v2", smartApp._appName ?? "");
                    c.PrettyPrint();

                    c.ApiKey(_XApiKey)
                        .Description("API Key Authentication")
                        .Name(_XApiKey)
                        .In(_Header);
                    c.ApiKey(_Authorization)
                        .Description("JWT Bearer Authentication")
                        .Name(_Authorization)
                        .In(_Header);

                    c.IncludeXmlComments(GetXmlCommentsPath());
                    c.UseFullTypeNameInSchemaIds();
                    // Enums appear as their names; false turns off camel-casing of those names.
                    c.DescribeAllEnumsAsStrings(false);
                    c.OperationFilter<AddDefaultValues>();
                    c.OperationFilter<SwaggerIgnoreFilter>();
                    c.DocumentFilter<AddGlobalSecurityRequirement>();
                    c.DocumentFilter<LicenseDocumentFilter>();
                })
                .EnableSwaggerUi(c =>
                {
                    c.EnableApiKeySupport(_XApiKey, _Header);
                    c.EnableApiKeySupport(_Authorization, _Header);
                });
        }

        private static string GetXmlCommentsPath()
        {
            // The assembly name may differ from the project name, hence it is best to reference it than hardcode it
            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
            return Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath),
                assemblyName.Name + ".xml");
        }
    }
}
