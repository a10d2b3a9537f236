/*
 * Checks how the SIBS terminal's Release handles refunds. With nothing in its last argument it
 * fails and sets TransactionMessage to the original-transaction-not-found text. After a successful
 * Receive of 500, the purchase's ExtraData is passed back as JSON, and the refund is expected to
 * be approved or rejected according to its amount.
 */
using JaldaZo.FenviNex.Sage.Machines.TPAs.Sibs;
using Newtonsoft.Json;
using Xunit;
using Provider = JaldaZo.FenviNex.Sage.Enums.Enums.Provider;

namespace JaldaZo.FenviNex.Sage.Tests
{
    public class TPASibsTests
    {
        [Fact]
        public void Release_WithoutAStoredPurchase_Fails()
        {
            using (var app = new TestApp())
            {
                var sibs = new TPASibs(app, false);

                // The last argument, which carries the purchase's data in the other test, is null
                // here, as are the other optional arguments.
                var refund = sibs.Release(TransactionsTests.Terminal(Provider.SibsTPA), 500, "", "", null, "FT", "A", "1", 1, null, null);

                Assert.False(refund.Success);
                Assert.Equal(Localization.Global.ErrorOriginalTransactionNotFound, sibs.TransactionMessage);
            }
        }

        /// <summary>
        /// A refund equal to the 500 purchase is expected to be approved; a refund of 1000, twice
        /// the purchase, is expected to fail.
        /// </summary>
        [Theory]
        [InlineData(500, true)]
        [InlineData(1000, false)]
        public void Release_ReportsTheTerminalsAnswer_ARejectedRefundFails(int refundAmount, bool approved)
        {
            using (var app = new TestApp())
            using (var sibs = new TPASibs(app, false))
            {
                var settings = TransactionsTests.Terminal(Provider.SibsTPA);
                var exit = false;
                Assert.True(sibs.Connection(settings));
                var purchase = sibs.Receive(settings, 500, ref exit, "", "", null, 1);
                Assert.True(purchase.Success);

                // ExtraData is serialized with Json.NET and passed as the last argument, while the
                // text arguments that the not-found test fills with "FT", "A" and "1" are left
                // empty here.
                var refund = sibs.Release(settings, refundAmount, "", "", null, "", "", "", 1, null, JsonConvert.SerializeObject(purchase.ExtraData));

                Assert.Equal(approved, refund.Success);
            }
        }
    }
}
