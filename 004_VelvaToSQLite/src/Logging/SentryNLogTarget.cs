/*
 * An NLog target, registered under the name "Sentry", that forwards log events to the shared
 * SentryService instance. Events at or above MinimumSentryLevel (Error by default) become Sentry
 * events. With an exception attached they go through CaptureException together with the extracted
 * exception context; otherwise they go through CaptureMessage. Lower events from Debug upward
 * become breadcrumbs when CaptureBreadcrumbs is on, and Trace events are dropped. Nothing is sent
 * until SentryService reports it is initialized, and in both paths event properties with
 * sensitive-looking names are left out.
 */
using System;
using System.Collections.Generic;
using NLog;
using NLog.Targets;
using VelvaTo.SQLite.Services;
using Sentry;

namespace VelvaTo.SQLite.Logging
{
	[Target("Sentry")]
	public class SentryNLogTarget : TargetWithLayout
	{
		public LogLevel MinimumSentryLevel { get; set; } = LogLevel.Error;

		public bool CaptureBreadcrumbs { get; set; } = true;

		protected override void Write(LogEventInfo logEvent)
		{
			if (logEvent == null)
			{
				return;
			}
			SentryService sentryService = SentryService.GetInstance();
			// Checked on every write, so events logged before initialization are dropped, not
			// queued.
			if (!sentryService.IsInitialized)
			{
				return;
			}
			// With MinimumSentryLevel set to Warn, a Warn event is captured as an event, while an
			// Info event becomes a breadcrumb.
			if (logEvent.Level >= MinimumSentryLevel)
			{
				CaptureToSentry(logEvent, sentryService);
			}
			else if (CaptureBreadcrumbs && logEvent.Level >= LogLevel.Debug)
			{
				CaptureBreadcrumb(logEvent, sentryService);
			}
		}

		private void CaptureToSentry(LogEventInfo logEvent, SentryService sentryService)
		{
			try
			{
				SentryLevel sentryLevel = MapLogLevelToSentryLevel(logEvent.Level);
				Dictionary<string, object> tags = new Dictionary<string, object>
				{
					["logger_name"] = logEvent.LoggerName,
					["log_level"] = logEvent.Level.ToString()
				};
				if (logEvent.Properties != null && logEvent.Properties.Count > 0)
				{
					foreach (KeyValuePair<object, object> objectProperty in logEvent.Properties)
					{
						string propertyName = objectProperty.Key.ToString();
						if (!SentryDataFilter.IsSensitiveField(propertyName))
						{
							// Property values are passed as objects, not strings; only null is
							// replaced, by the text "null".
							tags[propertyName] = objectProperty.Value ?? "null";
						}
					}
				}
				Dictionary<string, object> extra = new Dictionary<string, object>
				{
					["log_message"] = logEvent.FormattedMessage,
					["logger_name"] = logEvent.LoggerName,
					["timestamp"] = logEvent.TimeStamp
				};
				if (logEvent.Exception != null)
				{
					if (!string.IsNullOrEmpty(logEvent.Exception.Message))
					{
						extra["exception_message"] = logEvent.Exception.Message;
					}
					// The extractor also writes exception_message, so on any key collision its
					// values win over those set above.
					foreach (KeyValuePair<string, object> item in SentryContextExtractor.ExtractContext(logEvent.Exception))
					{
						extra[item.Key] = item.Value;
					}
					sentryService.CaptureException(logEvent.Exception, sentryLevel, tags, extra);
				}
				else
				{
					// This path passes no extra dictionary, so log_message and timestamp reach
					// Sentry only with exceptions.
					sentryService.CaptureMessage(logEvent.FormattedMessage, sentryLevel, tags);
				}
			}
			catch (Exception ex)
			{
				// Failures are written to NLog rather than thrown out of Write.
				LogManager.GetCurrentClassLogger().Error($"Error sending log to Sentry: {ex.Message}");
			}
		}

		private void CaptureBreadcrumb(LogEventInfo logEvent, SentryService sentryService)
		{
			try
			{
				Dictionary<string, object> data = new Dictionary<string, object>
				{
					["logger"] = logEvent.LoggerName,
					["level"] = logEvent.Level.ToString()
				};
				if (logEvent.Properties != null && logEvent.Properties.Count > 0)
				{
					foreach (KeyValuePair<object, object> objectProperty in logEvent.Properties)
					{
						string propertyName = objectProperty.Key.ToString();
						if (!SentryDataFilter.IsSensitiveField(propertyName))
						{
							data[propertyName] = objectProperty.Value ?? "null";
						}
					}
				}
				SentryLevel level = MapLogLevelToSentryLevel(logEvent.Level);
				// A null logger name is filed under the "general" category.
				sentryService.AddBreadcrumb(logEvent.FormattedMessage, logEvent.LoggerName ?? "general", data, level);
			}
			catch (Exception ex)
			{
				LogManager.GetCurrentClassLogger().Warn($"Error adding breadcrumb to Sentry: {ex.Message}");
			}
		}

		/// <summary>
		/// Trace and Debug both map to Debug, and any other level, such as Off, falls through to
		/// Info.
		/// </summary>
		private SentryLevel MapLogLevelToSentryLevel(LogLevel nlogLevel)
		{
			if (nlogLevel == LogLevel.Fatal)
			{
				return SentryLevel.Fatal;
			}
			if (nlogLevel == LogLevel.Error)
			{
				return SentryLevel.Error;
			}
			if (nlogLevel == LogLevel.Warn)
			{
				return SentryLevel.Warning;
			}
			if (nlogLevel == LogLevel.Info)
			{
				return SentryLevel.Info;
			}
			if (nlogLevel == LogLevel.Debug)
			{
				return SentryLevel.Debug;
			}
			if (nlogLevel == LogLevel.Trace)
			{
				return SentryLevel.Debug;
			}
			return SentryLevel.Info;
		}
	}
}
