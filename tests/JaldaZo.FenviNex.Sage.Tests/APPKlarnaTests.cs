/*
 * Tests the Klarna app client against a LoopbackServer that answers each request through the given
 * lambda and lists the requests it received as "METHOD path". Each test makes its own TestApp and
 * server inside using blocks, so both are disposed when the test ends, even when an assertion
 * fails.
 */
using System;
using JaldaZo.FenviNex.Sage.Machines.APPs.Klarna;
using Xunit;

namespace JaldaZo.FenviNex.Sage.Tests
{
    public class APPKlarnaTests
    {
        [Fact]
        public void RequestPayment_PostsTheOrderToTheCheckoutPath_AndReadsTheOrderItPointsTo()
        {
            // The POST reply builds order_uri from the loopback server's own scheme, host and
            // port, so the follow-up GET reaches this same server. Every other method gets the
            // completed-checkout status.
            using (var app = new TestApp())
            using (var server = new LoopbackServer(request => request.HttpMethod == "POST"
                ? (201, "{\"fraud_status\":\"ACCEPTED\",\"order_uri\":\"" + request.Url.GetLeftPart(UriPartial.Authority) + "/checkout/v3/orders/o1\"}")
                : (200, "{\"status\":\"checkout_complete\"}")))
            {
                var result = new APPKlarna(app, false).RequestPayment(server.Url, "key", "user", "receiver", false, "{}");

                // Code is expected to come from fraud_status in the POST reply and CodeDescription
                // from status in the GET reply. The request list shows that the order URI is
                // followed with exactly one GET after the POST.
                Assert.True(result.Success);
                Assert.Equal("ACCEPTED", result.Code);
                Assert.Equal("checkout_complete", result.CodeDescription);
                Assert.Equal(new[] { "POST /checkout/v3/orders", "GET /checkout/v3/orders/o1" }, server.Requests);
            }
        }

        [Fact]
        public void Release_AcceptedWithoutLocationHeader_IsASuccess()
        {
            using (var app = new TestApp())
            using (var server = new LoopbackServer(request => (202, string.Empty)))
            {
                // A 202 with an empty body and no Location header still counts as success. Exactly
                // one release-remainder POST for order o1 must be sent.
                var result = new APPKlarna(app, false).Release(server.Url, "key", "user", "receiver", false, "o1", "{}");

                Assert.True(result.Success);
                Assert.Equal("POST /ordermanagement/v1/orders/o1/release-remainder", Assert.Single(server.Requests));
            }
        }

        [Fact]
        public void GetStatusSession_ReplyWithoutFraudStatus_ReturnsTheOrder()
        {
            using (var app = new TestApp())
            using (var server = new LoopbackServer(request => (200, "{\"order_uri\":\"o1\"}")))
            {
                // The reply has an order_uri but no fraud_status, and the call still returns true.
                // It gives o1 back through orderID and leaves status null instead of failing.
                Assert.True(new APPKlarna(app, false).GetStatusSession(server.Url + "/checkout/v3/orders/o1", "user", "key", "o1", false, out var orderID, out var status));

                Assert.Equal("o1", orderID);
                Assert.Null(status);
            }
        }
    }
}
