// Stand-in for Swashbuckle.Core (not served by NuGet here): builds the Swagger 2.0 document of the
// Web API from its ApiExplorer, applies the XML comments, then the operation and document filters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Http;
using System.Web.Http.Description;
using System.Xml.Linq;
using Swashbuckle.Swagger;
using Swashbuckle.Swagger.Annotations;

namespace Swashbuckle.Application
{
    internal class SwaggerGenerator
    {
        private readonly SwaggerDocsConfig _config;
        private readonly IApiExplorer _apiExplorer;
        private readonly HttpConfiguration _httpConfig;

        public SwaggerGenerator(SwaggerDocsConfig config, HttpConfiguration httpConfig)
        {
            _config = config;
            _httpConfig = httpConfig;
            _apiExplorer = httpConfig.Services.GetApiExplorer();
        }

        public SwaggerDocument GetSwagger(Uri rootUri, string apiVersion)
        {
            if (!string.Equals(apiVersion, _config.Info.Version, StringComparison.OrdinalIgnoreCase))
                throw new UnknownApiVersion(apiVersion);

            XmlComments xmlComments = _config.XmlCommentsPaths.Count > 0 ? new XmlComments(_config.XmlCommentsPaths) : null;
            // Swashbuckle builds its schema registry from the serializer settings of the API's
            // JSON formatter. This stub passes no such settings, so the schemas ignore the
            // formatter's contract resolver.
            var schemaRegistry = new SchemaRegistry(_config.FullTypeNameInSchemaIds, _config.EnumsAsStrings, _config.CamelCaseEnums, xmlComments);
            List<string> mediaTypes = _httpConfig.Formatters.SelectMany(f => f.SupportedMediaTypes).Select(m => m.MediaType).Distinct().ToList();

            var paths = new SortedDictionary<string, PathItem>(StringComparer.Ordinal);
            foreach (ApiDescription apiDescription in _apiExplorer.ApiDescriptions)
            {
                string path = "/" + StripQuery(apiDescription.RelativePath);
                if (!paths.TryGetValue(path, out PathItem pathItem))
                {
                    pathItem = new PathItem();
                    paths[path] = pathItem;
                }

                // Here the XML comment texts (summary, remarks, param, returns) are written
                // straight into the operation. Swashbuckle applies them through built-in operation
                // and schema filters instead.
                Operation operation = CreateOperation(apiDescription, path, schemaRegistry, xmlComments, mediaTypes);
                foreach (Func<IOperationFilter> filter in _config.OperationFilters)
                    filter().Apply(operation, schemaRegistry, apiDescription);

                SetOperation(pathItem, apiDescription.HttpMethod.Method, operation);
            }

            var swaggerDoc = new SwaggerDocument
            {
                info = _config.Info.Build(),
                host = rootUri.Authority,
                basePath = rootUri.AbsolutePath.TrimEnd('/').Length == 0 ? null : rootUri.AbsolutePath.TrimEnd('/'),
                schemes = new List<string> { rootUri.Scheme },
                paths = paths,
                definitions = schemaRegistry.Definitions,
                securityDefinitions = _config.ApiKeySchemes.Count == 0 ? null : _config.ApiKeySchemes.ToDictionary(k => k.Key, k => k.Value.Build())
            };

            foreach (Func<IDocumentFilter> filter in _config.DocumentFilters)
                filter().Apply(swaggerDoc, schemaRegistry, _apiExplorer);

            return swaggerDoc;
        }

