using System;
using System.Security.Principal;

namespace VelvaTo.SQLServer.Logging
{
    /// <summary>
    /// Configuration for Sentry error tracking and monitoring
    /// Enhanced with machine identification and Sage integration
    /// </summary>
    public class SentryConfiguration
    {
        /// <summary>
        /// Sentry DSN (Data Source Name) - REQUIRED
        /// Format: https://{YOUR-KEY}@sentry.io/{YOUR-PROJECT-ID}
        /// </summary>
        public string Dsn { get; set; }

        /// <summary>
        /// Environment name (production, staging, development)
        /// Helps group issues by environment
        /// </summary>
        public string Environment { get; set; }

        /// <summary>
        /// Application release/version (e.g., "21.4.92.30003")
        /// </summary>
        public string Release { get; set; }

        /// <summary>
        /// Project name for Sentry grouping
        /// Used to organize issues by project in Sentry dashboard
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// Sample rate for performance monitoring (0.0 to 1.0)
        /// 1.0 = 100% of transactions, 0.5 = 50%, 0.1 = 10%
        /// </summary>
        public double SampleRate { get; set; } = 1.0;

        /// <summary>
        /// Whether Sentry is enabled
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Server/client name for issue grouping (optional)
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// User ID for context tracking (optional)
        /// Set to current Windows user by Create if not provided
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Machine ID/Hostname for issue isolation
        /// Helps identify which computer reported the error
        /// </summary>
        public string MachineId { get; set; }

        /// <summary>
        /// Sage product context
        /// Tags errors by Sage product type
        /// </summary>
        public string SageProduct { get; set; }

        /// <summary>
        /// Sage company context
        /// Tags errors by Sage company
        /// </summary>
        public string SageCompanyId { get; set; }

        /// <summary>
        /// Factory method to create SentryConfiguration
        /// Automatically detects machine ID and user context
        /// </summary>
        public static SentryConfiguration Create(
            string dsn,
            string projectName,
            string environment = "production",
            string release = null,
            double sampleRate = 1.0,
            bool enabled = true,
            string serverName = null,
            string userId = null,
            string machineId = null,
            string sageProduct = null,
            string sageCompanyId = null)
        {
            return new SentryConfiguration
            {
                Dsn = dsn,
                ProjectName = projectName,
                Environment = environment,
                Release = release ?? "unknown",
                SampleRate = Math.Max(0.0, Math.Min(1.0, sampleRate)),
                Enabled = enabled,
                ServerName = serverName ?? System.Environment.MachineName,
                UserId = userId ?? GetCurrentUser(),
                MachineId = machineId ?? System.Environment.MachineName,
                SageProduct = sageProduct,
                SageCompanyId = sageCompanyId
            };
        }

        /// <summary>
        /// Get current Windows user for Sentry context
        /// </summary>
        private static string GetCurrentUser()
        {
            try
            {
                return WindowsIdentity.GetCurrent()?.Name ?? "unknown";
            }
            catch
            {
                return "unknown";
            }
        }

        /// <summary>
        /// Get a string representation of the configuration (safe for logging)
        /// </summary>
        public override string ToString()
        {
            return $"Sentry[Project={ProjectName}, Env={Environment}, Release={Release}, Enabled={Enabled}]";
        }
    }
}
