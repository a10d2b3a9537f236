/*
 * Turns an exception into a flat key-value map for error reporting, and lets callers attach extra
 * entries to an exception before it is thrown. AddSentryContext stores values in Exception.Data.
 * ExtractContext later reads them back under custom_data, along with the exception's type and
 * message, the method, parameters, file and line of the top stack frame, and the inner exception's
 * type and message. Both methods catch their own failures rather than letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace VelvaTo.SQLite.Logging
{
	public static class SentryContextExtractor
	{
		public static Dictionary<string, object> ExtractContext(Exception exception)
		{
			Dictionary<string, object> context = new Dictionary<string, object>();
			if (exception == null)
			{
				return context;
			}
			try
			{
				context["exception_type"] = exception.GetType().Name;
				context["exception_message"] = exception.Message;
				// File and line are only filled in when debug symbols are available; otherwise
				// GetFileName returns null and those keys are skipped below.
				StackTrace stackTrace = new StackTrace(exception, fNeedFileInfo: true);
				if (stackTrace.FrameCount > 0)
				{
					// Frame 0 of an exception's trace is the frame where it was thrown, so the
					// method reported is the throw site, not the catch site.
					StackFrame frame = stackTrace.GetFrame(0);
					if (frame != null)
					{
						MethodBase method = frame.GetMethod();
						if (method != null)
						{
							// For example "OrderService.Save"; when DeclaringType is null this
							// becomes ".Save".
							context["error_method"] = string.Format("{0}.{1}", method.DeclaringType?.Name, method.Name);
							context["error_class"] = method.DeclaringType?.FullName;
							ParameterInfo[] parameters = method.GetParameters();
							if (parameters.Length != 0)
							{
								// Produces text such as "String name, Int32 count".
								string parameterList = string.Join(", ", parameters.Select(p => string.Format("{0} {1}", p.ParameterType.Name, p.Name)));
								context["error_parameters"] = parameterList;
							}
						}
						string fileName = frame.GetFileName();
						if (!string.IsNullOrEmpty(fileName))
						{
							context["error_file"] = fileName;
							int fileLineNumber = frame.GetFileLineNumber();
							if (fileLineNumber > 0)
							{
								context["error_line"] = fileLineNumber;
							}
						}
					}
				}
				if (exception.InnerException != null)
				{
					context["inner_exception_type"] = exception.InnerException.GetType().Name;
					context["inner_exception_message"] = exception.InnerException.Message;
				}
				if (exception.Data != null && exception.Data.Count > 0)
				{
					Dictionary<string, object> customData = new Dictionary<string, object>();
					foreach (object key in exception.Data.Keys)
					{
						// Each key is guarded on its own so that one failing entry does not
						// discard the rest; keys whose ToString values collide overwrite each
						// other.
						try
						{
							customData[key.ToString()] = exception.Data[key];
						}
						catch
						{
							customData[key.ToString()] = "[Unable to serialize]";
						}
					}
					context["custom_data"] = customData;
				}
			}
			catch (Exception ex)
			{
				// Entries gathered before the failure are kept and returned alongside this error
				// text.
				context["context_extraction_error"] = ex.Message;
			}
			return context;
		}

		public static Exception AddSentryContext(this Exception ex, string key, object value)
		{
			if (ex != null && !string.IsNullOrEmpty(key))
			{
				try
				{
					// A null value is stored as "[null]" so the key still shows up in custom_data.
					ex.Data[key] = value ?? "[null]";
				}
				catch
				{
				}
			}
			// Returns the same instance, so a call can be chained inside a throw statement, as in
			// throw ex.AddSentryContext("id", 5).
			return ex;
		}
	}
}
