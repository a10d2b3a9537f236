/*
 * Runs a payment and then its refund through FenviNexController against a mock-terminal profile
 * saved in the test database. It expects both to succeed and both to be recorded as transactions.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;
using JaldaZo.FenviNex.Sage.Helpers;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.TPAs.Mock;
using Newtonsoft.Json.Linq;
using SmartAPI.Universal.SelfHost.Controllers.Apps.FenviNex;
using SmartAPI.Universal.SelfHost.Models;
using Xunit;

namespace JaldaZo.FenviNex.Sage.Tests
{
    public class FenviNexControllerTests
    {
        [Fact]
        public void PerformTransaction_PlusPaysAndMinusRefundsThatPayment()
        {
            using (var app = new TestApp())
            {
                // SimulatedDelayMs = 0 keeps the mock terminal from waiting, so the test runs
                // without delay.
                var profile = new MockSettingsModel() { ProfileName = "Mock", ProviderID = Enums.Enums.Provider.MockTPA, SimulatedDelayMs = 0 };
                new ProviderHelper(app).SaveProvider(profile, profile.ProfileName, false);
                // Request and Configuration are set so the action can build its
                // HttpResponseMessage without a running Web API host.
                var controller = new FenviNexController(app) { Request = new HttpRequestMessage(), Configuration = new HttpConfiguration() };

                // Plus pays 7.5 and names the profile by its generated ID.
                var pay = Result(controller.PerformTransaction(new PerformTransactionRequest() { ProfileID = profile.ID, CashFlow = PerformTransactionRequestCashFlow.Plus, TransactionAmount = 7.5 }));
                Assert.True(pay.Success, pay.Message);

                // The refund names the same profile by its name, "Mock", so ProfileID is expected
                // to accept either the ID or the name. CustomData carries the payment's ExtraData
                // as a JObject, so the refund refers to that payment.
                var refund = Result(controller.PerformTransaction(new PerformTransactionRequest() { ProfileID = "Mock", CashFlow = PerformTransactionRequestCashFlow.Minus, TransactionAmount = 7.5, CustomData = JObject.FromObject(pay.ExtraData) }));
                Assert.True(refund.Success, refund.Message);
                // One row per transaction: the payment and the refund.
                Assert.Equal(2, app.Count("UX_SD_Cashless_Transaction"));
            }
        }

        /// <summary>
        /// Asserts a 200 response and unwraps the PerformTransactionResult held in its
        /// ObjectContent. The cast fails if the action returns other content.
        /// </summary>
        private static PerformTransactionResult Result(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return (PerformTransactionResult)((ObjectContent)response.Content).Value;
        }
    }
}
