/*
 * Removes from each Swagger operation every parameter whose action parameter carries
 * SwaggerIgnoreAttribute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Description;
using Swashbuckle.Swagger;
using VelvaTo.SQLServer.CustomAttributes;

namespace VelvaTo.SQLServer.Filters
{
    public class SwaggerIgnoreFilter : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            // Operations without parameters have nothing to remove.
            if (operation.parameters == null)
                return;

            // Find parameters with [SwaggerIgnore] attribute
            var parametersToRemove = apiDescription.ParameterDescriptions
                .Where(p => p.ParameterDescriptor?.GetCustomAttributes<SwaggerIgnoreAttribute>().Any() == true)
                .Select(p => p.Name)
                .ToList();

            // Remove parameters from operation.parameters
            foreach (var parameterName in parametersToRemove)
            {
                // The API description name is matched exactly against the Swagger parameter name.
                // Only the first match is removed, and a name with no match is skipped.
                var parameterToRemove = operation.parameters.FirstOrDefault(p => p.name == parameterName);
                if (parameterToRemove != null)
                {
                    operation.parameters.Remove(parameterToRemove);
                }
            }
        }
    }
}
