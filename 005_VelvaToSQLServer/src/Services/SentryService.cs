/*
 * Wraps the Sentry SDK in one process-wide instance that other code, such as the NLog target,
 * calls for events, messages, breadcrumbs and context. Initialize must run first. Until it
 * succeeds with an enabled configuration and a DSN, IsInitialized is false and each capture,
 * context and flush method returns without doing anything. Outgoing data is sanitized in two
 * places: the capture methods filter what they add to the scope, and a BeforeSend hook cleans the
 * exception messages of every event. Failures are swallowed throughout, so reporting never throws
 * into the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Sentry;
using VelvaTo.SQLServer.Logging;

namespace VelvaTo.SQLServer.Services
{
    /// <summary>
    /// Sentry error tracking and monitoring service
    /// Singleton pattern for application-wide access
    /// </summary>
    public class SentryService : IDisposable
    {
        #region Fields

        /// <summary>
        /// Created lazily by GetInstance and never replaced, even after Dispose.
        /// </summary>
        private static SentryService _instance;
        /// <summary>
        /// Guards both instance creation and Initialize, so two threads cannot initialize at the
        /// same time.
        /// </summary>
        private static readonly object _lockObject = new object();
        private SentryConfiguration _config;
        /// <summary>
        /// The handle returned by SentrySdk.Init; disposing it shuts the SDK down.
        /// </summary>
        private IDisposable _sentrySDK;
        private bool _isInitialized = false;

        #endregion

        #region Properties

        /// <summary>
        /// Get the configuration used for Sentry
        /// </summary>
        public SentryConfiguration Config => _config;

        /// <summary>
        /// Check if Sentry is initialized and active
        /// </summary>
        public bool IsInitialized => _isInitialized && (_config?.Enabled ?? false);

        #endregion

        #region Singleton Pattern

        /// <summary>
        /// Get singleton instance of SentryService
        /// </summary>
        public static SentryService GetInstance()
        {
            // Checked once outside the lock so the common path skips locking, and again inside it
            // so two racing threads create only one instance.
            if (_instance == null)
            {
                lock (_lockObject)
                {
                    if (_instance == null)
                    {
                        _instance = new SentryService();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// Initialize Sentry with configuration
        /// Must be called once at application startup
        /// </summary>
        public void Initialize(SentryConfiguration config)
        {
            lock (_lockObject)
            {
                // A second call after success is ignored, but a call that left the service
                // disabled can be repeated with a new configuration.
                if (_isInitialized)
                    return;

                _config = config ?? throw new ArgumentNullException(nameof(config));

                // A disabled or DSN-less configuration is still stored in _config, so Config
                // reports it even though nothing is sent.
                if (!_config.Enabled || string.IsNullOrEmpty(_config.Dsn))
                {
                    _isInitialized = false;
                    return;
                }

                try
                {
                    // IsGlobalModeEnabled gives all threads one shared scope, so the tags set
                    // below apply to events from any thread. SampleRate feeds TracesSampleRate,
                    // which governs tracing, not error events.
                    var options = new SentryOptions
                    {
                        Dsn = _config.Dsn,
                        Environment = _config.Environment,
                        Release = _config.Release,
                        TracesSampleRate = (float)_config.SampleRate,
                        ServerName = _config.ServerName,
                        Debug = false,
                        DiagnosticLevel = Sentry.SentryLevel.Warning,
                        AutoSessionTracking = true,
                        IsGlobalModeEnabled = true
                    };

                    // Use BeforeSend callback to filter/sanitize events
                    options.SetBeforeSend((sentryEvent, hint) =>
                    {
                        // Set in the SDK options, so it runs on events from every capture path
                        // just before sending.
                        return FilterEvent(sentryEvent);
                    });

                    // _isInitialized is set only after Init returns; if Init throws, the catch
                    // below keeps the flag false.
                    _sentrySDK = SentrySdk.Init(options);
                    _isInitialized = true;

                    // Set user context to identify errors by machine and project
                    SentrySdk.ConfigureScope(scope =>
                    {
                        // Missing values get placeholder text, so every event carries these tags.
                        scope.SetTag("project_name", _config.ProjectName ?? "unknown");
                        scope.SetTag("machine_id", _config.MachineId ?? "unknown");
                        scope.SetTag("sage_product", _config.SageProduct ?? "N/A");
                        scope.SetTag("sage_company_id", _config.SageCompanyId ?? "N/A");
                        scope.SetTag("environment", _config.Environment ?? "unknown");
                        if (!string.IsNullOrEmpty(_config.UserId))
                        {
                            scope.User = new SentryUser
                            {
                                Id = _config.UserId,
                                IpAddress = "{{auto}}"
                            };
                        }
                    });
                }
                catch (Exception)
                {
                    // Silently fail initialization - app continues without Sentry
                    _isInitialized = false;
                }
            }
        }

        #endregion

        #region Event Filtering & Sanitization

        /// <summary>
        /// Filter and sanitize Sentry events before sending
        /// Removes sensitive data from exception messages
        /// </summary>
        private SentryEvent FilterEvent(SentryEvent sentryEvent)
        {
            if (sentryEvent == null)
                return null;

            // Sanitize exception messages
            if (sentryEvent.SentryExceptions != null)
            {
                // Only exception values are cleaned here; plain messages are cleaned in
                // CaptureMessage, and tags, extras and breadcrumbs go as the capture methods set
                // them.
                foreach (var sentryException in sentryEvent.SentryExceptions)
                {
                    if (!string.IsNullOrEmpty(sentryException.Value))
                    {
                        sentryException.Value = SentryDataFilter.SanitizeExceptionMessage(sentryException.Value);
                    }
                }
            }

            return sentryEvent;
        }

        #endregion

        #region Error Capture Methods

        /// <summary>
        /// Capture an exception and send to Sentry
        /// </summary>
        public void CaptureException(Exception ex, Sentry.SentryLevel level = Sentry.SentryLevel.Error,
            Dictionary<string, object> tags = null, Dictionary<string, object> extra = null)
        {
            // Returns silently for a null exception or before initialization.
            if (!IsInitialized || ex == null)
                return;

            try
            {
                SentrySdk.CaptureException(ex, scope =>
                {
                    if (scope == null)
                        return;

                    // The level, tags and extras apply only to this event, because the callback
                    // configures a scope local to this capture.
                    scope.Level = level;

                    // Add context tags
                    if (tags != null)
                    {
                        foreach (var tag in tags)
                        {
                            scope.SetTag(tag.Key, tag.Value?.ToString());
                        }
                    }

                    // Add extra information with filtering
                    if (extra != null)
                    {
                        // FilterDictionary builds a new map, so the caller's dictionary is never
                        // changed; sensitive keys become "[REDACTED]" and string values are
                        // stripped.
                        var filteredExtra = SentryDataFilter.FilterDictionary(
                            new Dictionary<string, object>(extra)
                        );
                        foreach (var extra_item in filteredExtra)
                        {
                            scope.SetExtra(extra_item.Key, extra_item.Value);
                        }
                    }
                });
            }
            catch
            {
                // Silently fail - don't crash application due to logging error
            }
        }

        /// <summary>
        /// Capture a message and send to Sentry
        /// </summary>
        public void CaptureMessage(string message, Sentry.SentryLevel level = Sentry.SentryLevel.Info,
            Dictionary<string, object> tags = null)
        {
            // Empty messages are dropped as well.
            if (!IsInitialized || string.IsNullOrEmpty(message))
                return;

            try
            {
                // Sanitize message before sending
                var sanitizedMessage = SentryDataFilter.SanitizeExceptionMessage(message);

                // SanitizeExceptionMessage strips drive-letter paths as well as secrets from plain
                // messages. The level goes as the last argument, after the scope callback.
                SentrySdk.CaptureMessage(sanitizedMessage, scope =>
                {
                    if (scope == null)
                        return;

                    if (tags != null)
                    {
                        foreach (var tag in tags)
                        {
                            scope.SetTag(tag.Key, tag.Value?.ToString());
                        }
                    }
                }, level);
            }
            catch
            {
                // Silently fail
            }
        }

        /// <summary>
        /// Add breadcrumb for tracking user actions
        /// Useful for correlating events before crashes
        /// Automatically filters sensitive data
        /// </summary>
        public void AddBreadcrumb(string message, string category = "default",
            Dictionary<string, object> data = null, Sentry.SentryLevel level = Sentry.SentryLevel.Info)
        {
            // The SDK keeps breadcrumbs and sends them with the next event, not on their own.
            if (!IsInitialized)
                return;

            try
            {
                // Sanitize breadcrumb message
                var sanitizedMessage = SentryDataFilter.SanitizeExceptionMessage(message);

                // Convert Dictionary<string, object> to Dictionary<string, string>
                var stringData = data != null ? ConvertDictionaryToStringDictionary(data) : null;

                // Convert Sentry.SentryLevel to Sentry.BreadcrumbLevel
                var breadcrumbLevel = ConvertSentryLevelToBreadcrumbLevel(level);

                // Only the message passes through the filter; data values become their ToString
                // text without key checks, which is why the NLog target drops sensitive keys
                // before calling.
                SentrySdk.AddBreadcrumb(sanitizedMessage, category, data: stringData, level: breadcrumbLevel);
            }
            catch
            {
                // Silently fail
            }
        }

        /// <summary>
        /// Set custom context for grouping related errors
        /// </summary>
        public void SetContext(string key, Dictionary<string, object> context)
        {
            // Values are filtered and then turned into strings; a later call with the same key
            // replaces that context on the shared scope.
            if (!IsInitialized || string.IsNullOrEmpty(key) || context == null)
                return;

            try
            {
                // Filter context data
                var filteredContext = SentryDataFilter.FilterDictionary(new Dictionary<string, object>(context));

                // Convert Dictionary<string, object> to Dictionary<string, string>
                var stringDict = ConvertDictionaryToStringDictionary(filteredContext);

                SentrySdk.ConfigureScope(scope =>
                {
                    if (scope != null)
                        scope.Contexts[key] = stringDict;
                });
            }
            catch
            {
                // Silently fail
            }
        }

        /// <summary>
        /// Flush pending events to Sentry
        /// Should be called on application exit
        /// </summary>
        public void Flush(TimeSpan? timeout = null)
        {
            if (!IsInitialized)
                return;

            try
            {
                // Blocks the calling thread for up to the timeout, two seconds by default, while
                // queued events are sent.
                SentrySdk.FlushAsync(timeout ?? TimeSpan.FromSeconds(2)).GetAwaiter().GetResult();
            }
            catch
            {
                // Silently fail
            }
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Convert Dictionary of objects to Dictionary of strings
        /// </summary>
        private Dictionary<string, string> ConvertDictionaryToStringDictionary(Dictionary<string, object> dict)
        {
            var stringDict = new Dictionary<string, string>();

            if (dict == null)
                return stringDict;

            foreach (var kvp in dict)
            {
                // Null values stay null rather than becoming text.
                stringDict[kvp.Key] = kvp.Value?.ToString();
            }

            return stringDict;
        }

        /// <summary>
        /// Convert Sentry.SentryLevel to Sentry.BreadcrumbLevel
        /// </summary>
        private Sentry.BreadcrumbLevel ConvertSentryLevelToBreadcrumbLevel(Sentry.SentryLevel level)
        {
            // Fatal is shown as an Error breadcrumb, and any level not listed becomes Info.
            switch (level)
            {
                case Sentry.SentryLevel.Error:
                case Sentry.SentryLevel.Fatal:
                    return Sentry.BreadcrumbLevel.Error;
                case Sentry.SentryLevel.Warning:
                    return Sentry.BreadcrumbLevel.Warning;
                case Sentry.SentryLevel.Info:
                    return Sentry.BreadcrumbLevel.Info;
                case Sentry.SentryLevel.Debug:
                    return Sentry.BreadcrumbLevel.Debug;
                default:
                    return Sentry.BreadcrumbLevel.Info;
            }
        }

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Flushes before disposing the SDK handle so queued events are sent first. Afterwards
        /// IsInitialized is false, and since the instance remains, Initialize can run on it again.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Flush();
                _sentrySDK?.Dispose();
                _isInitialized = false;
            }
            catch
            {
                // Silently fail
            }
        }

        #endregion
    }
}
