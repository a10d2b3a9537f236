/*
 * Redacts secrets and business identifiers from text and dictionaries before they leave the
 * process as log or error data. Text is run through a fixed list of regular expressions that
 * replace key=value secrets, bearer tokens and 16-digit card-like numbers with a marker.
 * Dictionary entries whose keys match a list of field names by substring are blanked in full. The
 * message, request and dictionary helpers all build on StripSensitiveData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelvaTo.SQLite.Logging
{
	public class SentryDataFilter
	{
		/// <summary>
		/// Applied in list order, and each match is replaced whole, including the key name, so
		/// "password=abc" becomes "[REDACTED]". Patterns ending in [^\s}]+ stop at a closing brace,
		/// so that brace survives.
		/// </summary>
		private static readonly List<string> SensitivePatterns = new List<string>
		{
			"(?i)(password|passwd|pwd|pass)\\s*[:=]\\s*[^\\s]+", "(?i)(api.?key|apikey|secret|token|authorization)\\s*[:=]\\s*[^\\s]+", "(?i)(license|licensekey|license.?key)\\s*[:=]\\s*[^\\s]+", "(?i)(connection.?string)\\s*[:=]\\s*[^\\s}]+", "(?i)(x-api-key|x-auth-token)\\s*[:=]\\s*[^\\s]+", "Bearer\\s+[A-Za-z0-9\\-._~\\+\\/]+=*", "\\b\\d{4}[\\s\\-]?\\d{4}[\\s\\-]?\\d{4}[\\s\\-]?\\d{4}\\b", "(?i)(sage.?password|sage.?user|sage.?token)\\s*[:=]\\s*[^\\s]+", "(?i)(companynif|nif|vat.?number)\\s*[:=]\\s*\\d+", "(?i)(account.?number|invoice.?number|customer.?id)\\s*[:=]\\s*[^\\s}]+"
		};

		/// <summary>
		/// Matched as substrings of the normalized field name, so short entries such as "pass" or
		/// "nif" also hit longer names like "passport".
		/// </summary>
		private static readonly string[] SensitiveFieldNames = new string[]
		{
			"password", "passwd", "pwd", "pass", "secret", "apikey", "api_key", "api-key", "token", "authorization",
			"auth_token", "license", "licensekey", "license_key", "connectionstring", "connection_string", "companynif", "nif", "vatnumber", "sagepassword",
			"sagetoken", "accountnumber", "invoicenumber", "creditcard", "ccnumber", "cvv"
		};

		public static string StripSensitiveData(string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return input;
			}
			string sanitized = input;
			foreach (string sensitivePattern in SensitivePatterns)
			{
				try
				{
					// If a pattern times out, the text keeps its state from before that pattern
					// and processing moves on to the next one.
					sanitized = Regex.Replace(sanitized, sensitivePattern, "[REDACTED]", RegexOptions.IgnoreCase);
				}
				catch (RegexMatchTimeoutException)
				{
				}
			}
			return sanitized;
		}

		public static bool IsSensitiveField(string fieldName)
		{
			if (string.IsNullOrEmpty(fieldName))
			{
				return false;
			}
			// "Api-Key" normalizes to "apikey" and matches.
			string normalized = fieldName.ToLower().Replace("_", "").Replace("-", "");
			return SensitiveFieldNames.Any(s => normalized.Contains(s));
		}

		/// <summary>
		/// Builds a new dictionary and leaves the input unchanged. Only values typed exactly as
		/// Dictionary&lt;string, object&gt; are recursed into; lists and other objects are copied
		/// as they are.
		/// </summary>
		public static Dictionary<string, object> FilterDictionary(Dictionary<string, object> input)
		{
			if (input == null)
			{
				return null;
			}
			Dictionary<string, object> filtered = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> item in input)
			{
				if (IsSensitiveField(item.Key))
				{
					filtered[item.Key] = "[REDACTED]";
				}
				else if (item.Value is string text)
				{
					filtered[item.Key] = StripSensitiveData(text);
				}
				else if (item.Value is Dictionary<string, object> nested)
				{
					filtered[item.Key] = FilterDictionary(nested);
				}
				else
				{
					filtered[item.Key] = item.Value;
				}
			}
			return filtered;
		}

		public static string SanitizeExceptionMessage(string message)
		{
			if (string.IsNullOrEmpty(message))
			{
				return message;
			}
			string stripped = StripSensitiveData(message);
			// Runs after secret stripping. It replaces a Windows drive path such as
			// C:\Users\x\app.log, and because spaces are allowed, everything after the drive
			// letter up to the end of the line is replaced too.
			return Regex.Replace(stripped, "[A-Za-z]:\\\\(?:[^\\\\\\n\\r]*\\\\)*[^\\\\\\n\\r]*", "[FILE_PATH]", RegexOptions.IgnoreCase);
		}

		public static string SanitizeRequestContent(string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				return content;
			}
			return StripSensitiveData(content);
		}

		public static bool LooksSageSensitive(string text)
		{
			// Texts shorter than 50 characters are never flagged; longer ones are flagged by a
			// case-insensitive substring check.
			if (string.IsNullOrEmpty(text) || text.Length < 50)
			{
				return false;
			}
			return new string[] { "invoice", "account", "customer", "transaction", "nif", "vat" }.Any(indicator => text.IndexOf(indicator, StringComparison.OrdinalIgnoreCase) >= 0);
		}
	}
}
