/*
 * Marks every operation in the Swagger document as needing either an x-api-key or an Authorization
 * credential.
 */
using System.Collections.Generic;
using System.Web.Http.Description;
using Swashbuckle.Swagger;

namespace VelvaTo.SQLServer.Filters
{
    public class AddGlobalSecurityRequirement : IDocumentFilter
    {
        public void Apply(SwaggerDocument swaggerDoc, SchemaRegistry schemaRegistry, IApiExplorer apiExplorer)
        {
            // Each dictionary is a separate alternative, and one of them is enough. The scope
            // lists are empty because neither scheme uses OAuth scopes.
            swaggerDoc.security = new List<IDictionary<string, IEnumerable<string>>>
            {
                new Dictionary<string, IEnumerable<string>>
                {
                    { "x-api-key", new string[] { } }
                },
                new Dictionary<string, IEnumerable<string>>
                {
                    { "Authorization", new string[] { } }
                }
            };
        }
    }
}
