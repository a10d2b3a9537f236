/*
 * Checks that the SQLite host's logging handler forwards a reply that has a body but no content
 * type. The handler is chained in front of a stub that always returns two bytes.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelvaTo.SQLite.Filters;
using Xunit;

namespace VelvaTo.SQLite.Tests
{
    public class CustomLogHandlerTests
    {
        /// <summary>
        /// Answers every request with two bytes and no content type.
        /// </summary>
        private class BytesReply : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(new byte[] { 1, 2 }) });
            }
        }

        [Fact]
        public void SendAsync_PassesOnAReplyWithContentButNoContentType()
        {
            // The invoker calls the handler chain directly, so no HttpClient or server is needed.
            var invoker = new HttpMessageInvoker(new CustomLogHandler(null) { InnerHandler = new BytesReply() });

            // BytesReply answers any URL, so the path only has to look like a real route.
            var response = invoker.SendAsync(new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/v2/Framework/SyncLogs"), CancellationToken.None).Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The body bytes must reach the caller unchanged.
            Assert.Equal(new byte[] { 1, 2 }, response.Content.ReadAsByteArrayAsync().Result);
        }
    }
}
