using VelvaTo.SQLServer.Utilities;
using System;
using System.Linq;
using System.Web.Http.Description;
using Swashbuckle.Swagger;

namespace VelvaTo.SQLServer.Filters
{
    /// <summary>
    /// Swagger document filter that hides API controllers based on commercial license activation.
    /// Controllers under paths starting with "/App" or "/Auth" are always visible (core API).
    /// All other API paths are removed from the Swagger document unless a matching active
    /// license is present.
    /// </summary>
    public class LicenseDocumentFilter : IDocumentFilter
    {
        /// <summary>
        /// URL path prefixes that are always exposed in Swagger regardless of license state.
        /// </summary>
        private static readonly string[] _alwaysVisiblePrefixes = new[] { "/App", "/Auth" };

        /// <summary>
        /// Evaluates all paths in the Swagger document and removes those whose URL prefix
        /// does not correspond to an active commercial license.
        /// </summary>
        /// <param name="swaggerDoc">The Swagger document being built.</param>
        /// <param name="schemaRegistry">Schema registry (unused).</param>
        /// <param name="apiExplorer">API explorer (unused).</param>
        public void Apply(SwaggerDocument swaggerDoc, SchemaRegistry schemaRegistry, IApiExplorer apiExplorer)
        {
            // Load all currently active license settings once per generation
            var activeSettings = LicenseUtility.GetActiveWebApiLicenseSettings();

            // If any active license allows all controllers (no prefix restriction), keep everything visible
            if (activeSettings.Any(s => s.ApiEndpointPrefix == null))
            {
                return;
            }

            // Identify Swagger paths that must be removed:
            // - paths starting with always-visible prefixes are excluded from removal
            // - a path is removed when none of the active licenses matches its URL prefix
            var pathsToRemove = swaggerDoc.paths
                .Where(p =>
                {
                    // Always keep paths starting with always-visible paths
                    bool isAlwaysVisible = _alwaysVisiblePrefixes
                        .Any(prefix => p.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));

                    if (isAlwaysVisible)
                    {
                        return false;
                    }

                    // Remove path if no active license covers its prefix
                    return !activeSettings.Any(s =>
                        p.Key.StartsWith(s.ApiEndpointPrefix, StringComparison.OrdinalIgnoreCase));
                })
                .Select(p => p.Key)
                .ToList();

            // Remove hidden paths from the generated document
            foreach (var pathKey in pathsToRemove)
            {
                swaggerDoc.paths.Remove(pathKey);
            }
        }
    }
}
