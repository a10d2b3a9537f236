/*
 * Reports the public enums of the loaded assemblies, each as its assembly name, its type name and
 * a map of member names to values as Int64. GetEnums filters assemblies and types by name,
 * ignoring case and treating an empty filter as no filter, and wraps the list, a not-found notice
 * or an error in a SmartResponse. GetTypes keeps the scan going past assemblies whose types fail
 * to load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using Newtonsoft.Json.Linq;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;

namespace VelvaTo.Core.Controllers
{
    /// <summary>
    /// Lists the enums of the loaded assemblies.
    /// </summary>
    public static class EnumController
    {
        /// <summary>
        /// The public enums of the named loaded assembly (all when empty) with the given name (all when empty).
        /// On OK the data is a List&lt;ExternalEnum&gt;; NotFound when nothing matches.
        /// </summary>
        public static SmartResponse GetEnums(string assemblyName, string enumName)
        {
            try
            {
                // Dynamic assemblies are skipped. An enum name found in two assemblies gives two
                // entries. Enum.GetNames returns distinct names, so ToDictionary never meets a
                // duplicate key. A ulong member above Int64.MaxValue makes Convert.ToInt64 throw
                // OverflowException, which lands in the catch below.
                var enums = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic && (string.IsNullOrEmpty(assemblyName) || string.Equals(a.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase)))
                    .SelectMany(GetTypes)
                    .Where(t => t.IsEnum && (t.IsPublic || t.IsNestedPublic) && (string.IsNullOrEmpty(enumName) || string.Equals(t.Name, enumName, StringComparison.OrdinalIgnoreCase)))
                    .Select(t => new ExternalEnum
                    {
                        AssemblyName = t.Assembly.GetName().Name,
                        Name = t.Name,
                        Values = Enum.GetNames(t).ToDictionary(n => n, n => Convert.ToInt64(Enum.Parse(t, n)))
                    })
                    .ToList();

                // The NotFound body echoes both filters as given, null included, so the caller
                // sees what matched nothing.
                if (enums.Count == 0)
                    return new SmartResponse { Status = HttpStatusCode.NotFound, Data = new JObject { ["assemblyName"] = assemblyName, ["enumName"] = enumName, ["message"] = "Enum not found" } };

                return new SmartResponse { Status = HttpStatusCode.OK, Data = enums };
            }
            catch (Exception ex)
            {
                // Any failure, even one from a single enum's values, fails the whole call with 500
                // and puts the exception text in both Data and Message.
                return new SmartResponse { Status = HttpStatusCode.InternalServerError, Data = new JObject { ["message"] = ex.Message }, Message = ex.Message };
            }
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // ex.Types holds null for each type that failed to load; the types that did load
                // are still searched.
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
