using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace VelvaTo.SQLServer.Logging
{
	public static class SentryContextExtractor
	{
		public static Dictionary<string, object> ExtractContext(Exception exception)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			if (exception == null)
			{
				return dictionary;
			}
			try
			{
				dictionary["exception_type"] = exception.GetType().Name;
				dictionary["exception_message"] = exception.Message;
				StackTrace stackTrace = new StackTrace(exception, fNeedFileInfo: true);
				if (stackTrace.FrameCount > 0)
				{
					StackFrame frame = stackTrace.GetFrame(0);
					if (frame != null)
					{
						MethodBase method = frame.GetMethod();
						if (method != null)
						{
							dictionary["error_method"] = string.Format("{0}.{1}", method.DeclaringType?.Name, method.Name);
							dictionary["error_class"] = method.DeclaringType?.FullName;
							ParameterInfo[] parameters = method.GetParameters();
							if (parameters.Length != 0)
							{
								string value = string.Join(", ", parameters.Select((ParameterInfo p) => string.Format("{0} {1}", p.ParameterType.Name, p.Name)));
								dictionary["error_parameters"] = value;
							}
						}
						string fileName = frame.GetFileName();
						if (!string.IsNullOrEmpty(fileName))
						{
							dictionary["error_file"] = fileName;
							int fileLineNumber = frame.GetFileLineNumber();
							if (fileLineNumber > 0)
							{
								dictionary["error_line"] = fileLineNumber;
							}
						}
					}
				}
				if (exception.InnerException != null)
				{
					dictionary["inner_exception_type"] = exception.InnerException.GetType().Name;
					dictionary["inner_exception_message"] = exception.InnerException.Message;
				}
				if (exception.Data != null && exception.Data.Count > 0)
				{
					Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
					foreach (object key in exception.Data.Keys)
					{
						try
						{
							dictionary2[key.ToString()] = exception.Data[key];
						}
						catch
						{
							dictionary2[key.ToString()] = "[Unable to serialize]";
						}
					}
					dictionary["custom_data"] = dictionary2;
				}
			}
			catch (Exception ex)
			{
				dictionary["context_extraction_error"] = ex.Message;
			}
			return dictionary;
		}

		public static Exception AddSentryContext(this Exception ex, string key, object value)
		{
			if (ex != null && !string.IsNullOrEmpty(key))
			{
				try
				{
					ex.Data[key] = value ?? "[null]";
				}
				catch
				{
				}
			}
			return ex;
		}
	}
}
