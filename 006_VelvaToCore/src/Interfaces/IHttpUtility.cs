/*
 * Contract for outbound HTTP calls. Each method returns true on success. The URI, query text,
 * headers and body, and in most overloads the content type, timeout and TLS protocol, are passed
 * in. The response and error details come back through ref or out parameters. The EXECUTE
 * overloads differ in whether they return one response type or a separate error type, and in how
 * the method and body are given.
 */
using System.Collections.Generic;
using System.Net;
using VelvaTo.Core.Utilities;

namespace VelvaTo.Core.Interfaces
{
    /// <summary>
    /// HTTP calls to outside services. A call returns true on success; on failure the out values carry the error.
    /// </summary>
    public interface IHttpUtility
    {
        /// <summary>
        /// GET passes its results through ref, so callers must assign Object, ErrorType and
        /// ErrorDescription before the call.
        /// </summary>
        bool GET(string URI, string Parameters, Dictionary<string, string> Headers, ref string Object, ref string ErrorType, ref string ErrorDescription);

        bool EXECUTE<T>(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out T Object, out string ErrorType, out string ErrorDescription, string ContentType = "application/json", int TimeOut = 1200, SecurityProtocolType securityProtocolType = SecurityProtocolType.SystemDefault);

        /// <summary>
        /// This is the overload above with userAgent added ahead of ContentType. A string passed by
        /// position after the out parameters binds to ContentType above but to userAgent here.
        /// </summary>
        bool EXECUTE<T>(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out T Object, out string ErrorType, out string ErrorDescription, string userAgent = "", string ContentType = "application/json", int TimeOut = 1200, SecurityProtocolType securityProtocolType = SecurityProtocolType.SystemDefault);

        bool EXECUTE<T, U>(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out T SuccessObject, out U ErrorResponse, out string ErrorType, out string ErrorDescription, string ContentType = "application/json", int TimeOut = 1200, SecurityProtocolType securityProtocolType = SecurityProtocolType.SystemDefault);

        bool EXECUTE<T, U>(string URI, string Parameters, string Method, string Body, Dictionary<string, string> Headers, out T SuccessObject, out U ErrorResponse, out string ErrorType, out string ErrorDescription, string userAgent = "", string ContentType = "application/json", int TimeOut = 1200, SecurityProtocolType securityProtocolType = SecurityProtocolType.SystemDefault);

        /// <summary>
        /// Here the method is a CustomHttpMethod and the body is any object rather than a string,
        /// and the user agent comes as a separate name and version.
        /// </summary>
        bool EXECUTE<T>(string endpoint, string queryParams, CustomHttpMethod httpMethod, object requestObject, Dictionary<string, string> requestHeader, out T responseObject, out string httpErrorStatusCode, out string httpErrorResult, string userAgentName = "", string userAgentVersion = "", int timeout = 1200, SecurityProtocolType securityProtocol = SecurityProtocolType.SystemDefault);
    }
}
