// Stand-in for Swashbuckle.Core (not served by NuGet here): the settings of the Swagger document
// that the project's SwaggerConfig.Register makes.
using System;
using System.Collections.Generic;
using Swashbuckle.Swagger;

namespace Swashbuckle.Application
{
    public class SwaggerDocsConfig
    {
        internal readonly InfoBuilder Info = new InfoBuilder();
        internal readonly IDictionary<string, ApiKeySchemeBuilder> ApiKeySchemes = new Dictionary<string, ApiKeySchemeBuilder>();
        internal readonly IList<string> XmlCommentsPaths = new List<string>();
        internal readonly IList<Func<IOperationFilter>> OperationFilters = new List<Func<IOperationFilter>>();
        internal readonly IList<Func<IDocumentFilter>> DocumentFilters = new List<Func<IDocumentFilter>>();
        internal bool Indented;
        internal bool FullTypeNameInSchemaIds;
        internal bool EnumsAsStrings;
        internal bool CamelCaseEnums;

        public InfoBuilder SingleApiVersion(string version, string title)
        {
            Info.Version = version;
            Info.Title = title;
            return Info;
        }

        public void PrettyPrint()
        {
            Indented = true;
        }

        public ApiKeySchemeBuilder ApiKey(string name)
        {
            var builder = new ApiKeySchemeBuilder();
            ApiKeySchemes[name] = builder;
            return builder;
        }

        public void IncludeXmlComments(string filePath)
        {
            XmlCommentsPaths.Add(filePath);
        }

        public void UseFullTypeNameInSchemaIds()
        {
            FullTypeNameInSchemaIds = true;
        }

        public void DescribeAllEnumsAsStrings(bool camelCase = false)
        {
            EnumsAsStrings = true;
            CamelCaseEnums = camelCase;
        }

        public void OperationFilter<TFilter>() where TFilter : IOperationFilter, new()
        {
            OperationFilters.Add(() => new TFilter());
        }

        public void DocumentFilter<TFilter>() where TFilter : IDocumentFilter, new()
        {
            DocumentFilters.Add(() => new TFilter());
        }
    }

    public class InfoBuilder
    {
        internal string Version;
        internal string Title;

        internal Info Build()
        {
            return new Info { version = Version, title = Title };
        }
    }

    public class ApiKeySchemeBuilder
    {
        private string _description;
        private string _name;
        private string _in;

        public ApiKeySchemeBuilder Description(string description)
        {
            _description = description;
            return this;
        }

        public ApiKeySchemeBuilder Name(string name)
        {
            _name = name;
            return this;
        }

        public ApiKeySchemeBuilder In(string apiKeyIn)
        {
            _in = apiKeyIn;
            return this;
        }

        internal SecurityScheme Build()
        {
            return new SecurityScheme { type = "apiKey", description = _description, name = _name, @in = _in };
        }
    }

    /// <summary>
    /// Only the API keys are kept here. Swashbuckle's SwaggerUiConfig also has settings for the
    /// bundled swagger-ui page, such as injected scripts and stylesheets, and this stub offers none
    /// of them.
    /// </summary>
    public class SwaggerUiConfig
    {
        internal readonly IList<KeyValuePair<string, string>> ApiKeys = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Each name and location pair only adds a key field to this stub's own page
        /// (SwaggerUiPage). In Swashbuckle, the same call configures the bundled swagger-ui.
        /// </summary>
        public void EnableApiKeySupport(string name, string apiKeyIn)
        {
            ApiKeys.Add(new KeyValuePair<string, string>(name, apiKeyIn));
        }
    }
}
