/*
 * Tests TPAMock on its own, with no app or database, through Connection, Receive and Release,
 * where the scenario in the settings decides each answer. Amounts are in cents, so 1250 is shown
 * on tickets as 12.50.
 */
using JaldaZo.FenviNex.Sage.Machines.TPAs.Mock;
using JaldaZo.FenviNex.Sage.Models.TPAs.Mock;
using Newtonsoft.Json;
using Xunit;
using MockScenario = JaldaZo.FenviNex.Sage.Enums.Enums.MockScenario;

namespace JaldaZo.FenviNex.Sage.Tests
{
    public class MockTerminalTests
    {
        /// <summary>
        /// Every settings object has no simulated delay. The 0.30 failure rate matters only to the
        /// RandomFailure scenario, and rows override it.
        /// </summary>
        private static MockSettingsModel Settings(MockScenario scenario, double failureRate = 0.30) =>
            new MockSettingsModel() { Scenario = scenario, SimulatedDelayMs = 0, FailureRate = failureRate };

        /// <summary>
        /// RandomFailure is pinned by its rate: at 0.0 it is always approved and at 1.0 always
        /// refused, so the test does not depend on chance. Timeout is the only scenario expected to
        /// report OutcomeUnknown.
        /// </summary>
        [Theory]
        [InlineData(MockScenario.Success, 0.3, true, false)]
        [InlineData(MockScenario.PartialRefund, 0.3, true, false)]
        [InlineData(MockScenario.RandomFailure, 0.0, true, false)]
        [InlineData(MockScenario.RandomFailure, 1.0, false, false)]
        [InlineData(MockScenario.Declined, 0.3, false, false)]
        [InlineData(MockScenario.DuplicateTransaction, 0.3, false, false)]
        [InlineData(MockScenario.CommunicationError, 0.3, false, false)]
        [InlineData(MockScenario.Timeout, 0.3, false, true)]
        public void Receive_AnswersAsTheScenarioSays(MockScenario scenario, double failureRate, bool approved, bool outcomeUnknown)
        {
            var mock = new TPAMock();
            var exit = false;

            // 1250 cents gives 1250 / 100 = 12.50 on the client ticket. The ticket must show it
            // only when approved, so a refusal gives no ticket or one without the amount.
            var result = mock.Receive(Settings(scenario, failureRate), 1250, ref exit, "", "", null, 1);

            Assert.Equal(approved, result.Success);
            Assert.Equal(outcomeUnknown, result.OutcomeUnknown);
            Assert.Equal(approved, (mock.ClientTicket ?? "").Contains("12.50"));
        }

        [Fact]
        public void Connection_FailsWhenTheProviderIsUnavailable()
        {
            var mock = new TPAMock();

            // Only ProviderUnavailable makes Connection fail; Success connects.
            Assert.False(mock.Connection(Settings(MockScenario.ProviderUnavailable)));
            Assert.True(mock.Connection(Settings(MockScenario.Success)));
        }

        /// <summary>
        /// The purchase is always 1250. A full refund of 1250 passes under Success, and a partial
        /// refund of 500 passes only under PartialRefund. Even then, 1300 is refused because it
        /// exceeds the purchase.
        /// </summary>
        [Theory]
        [InlineData(MockScenario.Success, 1250, true)]
        [InlineData(MockScenario.Success, 500, false)]
        [InlineData(MockScenario.PartialRefund, 500, true)]
        [InlineData(MockScenario.PartialRefund, 1300, false)]
        public void Release_RefundsThePurchaseItIsGiven_PartlyOnlyWhenTheScenarioAllows(MockScenario scenario, int refundAmount, bool approved)
        {
            var mock = new TPAMock();
            var exit = false;
            // The purchase is always made under Success, so the Release scenario alone decides the
            // refund.
            var purchase = mock.Receive(Settings(MockScenario.Success), 1250, ref exit, "", "", null, 1);

            // The purchase's ExtraData is handed to Release as JSON, the same form in which a
            // caller stores it.
            var refund = mock.Release(Settings(scenario), refundAmount, "", "", null, "", "", "", 1, null, JsonConvert.SerializeObject(purchase.ExtraData));

            Assert.Equal(approved, refund.Success);
            // An approved refund's merchant ticket must name the original purchase's
            // TransactionId. This also requires the purchase's ExtraData to be a MockTransaction.
            Assert.Equal(approved, (mock.MerchantTicket ?? "").Contains(((MockTransaction)purchase.ExtraData).TransactionId));
        }

        /// <summary>
        /// Both a null purchase and an empty JSON object lack the original transaction, and both
        /// must fail with the not-found message.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("{}")]
        public void Release_WithoutThePurchaseFails(string originalPurchaseResult)
        {
            var refund = new TPAMock().Release(Settings(MockScenario.Success), 100, "", "", null, "", "", "", 1, null, originalPurchaseResult);

            Assert.False(refund.Success);
            Assert.Equal(Localization.Global.ErrorOriginalTransactionNotFound, refund.Message);
        }
    }
}