        private static Operation CreateOperation(ApiDescription apiDescription, string path, SchemaRegistry schemaRegistry, XmlComments xmlComments, List<string> mediaTypes)
        {
            var actionDescriptor = apiDescription.ActionDescriptor;
            string controllerName = actionDescriptor.ControllerDescriptor.ControllerName;
            // Only the operation id is taken from SwaggerOperationAttribute. Swashbuckle's
            // attribute can also set tags and schemes.
            var swaggerOperation = actionDescriptor.GetCustomAttributes<SwaggerOperationAttribute>().FirstOrDefault();
            XElement member = xmlComments?.GetActionMember(actionDescriptor);

            var operation = new Operation
            {
                tags = new[] { controllerName },
                operationId = swaggerOperation?.OperationId ?? controllerName + "_" + actionDescriptor.ActionName,
                summary = XmlComments.Text(member, "summary") ?? NullIfEmpty(apiDescription.Documentation),
                description = XmlComments.Text(member, "remarks"),
                produces = mediaTypes,
                parameters = new List<Parameter>(),
                responses = new Dictionary<string, Response>()
            };

            foreach (ApiParameterDescription parameterDescription in apiDescription.ParameterDescriptions)
            {
                Parameter parameter = CreateParameter(parameterDescription, path, schemaRegistry);
                parameter.description = XmlComments.Text(member, "param", parameterDescription.Name) ?? NullIfEmpty(parameterDescription.Documentation);
                if (parameter.@in == "body")
                    operation.consumes = mediaTypes;
                operation.parameters.Add(parameter);
            }

            Type responseType = apiDescription.ResponseDescription?.ResponseType ?? apiDescription.ResponseDescription?.DeclaredType;
            if (responseType == typeof(void))
            {
                operation.responses["204"] = new Response { description = "No Content" };
            }
            else
            {
                bool describable = responseType != null
                    && !typeof(HttpResponseMessage).IsAssignableFrom(responseType)
                    && !typeof(System.Web.Http.IHttpActionResult).IsAssignableFrom(responseType);
                operation.responses["200"] = new Response
                {
                    description = XmlComments.Text(member, "returns") ?? "OK",
                    schema = describable ? schemaRegistry.GetOrRegister(responseType) : null
                };
            }

            if (operation.parameters.Count == 0)
                operation.parameters = null;

            return operation;
        }

        private static Parameter CreateParameter(ApiParameterDescription parameterDescription, string path, SchemaRegistry schemaRegistry)
        {
            var descriptor = parameterDescription.ParameterDescriptor;
            Type type = descriptor?.ParameterType ?? typeof(string);
            bool inPath = Regex.IsMatch(path, "\\{" + Regex.Escape(parameterDescription.Name) + "[:}?]", RegexOptions.IgnoreCase);

            var parameter = new Parameter { name = parameterDescription.Name };

            if (parameterDescription.Source == ApiParameterSource.FromBody)
            {
                parameter.@in = "body";
                parameter.required = !(descriptor?.IsOptional ?? false);
                parameter.schema = schemaRegistry.GetOrRegister(type);
                return parameter;
            }

            parameter.@in = inPath ? "path" : "query";
            parameter.required = inPath || !(descriptor?.IsOptional ?? false);
            if (descriptor != null && descriptor.IsOptional && descriptor.DefaultValue != null)
                parameter.@default = descriptor.DefaultValue;

            Schema schema = schemaRegistry.GetOrRegister(type);
            parameter.type = schema.type ?? "string";
            parameter.format = schema.format;
            parameter.@enum = schema.@enum;
            if (schema.type == "array")
            {
                parameter.items = new PartialSchema { type = schema.items?.type ?? "string", format = schema.items?.format, @enum = schema.items?.@enum };
                parameter.collectionFormat = "multi";
            }
            return parameter;
        }

        private static void SetOperation(PathItem pathItem, string httpMethod, Operation operation)
        {
            switch (httpMethod.ToLowerInvariant())
            {
                case "get": pathItem.get = operation; break;
                case "put": pathItem.put = operation; break;
                case "post": pathItem.post = operation; break;
                case "delete": pathItem.delete = operation; break;
                case "options": pathItem.options = operation; break;
                case "head": pathItem.head = operation; break;
                case "patch": pathItem.patch = operation; break;
            }
        }

        private static string StripQuery(string relativePath)
        {
            int index = relativePath.IndexOf('?');
            return index < 0 ? relativePath : relativePath.Substring(0, index);
        }

        private static string NullIfEmpty(string text)
        {
            return string.IsNullOrWhiteSpace(text) ? null : text;
        }
    }

    internal class UnknownApiVersion : Exception
    {
        public UnknownApiVersion(string apiVersion)
            : base(string.Format("Unknown API version - {0}", apiVersion))
        {
        }
    }
}
