/*
 * Tests the HTTP helper against a one-shot HttpListener on loopback. A successful POST is echoed
 * back with its method, query, user agent and JSON body. A 500 reply to /fail is reported as a
 * ProtocolError through the plain overload, the overload with a typed error body, and the async
 * form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.Utilities;
using Xunit;

namespace VelvaTo.SQLite.Tests
{
    public class HttpUtilityTests
    {
        /// <summary>
        /// This is the shape the server serializes and the client deserializes.
        /// </summary>
        public class Echo
        {
            public string Method { get; set; }
            public string Query { get; set; }
            public string Agent { get; set; }
            public string Body { get; set; }
        }

        /// <summary>
        /// Answers one request on 127.0.0.1: 500 with a message for /fail, else the request echoed as JSON.
        /// </summary>
        private static string ServeOnce(out Task served)
        {
            // A TcpListener on port 0 finds a free port, then releases it so the HttpListener can
            // bind that prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var prefix = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // The task handles exactly one request and then closes the listener. Callers wait on
            // served so the listener is closed before the test ends.
            served = Task.Run(() =>
            {
                var context = listener.GetContext();
                var request = context.Request;
                var fail = request.Url.AbsolutePath == "/fail";
                // Only the path decides between the error reply and the echo.
                var reply = fail ? "terminal busy" : JsonConvert.SerializeObject(new Echo
                {
                    Method = request.HttpMethod,
                    Query = request.Url.Query,
                    Agent = request.UserAgent,
                    Body = new StreamReader(request.InputStream).ReadToEnd()
                });
                var bytes = System.Text.Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = fail ? 500 : 200;
                // Setting the content length lets the client read the whole body.
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                listener.Close();
            });
            return prefix;
        }

        [Fact]
        public void Execute_SendsTheRequestObjectAsJsonWithTheUserAgent()
        {
            IHttpUtility http = new HTTPUtility();
            var url = ServeOnce(out var served);

            // The arguments are a query without "?", an anonymous object as the body, no extra
            // headers, the name and version for the user agent, and a 5000 ms timeout.
            var ok = http.EXECUTE(url + "pay", "id=7", CustomHttpMethod.POST, new { Amount = 5 }, new Dictionary<string, string>(),
                out Echo echo, out string errorStatus, out string errorResult, "FenviNex", "1.0", 5000, SecurityProtocolType.SystemDefault);
            served.Wait(5000);

            Assert.True(ok, errorResult);
            Assert.Equal("POST", echo.Method);
            // The query is passed as id=7 and arrives as ?id=7.
            Assert.Equal("?id=7", echo.Query);
            // The name and version are joined with a slash to form the user agent.
            Assert.Equal("FenviNex/1.0", echo.Agent);
            Assert.Equal("{\"Amount\":5}", echo.Body);
        }

        [Fact]
        public void Execute_ReportsAnErrorStatusWithTheReply()
        {
            IHttpUtility http = new HTTPUtility();
            var url = ServeOnce(out var served);

            // This overload takes the method and body as strings and ends with a content type and
            // a timeout.
            var ok = http.EXECUTE(url + "fail", "", "POST", "{}", null, out Echo echo, out string errorType, out string errorDescription, "application/json", 5000);
            served.Wait(5000);

            Assert.False(ok);
            Assert.Null(echo);
            Assert.Equal(nameof(WebExceptionStatus.ProtocolError), errorType);
            // The reply text starts the error description, which may carry more after it.
            Assert.StartsWith("terminal busy", errorDescription);
        }

        [Fact]
        public void ExecuteWithErrorType_ReportsAnErrorReplyThatIsNoJson()
        {
            IHttpUtility http = new HTTPUtility();
            var url = ServeOnce(out var served);

            // The extra out parameter gets the parsed error body. "terminal busy" is not JSON, so
            // it stays null while the call still reports failure.
            var ok = http.EXECUTE(url + "fail", "", "POST", "{}", null, out Echo echo, out Echo error, out string errorType, out string errorDescription, "application/json", 5000);
            served.Wait(5000);

            Assert.False(ok);
            Assert.Null(error);
            Assert.Equal(nameof(WebExceptionStatus.ProtocolError), errorType);

            // Each listener serves only once, so a new one is started for the async form.
            url = ServeOnce(out served);
            var result = HTTPUtility.EXECUTEAsync<Echo, Echo>(url + "fail", "", "POST", "{}", null, TimeOut: 5000).Result;
            served.Wait(5000);

            Assert.False(result.isSuccess);
            Assert.Null(result.ErrorResponse);
            Assert.Equal(nameof(WebExceptionStatus.ProtocolError), result.ErrorType);
        }
    }
}
