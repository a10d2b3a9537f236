/*
 * Sends HTTP requests through HttpWebRequest and returns the body as text or as objects parsed
 * from JSON or XML, reporting the failures it catches through out values or a result tuple instead
 * of exceptions. Each method appends Parameters after a "?", adds the given headers and reads the
 * whole response; the EXECUTE family also sets the method, content type, timeout and an optional
 * body. Overloads without a user agent forward to their fuller counterparts with an empty one, and
 * the explicit IHttpUtility members forward to the static methods. When the app's Debug flag is
 * on, requests and errors go to its logger.
 */
using Newtonsoft.Json;
using VelvaTo.Core.Converters;
using VelvaTo.Core.Interfaces;
using VelvaTo.SQLServer.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace VelvaTo.SQLServer.Utilities
{
    public class HTTPUtility : IHttpUtility
    {
		/// <summary>
		/// Read from UnityController on each use; while it is null, the null-conditional checks
		/// skip all logging.
		/// </summary>
		public static ISmartApp SmartApp => UnityController.SmartApp;
		/// <summary>
		/// Returns true with the body in Object and empty error strings. On a WebException, Object
		/// is null, ErrorType is the WebExceptionStatus name, such as "ProtocolError" for an HTTP
		/// error status, and false is returned; other exceptions are not caught and reach the
		/// caller. No timeout is set, so HttpWebRequest's default applies.
		/// </summary>
		public static bool GET(string URI, string Parameters, Dictionary<string, string> Headers, out string Object, out string ErrorType, out string ErrorDescription)
        {
            try
            {
                // Parameters must come without a leading "?": "a=1&b=2" yields URI + "?a=1&b=2",
                // so URI is expected to carry no query string of its own.
                if (!string.IsNullOrWhiteSpace(Parameters))
                {
                    Parameters = "?" + Parameters;
                }

                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(URI + Parameters);
                // Gzip and deflate responses are unpacked before reading, so callers get plain
                // text.
                myReq.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                if (Headers != null && Headers.Any())
                    foreach(KeyValuePair<string, string> header in Headers)
                    {
                        // Restricted headers such as Content-Type or User-Agent cannot be added
                        // this way; the ArgumentException that Headers.Add throws for them is not
                        // a WebException and reaches the caller.
                        myReq.Headers.Add(header.Key, header.Value);
                    }

				// Compared with true because SmartApp?.Debug is null when no app is set.
				if (SmartApp?.Debug == true)
					SmartApp.Logger.Info($"HTTPUtility.GET. URI: {URI}. Parameters: {Parameters}. Headers: {Newtonsoft.Json.JsonConvert.SerializeObject(Headers?.Keys)}.");

                using (HttpWebResponse myResponse = (HttpWebResponse)myReq.GetResponse())
                {
                    using (System.IO.Stream resposeStream = myResponse.GetResponseStream())
                    {
                        using (System.IO.StreamReader readStream = new System.IO.StreamReader(resposeStream))
                        {
                            // The reader uses its default encoding, which is UTF-8 unless a byte
                            // order mark says otherwise.
                            Object = readStream.ReadToEnd();
                            ErrorType = string.Empty;
                            ErrorDescription = string.Empty;
                            return true;
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                Object = null;
                ErrorType = ex.Status.ToString();
                ErrorDescription = ex.Message;

                // This message, with the inner message and stack trace, is only logged; callers
                // get only ex.Message in ErrorDescription.
                string error = $"HTTPUtility.GET ErrorWebException: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : String.Empty)}. StackTrace: {ex.StackTrace}.";

				if (SmartApp?.Debug == true)
					SmartApp.Logger.Error(error);

                return false;
            }
        }

        /// <summary>
        /// Returns the live response, which the caller must dispose to release the connection, or
        /// null after a WebException, which is only logged. An HTTP error status also gives null
        /// here, because GetResponse raises it as a WebException.
        /// </summary>
        public static HttpWebResponse GETHttpWebResponse(string URI, string Parameters, Dictionary<string, string> Headers)
        {
            HttpWebResponse myResponse = null;

            try
            {
                if (!string.IsNullOrWhiteSpace(Parameters))
                {
                    Parameters = "?" + Parameters;
                }

                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(URI + Parameters);
                myReq.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                if (Headers != null && Headers.Any())
                    foreach (KeyValuePair<string, string> header in Headers)
                    {
                        myReq.Headers.Add(header.Key, header.Value);
                    }

                if (SmartApp?.Debug == true)
                    SmartApp.Logger.Info($"HTTPUtility.GET. URI: {URI}. Parameters: {Parameters}. Headers: {Newtonsoft.Json.JsonConvert.SerializeObject(Headers?.Keys)}.");

                // GetResponse throws a WebException for HTTP error statuses, timeouts and
                // connection or name-resolution failures alike.
                myResponse = (HttpWebResponse)myReq.GetResponse();
            }
            catch (WebException ex)
            {
                string error = $"HTTPUtility.GETHttpWebResponse ErrorWebException: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : String.Empty)}. StackTrace: {ex.StackTrace}.";

                if (SmartApp?.Debug == true)
                    SmartApp.Logger.Error(error);
            }

            return myResponse;
        }

        /// <summary>
        /// Forwards with an empty user agent, so no User-Agent header is set.
        /// </summary>
        public static bool EXECUTE<T>(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out T Object, out string ErrorType, out string ErrorDescription, string ContentType = "application/json", int TimeOut = 1200, SecurityProtocolType securityProtocolType = SecurityProtocolType.SystemDefault)
        {
            return EXECUTE(URI, Parameters, Method, Body, Headers, out Object, out ErrorType, out ErrorDescription, string.Empty, ContentType, TimeOut, securityProtocolType);
        }

        /// <summary>
        /// Success needs both a completed request and a non-blank body: a 204 or an empty 200
        /// returns false with ErrorType still null, which tells it apart from a transport or HTTP
        /// failure. The body is always parsed as JSON, whatever the response content type.
        /// </summary>
        public static bool EXECUTE<T>(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out T Object, out string ErrorType, out string ErrorDescription, string userAgent = "", string ContentType = "application/json", int TimeOut = 1200, SecurityProtocolType securityProtocolType = SecurityProtocolType.SystemDefault)
        {
            Object = default(T);
            ErrorType = null;
            ErrorDescription = null;
            string responseBody = null;

            try
            {
                if (!string.IsNullOrWhiteSpace(Parameters))
                {
                    Parameters = "?" + Parameters;
                }

                // ServicePointManager settings apply to the whole process, so choosing a protocol
                // here changes it for every later request in the app as well. SystemDefault leaves
                // them untouched.
                if (securityProtocolType != SecurityProtocolType.SystemDefault)
                {
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = securityProtocolType;
                }

                // Failures before the request goes out, such as a malformed URI, fall to the
                // general catch with ErrorType "Exception".
                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(URI + Parameters);
                myReq.ContentType = ContentType;
                myReq.Method = Method;
                if (!String.IsNullOrEmpty(userAgent))
                {
                    myReq.UserAgent = userAgent;
                }

                if (Headers != null && Headers.Any())
                {
                    foreach (KeyValuePair<string, string> header in Headers)
                    {
                        myReq.Headers.Add(header.Key, header.Value);
                    }
                }

                // Timeout is in milliseconds: the default of 1200 gives the server 1.2 seconds to
                // answer.
                myReq.Timeout = TimeOut;

				if (SmartApp?.Debug == true)
					SmartApp.Logger.Info($"HTTPUtility.EXECUTE. URI: {URI}. Parameters: {Parameters}. Method: {Method}. Body: {Body}." +
						$"Headers: {Newtonsoft.Json.JsonConvert.SerializeObject(Headers?.Keys)}. ContentType: {ContentType}. TimeOut: {TimeOut}. securityProtocolType: {securityProtocolType}");

                // The body is written only when it is not empty, using StreamWriter's default
                // UTF-8 without a byte order mark.
                if (!string.IsNullOrEmpty(Body))
                {
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(myReq.GetRequestStream()))
                    {
                        streamWriter.Write(Body);
                        streamWriter.Close();
                    }
                }

				// GetResponse throws a WebException for HTTP error statuses, so reaching the read
				// means the status was a success.
				using (System.IO.Stream resposeStream = myReq.GetResponse().GetResponseStream())
				{
					System.IO.StreamReader readStream = new System.IO.StreamReader(resposeStream);
					responseBody = readStream.ReadToEnd();
					readStream.Close();
				}
            }
            catch (WebException webEx)
            {
                string error = $"HTTPUtility.EXECUTE ErrorWebException: {webEx.Message}. InnerException: {(webEx.InnerException != null ? webEx.InnerException.Message : String.Empty)}. StackTrace: {webEx.StackTrace}.";

                // When the server answered, its error body comes first, followed by the composed
                // message: "{body}. {error}.".
                if (webEx.Response != null)
                {
                    using (System.IO.Stream stream = webEx.Response.GetResponseStream())
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                    {
                        ErrorDescription = reader.ReadToEnd() + ". " + error + ".";
                    }
                }

                Object = default(T);
                ErrorType = webEx.Status.ToString();
                // With no server response ErrorDescription is still null here, so it becomes ". "
                // followed by the composed message.
                if (String.IsNullOrEmpty(ErrorDescription))
                {
                    ErrorDescription = ErrorDescription + ". " + error;
                }

				if (SmartApp?.Debug == true)
					SmartApp.Logger.Error(error);

                return false;
            }
            catch (Exception ex)
            {
                string error = $"HTTPUtility.EXECUTE Error: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : String.Empty)}. StackTrace: {ex.StackTrace}.";

                Object = default(T);
                ErrorType = "Exception";
                ErrorDescription = error;

				if (SmartApp?.Debug == true)
					SmartApp.Logger.Error(error);

				return false;
            }

            // A blank body returns false with no error values set.
            if (string.IsNullOrWhiteSpace(responseBody))
            {
                return false;
            }
            else
            {
                Object = JsonConvert.DeserializeObject<T>(responseBody);
                return true;
            }
        }

        /// <summary>
        /// Forwards with an empty user agent.
        /// </summary>
        public static string EXECUTE(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out string ErrorType, out string ErrorDescription, string ContentType = "application/json", int TimeOut = 1200, SecurityProtocolType securityProtocolType = SecurityProtocolType.SystemDefault)
        {
            return EXECUTE(URI, Parameters, Method, Body, Headers, out ErrorType, out ErrorDescription, string.Empty, ContentType, TimeOut, securityProtocolType);
        }

        /// <summary>
        /// Returns the raw body text, and an empty body on success comes back as an empty string.
        /// On failure it returns null and fills ErrorType and ErrorDescription, which stay null on
        /// success, so callers should check ErrorType rather than the text alone.
        /// </summary>
        public static string EXECUTE(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out string ErrorType, out string ErrorDescription, string userAgent = "", string ContentType = "application/json", int TimeOut = 1200, SecurityProtocolType securityProtocolType = SecurityProtocolType.SystemDefault)
        {
            ErrorType = null;
            ErrorDescription = null;
            string responseBody = null;

            try
            {
                if (!string.IsNullOrWhiteSpace(Parameters))
                {
                    Parameters = "?" + Parameters;
                }

                // Changes the process-wide protocol setting, as in EXECUTE<T>.
                if (securityProtocolType != SecurityProtocolType.SystemDefault)
                {
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = securityProtocolType;
                }

                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(URI + Parameters);
                myReq.ContentType = ContentType;
                myReq.Method = Method;
                if (!String.IsNullOrEmpty(userAgent))
                {
                    myReq.UserAgent = userAgent;
                }
                if (Headers != null && Headers.Any())
                {
                    foreach (KeyValuePair<string, string> header in Headers)
                    {
                        myReq.Headers.Add(header.Key, header.Value);
                    }
                }
                // Milliseconds, as in the other overloads.
                myReq.Timeout = TimeOut;

                if (SmartApp?.Debug == true)
                    SmartApp.Logger.Info($"HTTPUtility.EXECUTE. URI: {URI}. Parameters: {Parameters}. Method: {Method}. Body: {Body}." +
                        $"Headers: {Newtonsoft.Json.JsonConvert.SerializeObject(Headers?.Keys)}. ContentType: {ContentType}. TimeOut: {TimeOut}. securityProtocolType: {securityProtocolType}");

                if (!string.IsNullOrEmpty(Body))
                {
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    {
                        using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(myReq.GetRequestStream()))
                        {
                            streamWriter.Write(Body);
                            streamWriter.Close();
                        }
                        ms.Close();
                    }
                }

                // The response sits in a using block, so the connection is released once the body
                // is read.
                using (HttpWebResponse myResponse = (HttpWebResponse)myReq.GetResponse())
                {
                    using (System.IO.Stream resposeStream = myResponse.GetResponseStream())
                    {
                        System.IO.StreamReader readStream = new System.IO.StreamReader(resposeStream);
                        responseBody = readStream.ReadToEnd();
                        readStream.Close();
                    }
                    myResponse.Close();
                }
            }
            catch (WebException webEx)
            {
                string error = $"HTTPUtility.EXECUTE ErrorWebException: {webEx.Message}. InnerException: {(webEx.InnerException != null ? webEx.InnerException.Message : String.Empty)}. StackTrace: {webEx.StackTrace}.";

                // Same error text layout as EXECUTE<T>: the server body first, then the composed
                // message.
                if (webEx.Response != null)
                {
                    using (System.IO.Stream stream = webEx.Response.GetResponseStream())
                    {
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                        {
                            ErrorDescription = reader.ReadToEnd() + ". " + error + ".";
                            reader.Close();
                        }
                        stream.Close();
                    }
                }

                // The server's error body is not returned as such; callers see it only inside
                // ErrorDescription.
                ErrorType = webEx.Status.ToString();
                if (String.IsNullOrEmpty(ErrorDescription))
                {
                    ErrorDescription = ErrorDescription + ". " + error;
                }

				if (SmartApp?.Debug == true)
					SmartApp.Logger.Error(error);
            }
            catch (Exception ex)
            {
                string error = $"HTTPUtility.EXECUTE Error: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : String.Empty)}. StackTrace: {ex.StackTrace}.";

                ErrorType = "Exception";
                ErrorDescription = error;

				if (SmartApp?.Debug == true)
					SmartApp.Logger.Error(error);
			}

            return responseBody;
        }

        /// <summary>
        /// Forwards with an empty user agent.
        /// </summary>
        public static bool EXECUTE<T, U>(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out T SuccessObject, out U ErrorResponse, out string ErrorType, out string ErrorDescription, string ContentType = "application/json", int TimeOut = 1200, SecurityProtocolType securityProtocolType = SecurityProtocolType.SystemDefault)
        {
            return EXECUTE(URI, Parameters, Method, Body, Headers, out SuccessObject, out ErrorResponse, out ErrorType, out ErrorDescription, string.Empty, ContentType, TimeOut, securityProtocolType);
        }

        /// <summary>
        /// U describes the server's error body: on an HTTP error status, ErrorResponse gets that
        /// body parsed, SuccessObject stays default and false is returned. Unlike EXECUTE&lt;T&gt;,
        /// the server's error text is not copied into ErrorDescription; it is available only
        /// through ErrorResponse.
        /// </summary>
        public static bool EXECUTE<T, U>(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out T SuccessObject, out U ErrorResponse, out string ErrorType, out string ErrorDescription, string userAgent = "", string ContentType = "application/json", int TimeOut = 1200, SecurityProtocolType securityProtocolType = SecurityProtocolType.SystemDefault)
        {
            SuccessObject = default(T);
            ErrorResponse = default(U);
            ErrorType = null;
            ErrorDescription = null;
            string responseBody = null;
			// Taken from the success response so the body can be parsed as XML or JSON to match.
			string contentType = string.Empty;

			try
            {
                if (!string.IsNullOrWhiteSpace(Parameters))
                {
                    Parameters = "?" + Parameters;
                }

                // Process-wide, as in EXECUTE<T>.
                if (securityProtocolType != SecurityProtocolType.SystemDefault)
                {
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = securityProtocolType;
                }

                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(URI + Parameters);
                myReq.ContentType = ContentType;
                myReq.Method = Method;
                if (!String.IsNullOrEmpty(userAgent))
                {
                    myReq.UserAgent = userAgent;
                }
                if (Headers != null && Headers.Any())
                {
                    foreach (KeyValuePair<string, string> header in Headers)
                    {
                        myReq.Headers.Add(header.Key, header.Value);
                    }
                }
                // Milliseconds: the default gives 1.2 seconds.
                myReq.Timeout = TimeOut;

                if(SmartApp?.Debug == true)
                    SmartApp.Logger.Info($"HTTPUtility.EXECUTE. URI: {URI}. Parameters: {Parameters}. Method: {Method}. Body: {Body}." +
                        $"Headers: {Newtonsoft.Json.JsonConvert.SerializeObject(Headers?.Keys)}. ContentType: {ContentType}. TimeOut: {TimeOut}. securityProtocolType: {securityProtocolType}");

                if (!string.IsNullOrEmpty(Body))
                {
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    {
                        using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(myReq.GetRequestStream()))
                        {
                            streamWriter.Write(Body);
                            streamWriter.Close();
                        }
                        ms.Close();
                    }
                }

                HttpWebResponse myResponse = (HttpWebResponse)myReq.GetResponse();

				using (System.IO.Stream resposeStream = myResponse.GetResponseStream())
				{
					contentType = myResponse.ContentType;

					System.IO.StreamReader readStream = new System.IO.StreamReader(resposeStream);
					responseBody = readStream.ReadToEnd();
					readStream.Close();
				}
            }
            catch (WebException webEx)
            {
                string error = $"HTTPUtility.EXECUTE ErrorWebException: {webEx.Message}. InnerException: {(webEx.InnerException != null ? webEx.InnerException.Message : String.Empty)}. StackTrace: {webEx.StackTrace}.";
                string responseError = String.Empty;
                string contentTypeError = string.Empty;

                if (webEx.Response != null)
                {
                    // The error body's own content type decides its parser, apart from the
                    // request's content type.
                    contentTypeError = webEx.Response.ContentType;

                    using (System.IO.Stream stream = webEx.Response.GetResponseStream())
                    {
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                        {
                            responseError = reader.ReadToEnd();
                            reader.Close();
                        }
                        stream.Close();
                    }

                    // ErrorDescription gets only the composed message; the body goes to
                    // ErrorResponse alone.
                    ErrorDescription = error;
                }

                SuccessObject = default(T);
                ErrorType = webEx.Status.ToString();
                if (String.IsNullOrEmpty(ErrorDescription))
                {
                    // Without a server response this yields ". " plus the composed message.
                    ErrorDescription = ErrorDescription + ". " + error;
                }
                if (SmartApp?.Debug == true)
                    SmartApp.Logger.Error(error);
                try
                {
                    // "application/xml; charset=utf-8" or "text/xml" goes to XmlConverter, while
                    // "application/json" or a missing type goes to Json.NET. Without a server
                    // response, responseError is empty and is still handed to the JSON parser.
                    if (!string.IsNullOrEmpty(contentTypeError) && contentTypeError.ToLower().Contains("xml"))
                        ErrorResponse = XmlConverter.DeserializeXml<U>(responseError);
                    else
                        ErrorResponse = JsonConvert.DeserializeObject<U>(responseError);
                }
                catch (Exception)
                {
                    // The error body is no U (plain text, an HTML page): ErrorResponse stays empty.
                }

                return false;
            }
            catch (Exception ex)
            {
                string error = $"HTTPUtility.EXECUTE Error: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : String.Empty)}. StackTrace: {ex.StackTrace}.";

                SuccessObject = default(T);
                ErrorType = "Exception";
                ErrorDescription = error;

				if (SmartApp?.Debug == true)
					SmartApp.Logger.Error(error);

				return false;
            }

            // A blank success body returns false with no error values set.
            if (string.IsNullOrWhiteSpace(responseBody))
            {
                return false;
            }
            else
            {
				if (SmartApp?.Debug == true)
					SmartApp.Logger.Info($"HTTPUtility.EXECUTE. Result: {responseBody}");

				try
				{
					if (!string.IsNullOrEmpty(contentType) && contentType.ToLower().Contains("xml"))
						SuccessObject = XmlConverter.DeserializeXml<T>(responseBody);
					else
						SuccessObject = JsonConvert.DeserializeObject<T>(responseBody);
				}
				catch (Exception ex)
				{
					// A success body that does not parse as T becomes a failure with ErrorType
					// "Exception", and SuccessObject keeps its default.
					ErrorType = "Exception";
					ErrorDescription = ex.Message;
					return false;
				}

                return true;
            }
        }

        /// <summary>
        /// Asynchronous form of EXECUTE&lt;T, U&gt;. The tuple takes the place of out parameters,
        /// which async methods cannot have, and an extra Accept value can be passed. isSuccess is
        /// true only when the body is non-blank and parses.
        /// </summary>
        public static async Task<(bool isSuccess, T SuccessObject, U ErrorResponse, string ErrorType, string ErrorDescription)> EXECUTEAsync<T, U>(
            string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers,
            string userAgent = "", string ContentType = "application/json", int TimeOut = 1200,
            SecurityProtocolType securityProtocolType = SecurityProtocolType.SystemDefault, string accept = "")
        {
            // All results start at their defaults, so each return path can hand back the same
            // variables.
            T SuccessObject = default(T);
            U ErrorResponse = default(U);
            string ErrorType = null;
            string ErrorDescription = null;
            string result = null;
            string contentType = string.Empty;

            try
            {
                if (!string.IsNullOrWhiteSpace(Parameters))
                {
                    Parameters = "?" + Parameters;
                }

                if (securityProtocolType != SecurityProtocolType.SystemDefault)
                {
                    // Process-wide, as in the synchronous overloads.
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = securityProtocolType;
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URI + Parameters);
                request.ContentType = ContentType;
                request.Method = Method;
                if (!string.IsNullOrEmpty(accept)) {
                    // Accept is a restricted header, so it must be set through this property
                    // rather than through Headers.
                    request.Accept = accept;
                }
                if (!string.IsNullOrEmpty(userAgent))
                {
                    request.UserAgent = userAgent;
                }

                if (Headers != null && Headers.Any())
                {
                    foreach (KeyValuePair<string, string> header in Headers)
                    {
                        request.Headers.Add(header.Key, header.Value);
                    }
                }

                request.Timeout = TimeOut;

                if (SmartApp?.Debug == true)
                {
                    SmartApp.Logger.Info($"HTTPUtility.EXECUTEAsync. URI: {URI}. Parameters: {Parameters}. Method: {Method}. Body: {Body}." +
                    $"Headers: {JsonConvert.SerializeObject(Headers?.Keys)}. ContentType: {ContentType}. TimeOut: {TimeOut}. securityProtocolType: {securityProtocolType}");
                }

                if (!string.IsNullOrEmpty(Body))
                {
                    // Disposing the writer closes the request stream, which has to happen before
                    // GetResponseAsync is called.
                    var stream = await request.GetRequestStreamAsync();
                    using (var writer = new System.IO.StreamWriter(stream))
                    {
                        await writer.WriteAsync(Body);
                    }
                }

                // Like GetResponse, this throws a WebException for HTTP error statuses, which the
                // first catch handles.
                var response = await request.GetResponseAsync();
                using (HttpWebResponse myResponse = (HttpWebResponse)response)
                {
                    // Store the content type from the response headers
                    contentType = myResponse.ContentType;

                    using (var stream = myResponse.GetResponseStream())
                    using (var reader = new System.IO.StreamReader(stream))
                    {
                        // The whole body is read before the response is disposed.
                        result = await reader.ReadToEndAsync();
                    }
                }
            }
            catch (WebException webEx)
            {
                string error = $"HTTPUtility.EXECUTEAsync ErrorWebException: {webEx.Message}. InnerException: {(webEx.InnerException != null ? webEx.InnerException.Message : String.Empty)}. StackTrace: {webEx.StackTrace}.";
                string responseError = string.Empty;
                string contentTypeError = string.Empty;

                if (webEx.Response != null)
                {
                    // Store the content type from the error response headers
                    contentTypeError = webEx.Response.ContentType;

                    using (var stream = webEx.Response.GetResponseStream())
                    using (var reader = new System.IO.StreamReader(stream))
                    {
                        responseError = await reader.ReadToEndAsync();
                    }

                    // As in the synchronous version, the error body goes only into ErrorResponse,
                    // not into ErrorDescription.
                    ErrorDescription = error;
                }

                SuccessObject = default(T);
                ErrorType = webEx.Status.ToString();
                if (String.IsNullOrEmpty(ErrorDescription))
                {
                    // With no server response this yields ". " plus the composed message.
                    ErrorDescription = ErrorDescription + ". " + error;
                }

                if (SmartApp?.Debug == true)
                {
                    SmartApp.Logger.Error(error);
                }

                try
                {
                    // Same content-type rule as for the success body: any type containing "xml" is
                    // parsed with XmlConverter.
                    if (!string.IsNullOrEmpty(contentTypeError) && contentTypeError.ToLower().Contains("xml"))
                    {
                        ErrorResponse = XmlConverter.DeserializeXml<U>(responseError);
                    }
                    else
                    {
                        ErrorResponse = JsonConvert.DeserializeObject<U>(responseError);
                    }
                }
                catch (Exception)
                {
                    // The error body is no U (plain text, an HTML page): ErrorResponse stays empty.
                }

                return (false, SuccessObject, ErrorResponse, ErrorType, ErrorDescription);
            }
            catch (Exception ex)
            {
                string error = $"HTTPUtility.EXECUTEAsync Error: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : String.Empty)}. StackTrace: {ex.StackTrace}.";

                SuccessObject = default(T);
                ErrorType = "Exception";
                ErrorDescription = error;
                if (SmartApp?.Debug == true)
                {
                    SmartApp.Logger.Error(error);
                }
                return (false, SuccessObject, ErrorResponse, ErrorType, ErrorDescription);
            }

            // A blank body returns false with every error value still null.
            if (string.IsNullOrWhiteSpace(result))
            {
                return (false, SuccessObject, ErrorResponse, ErrorType, ErrorDescription);
            }
            else
            {
                if (SmartApp?.Debug == true)
                {
                    SmartApp.Logger.Info($"HTTPUtility.EXECUTEAsync. Result: {result}");
                }

                try
                {
                    if (!string.IsNullOrEmpty(contentType) && contentType.ToLower().Contains("xml"))
                    {
                        SuccessObject = XmlConverter.DeserializeXml<T>(result);
                    }
                    else
                    {
                        SuccessObject = JsonConvert.DeserializeObject<T>(result);
                    }
                }
                catch (Exception ex)
                {
                    // A parse failure returns "Exception" and the parser's message, with
                    // SuccessObject still default.
                    return (false, SuccessObject, ErrorResponse, "Exception", ex.Message);
                }

                return (true, SuccessObject, ErrorResponse, ErrorType, ErrorDescription);
            }
        }

        #region IHttpUtility implementation
        // The app's HttpUtility (ISmartApp.HttpUtility) hands each call to the static methods above.

        bool IHttpUtility.GET(string URI, string Parameters, Dictionary<string, string> Headers, ref string Object, ref string ErrorType, ref string ErrorDescription)
        {
            // The interface passes ref values, which are handed on as out, so whatever the caller
            // put in them is overwritten.
            return GET(URI, Parameters, Headers, out Object, out ErrorType, out ErrorDescription);
        }

        bool IHttpUtility.EXECUTE<T>(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out T Object, out string ErrorType, out string ErrorDescription, string ContentType, int TimeOut, SecurityProtocolType securityProtocolType)
        {
            // Forwards to the static overload without a user agent.
            return EXECUTE(URI, Parameters, Method, Body, Headers, out Object, out ErrorType, out ErrorDescription, ContentType, TimeOut, securityProtocolType);
        }

        bool IHttpUtility.EXECUTE<T>(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out T Object, out string ErrorType, out string ErrorDescription, string userAgent, string ContentType, int TimeOut, SecurityProtocolType securityProtocolType)
        {
            // Forwards to the static overload with a user agent.
            return EXECUTE(URI, Parameters, Method, Body, Headers, out Object, out ErrorType, out ErrorDescription, userAgent, ContentType, TimeOut, securityProtocolType);
        }

        bool IHttpUtility.EXECUTE<T, U>(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out T SuccessObject, out U ErrorResponse, out string ErrorType, out string ErrorDescription, string ContentType, int TimeOut, SecurityProtocolType securityProtocolType)
        {
            // Forwards to the static EXECUTE<T, U> overload without a user agent.
            return EXECUTE(URI, Parameters, Method, Body, Headers, out SuccessObject, out ErrorResponse, out ErrorType, out ErrorDescription, ContentType, TimeOut, securityProtocolType);
        }

        bool IHttpUtility.EXECUTE<T, U>(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out T SuccessObject, out U ErrorResponse, out string ErrorType, out string ErrorDescription, string userAgent, string ContentType, int TimeOut, SecurityProtocolType securityProtocolType)
        {
            // Forwards to the static EXECUTE<T, U> overload with a user agent.
            return EXECUTE(URI, Parameters, Method, Body, Headers, out SuccessObject, out ErrorResponse, out ErrorType, out ErrorDescription, userAgent, ContentType, TimeOut, securityProtocolType);
        }

        /// <summary>
        /// The request object goes as the JSON body (a string as it is), and the user agent is
        /// "name/version".
        /// </summary>
        bool IHttpUtility.EXECUTE<T>(string endpoint, string queryParams, VelvaTo.Core.Utilities.CustomHttpMethod httpMethod, object requestObject, Dictionary<string, string> requestHeader, out T responseObject, out string httpErrorStatusCode, out string httpErrorResult, string userAgentName, string userAgentVersion, int timeout, SecurityProtocolType securityProtocol)
        {
            // A string requestObject goes as the body unchanged, any other object as its JSON, and
            // null as no body at all.
            string body = requestObject == null ? string.Empty : requestObject as string ?? JsonConvert.SerializeObject(requestObject);
            // Name "Client" and version "2.1" give "Client/2.1"; a version without a name gives no
            // user agent.
            string userAgent = string.IsNullOrEmpty(userAgentName) ? string.Empty : userAgentName + (string.IsNullOrEmpty(userAgentVersion) ? string.Empty : "/" + userAgentVersion);

            // The HTTP method is the enum member's name as text, the content type is fixed to
            // JSON, and the error status and body come back through the ErrorType and
            // ErrorDescription out values.
            return EXECUTE(endpoint, queryParams, httpMethod.ToString(), body, requestHeader, out responseObject, out httpErrorStatusCode, out httpErrorResult, userAgent, "application/json", timeout, securityProtocol);
        }
        #endregion
	}
}
