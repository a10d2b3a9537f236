/*
 * Marks an action parameter for SwaggerIgnoreFilter to remove from Swagger operations.
 */
using System;

namespace VelvaTo.SQLServer.CustomAttributes
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class SwaggerIgnoreAttribute : Attribute
    {
    }
}
