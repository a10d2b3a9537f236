// Stand-in for Swashbuckle.Core (not served by NuGet here): the Swagger 2.0 document model. Public
// lower-case fields carry the names the Swagger 2.0 JSON uses; unset (null) fields are left out.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Swashbuckle.Swagger
{
    public class SwaggerDocument
    {
        public readonly string swagger = "2.0";
        public Info info;
        public string host;
        public string basePath;
        public IList<string> schemes;
        public IDictionary<string, PathItem> paths;
        public IDictionary<string, Schema> definitions;
        public IDictionary<string, SecurityScheme> securityDefinitions;
        public IList<IDictionary<string, IEnumerable<string>>> security;
    }

    public class Info
    {
        public string version;
        public string title;
    }

    public class SecurityScheme
    {
        public string type;
        public string description;
        public string name;
        public string @in;
    }

    public class PathItem
    {
        public Operation get;
        public Operation put;
        public Operation post;
        public Operation delete;
        public Operation options;
        public Operation head;
        public Operation patch;
    }

    public class Operation
    {
        public IList<string> tags;
        public string summary;
        public string description;
        public string operationId;
        public IList<string> consumes;
        public IList<string> produces;
        public IList<Parameter> parameters;
        public IDictionary<string, Response> responses;
    }

    public class Response
    {
        public string description;
        public Schema schema;
    }

    public class PartialSchema
    {
        public string type;
        public string format;
        public PartialSchema items;
        public string collectionFormat;
        public object @default;
        public IList<object> @enum;
    }

    public class Parameter : PartialSchema
    {
        public string name;
        public string @in;
        public string description;
        public bool? required;
        public Schema schema;
    }

    /// <summary>
    /// This Schema has no required, title or readOnly fields, unlike Swashbuckle's Schema, so
    /// documents built with this stub never contain those Swagger 2.0 keywords.
    /// </summary>
    public class Schema
    {
        [JsonProperty("$ref")]
        public string @ref;
        public string type;
        public string format;
        public string description;
        public Schema items;
        public IDictionary<string, Schema> properties;
        public Schema additionalProperties;
        public IList<object> @enum;
    }
}
