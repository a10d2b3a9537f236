/*
 * The assemblies Web API scans for controllers, without the sibling data providers: an assembly
 * that declares a controller of the same name as one of this provider's (the SQLite provider
 * beside the SQL Server one, say) is left out, so its duplicate controllers and routes are not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;

namespace VelvaTo.SQLServer.Utilities
{
    public class SiblingAssemblyExclusionResolver : DefaultAssembliesResolver
    {
        public override ICollection<Assembly> GetAssemblies()
        {
            var ownAssembly = typeof(SiblingAssemblyExclusionResolver).Assembly;
            var ownControllers = GetControllerNames(ownAssembly);

            return base.GetAssemblies()
                .Where(assembly => assembly == ownAssembly || !GetControllerNames(assembly).Overlaps(ownControllers))
                .ToList();
        }

        private static HashSet<string> GetControllerNames(Assembly assembly)
        {
            IEnumerable<Type> types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(type => type != null);
            }
            catch (Exception)
            {
                types = Enumerable.Empty<Type>();
            }

            return new HashSet<string>(types
                .Where(type => type.IsClass && type.IsVisible && !type.IsAbstract && typeof(IHttpController).IsAssignableFrom(type))
                .Select(type => type.Name));
        }
    }
}
