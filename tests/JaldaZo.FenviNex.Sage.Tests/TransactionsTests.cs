/*
 * Runs ProviderHelper's payments, refunds, period openings and closings and MB WAY requests end to
 * end against a fresh TestApp database per test. Each test then checks the result and the rows
 * left in the transaction, period-ticket and EntityLog tables. Terminal builds a settings profile
 * for each provider. MB WAY tests point the HTTP clients either at a closed local port or at a
 * LoopbackServer with scripted answers. The static EasyPayWebRequest.IP_ADDRESS is redirected for
 * each such test and restored in a finally block.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using JaldaZo.FenviNex.Sage.Helpers;
using JaldaZo.FenviNex.Sage.Machines.MBWay;
using JaldaZo.FenviNex.Sage.Models.MbWay;
using JaldaZo.FenviNex.Sage.Models.MbWay.Sibs;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using JaldaZo.FenviNex.Sage.Models.TPAs.Mock;
using JaldaZo.FenviNex.Sage.Models.TPAs.NewNote;
using JaldaZo.FenviNex.Sage.Models.TPAs.Petrotec;
using JaldaZo.FenviNex.Sage.Models.TPAs.Sibs;
using JaldaZo.FenviNex.Sage.Models.TPAs.Verifone;
using JaldaZo.FenviNex.Sage.Models.TPAs.VerifoneSibs;
using JaldaZo.FenviNex.Sage.Utilities;
using Newtonsoft.Json.Linq;
using Xunit;
using Provider = JaldaZo.FenviNex.Sage.Enums.Enums.Provider;
using TpaPeriodState = JaldaZo.FenviNex.Sage.Enums.Enums.TpaPeriodState;

namespace JaldaZo.FenviNex.Sage.Tests
{
    public class TransactionsTests
    {
        /// <summary>
        /// Returns settings of the provider's own model type, pointing network terminals at the
        /// loopback address. SIBS gets a fresh GUID as FrontID with terminal 1, and any provider
        /// without its own case gets the mock model with no simulated delay. ProfileName is the
        /// enum name, for example "NewNoteTPA".
        /// </summary>
        internal static TPAsSettingsModel Terminal(Provider provider)
        {
            TPAsSettingsModel settings;
            switch (provider)
            {
                case Provider.NewNoteTPA: settings = new NewNoteSettingsModel() { IpAddress = "127.0.0.1" }; break;
                case Provider.VerifoneSibsTPA: settings = new VerifoneSibsSettingsModel() { IpAddress = "127.0.0.1" }; break;
                case Provider.PetrotecTPA: settings = new PetrotecSettingsModel() { TerminalAddress = "127.0.0.1" }; break;
                case Provider.SibsTPA: settings = new SibsSettingsModel() { FrontID = Guid.NewGuid().ToString(), TerminaID = 1 }; break;
                case Provider.VerifoneTPA: settings = new VerifoneSettingsModel() { IpAddress = "127.0.0.1" }; break;
                default: settings = new MockSettingsModel() { SimulatedDelayMs = 0 }; break;
            }
            settings.ProviderID = provider;
            settings.ProfileName = provider.ToString();
            return settings;
        }

        /// <summary>
        /// Asks the system for a free loopback port and releases it at once, so nothing is
        /// listening there and a connection to it is expected to be refused.
        /// </summary>
        private static int ClosedLocalPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Pays 12.5 and then refunds 12.5 using the payment's ExtraData as the original, expecting
        /// exactly two transaction rows in ID order. Providers marked as printing must show "12.50"
        /// on both tickets of the payment and "DEVOLUCAO" on the refund's customer ticket. Every
        /// provider except MockTPA must have written at least one EntityLog row, and MockTPA must
        /// have written none.
        /// </summary>
        [Theory]
        [InlineData(Provider.MockTPA, true)]
        [InlineData(Provider.NewNoteTPA, true)]
        [InlineData(Provider.VerifoneSibsTPA, true)]
        [InlineData(Provider.PetrotecTPA, true)]
        [InlineData(Provider.SibsTPA, false)]
        [InlineData(Provider.VerifoneTPA, false)]
        public void PerformTransaction_PaysThenRefundsThePurchase_AndKeepsTheTickets(Provider provider, bool printsTickets)
        {
            using (var app = new TestApp())
            {
                var helper = new ProviderHelper(app);
                var profile = Terminal(provider);

                var pay = helper.PerformTransaction("OUT", 12.5, profile, new JObject(), null, string.Empty, false);
                Assert.True(pay.Success, pay.Message);

                // A payment without ExtraData is refunded against an empty JObject, the same input
                // the refund-without-purchase test expects to fail.
                var original = pay.ExtraData == null ? new JObject() : JObject.FromObject(pay.ExtraData);
                var refund = helper.PerformTransaction("IN", 12.5, profile, original, null, string.Empty, false);
                Assert.True(refund.Success, refund.Message);

                var rows = app.Rows("SELECT ExtraData, MerchantTicket, CustomerTicket FROM UX_SD_Cashless_Transaction ORDER BY ID").Rows.Cast<DataRow>().ToList();
                Assert.Equal(2, rows.Count);
                if (printsTickets)
                {
                    Assert.Contains("12.50", rows[0]["MerchantTicket"].ToString());
                    Assert.Contains("12.50", rows[0]["CustomerTicket"].ToString());
                    Assert.Contains("DEVOLUCAO", rows[1]["CustomerTicket"].ToString());
                }
                Assert.Equal(provider != Provider.MockTPA, app.Count("EntityLog") > 0);
            }
        }

        [Fact]
        public void PerformTransaction_RefundWithoutThePurchaseFails()
        {
            using (var app = new TestApp())
            {
                // An empty JObject as the original means there is no purchase to refund. The
                // refund must fail before any transaction row is written.
                var refund = new ProviderHelper(app).PerformTransaction("IN", 5, Terminal(Provider.NewNoteTPA), new JObject(), null, string.Empty, false);

                Assert.False(refund.Success);
                Assert.Equal(0, app.Count("UX_SD_Cashless_Transaction"));
            }
        }

        [Fact]
        public void PerformTransaction_TerminalThatDoesNotConnect_FailsWithItsMessage()
        {
            using (var app = new TestApp())
            {
                // The mock's ProviderUnavailable scenario makes the connection fail, and the
                // returned message must contain "unavailable".
                var profile = new MockSettingsModel() { ProviderID = Provider.MockTPA, SimulatedDelayMs = 0, Scenario = Enums.Enums.MockScenario.ProviderUnavailable };

                var result = new ProviderHelper(app).PerformTransaction("OUT", 5, profile, new JObject(), null, string.Empty, false);

                Assert.False(result.Success);
                Assert.Contains("unavailable", result.Message);
            }
        }

        [Theory]
        [InlineData(Provider.EasypayMbWay)]
        [InlineData(Provider.SibsMBWay)]
        public void PerformTransaction_MBWayReachesItsHttpCall_AndReportsTheFailure(Provider provider)
        {
            // Both the EasyPay base address and the profile's SIBS endpoint point at a port with
            // no listener, so each provider's HTTP call fails at connection time.
            var endpoint = "http://127.0.0.1:" + ClosedLocalPort();
            var previous = EasyPayWebRequest.IP_ADDRESS;
            EasyPayWebRequest.IP_ADDRESS = endpoint + "/";
            try
            {
                using (var app = new TestApp())
                {
                    var profile = new MBWaySettingsModel()
                    {
                        ProviderID = provider,
                        APIKey = "key",
                        AccountID = "account",
                        CustomSettings = JObject.FromObject(new Settings() { Endpoint = endpoint, EndpointAuth = "/auth", EndpointMBWay = "/mbway", EndpointMBWayCheck = "/check", TimeOut = 2000 }).ToString()
                    };
                    var customer = new JObject() { ["MobileTelephone1"] = "910000000", ["Email"] = "a@b.pt", ["OrganizationName"] = "Cliente" };

                    var result = new ProviderHelper(app).PerformTransaction("OUT", 1.5, profile, customer, null, string.Empty, false);

                    Assert.False(result.Success);
                    // Only EasypayMbWay is required to return a non-empty message; SibsMBWay may
                    // fail with an empty one.
                    Assert.True(provider != Provider.EasypayMbWay || !string.IsNullOrEmpty(result.Message));
                    var log = string.Join("\n", app.Rows("SELECT Value FROM EntityLog").Rows.Cast<DataRow>().Select(r => r["Value"].ToString()));
                    // No logged value may contain "cannot be null", the text of null-argument
                    // exceptions, so the failure must come from the HTTP call.
                    Assert.DoesNotContain("cannot be null", log);
                }
            }
            finally
            {
                EasyPayWebRequest.IP_ADDRESS = previous;
            }
        }

        /// <summary>
        /// Unlike the inline profile above, this one also sets ClientID. The endpoint passed in
        /// becomes the base address for the auth, payment and check paths.
        /// </summary>
        private static MBWaySettingsModel MBWayProfile(Provider provider, string endpoint) => new MBWaySettingsModel()
        {
            ProviderID = provider,
            APIKey = "key",
            AccountID = "account",
            CustomSettings = JObject.FromObject(new Settings() { Endpoint = endpoint, ClientID = "client", EndpointAuth = "/auth", EndpointMBWay = "/mbway", EndpointMBWayCheck = "/check", TimeOut = 2000 }).ToString()
        };

        private static readonly JObject MBWayCustomer = new JObject() { ["MobileTelephone1"] = "910000000", ["Email"] = "a@b.pt", ["OrganizationName"] = "Cliente" };

        /// <summary>
        /// The server answers POST with 201 and payment id "p1", answers GET with the theory's
        /// status and body, and answers anything else with an empty 200. For both a cancelled
        /// status and a failing 500, the payment must end after one status check and send a DELETE
        /// for "p1". The recorded requests must be exactly POST, GET, DELETE in that order.
        /// </summary>
        [Theory]
        [InlineData(200, "{\"payment_status\":\"cancelled\",\"value\":1.5}", "cancelled")]
        [InlineData(500, "status unavailable", "status unavailable")]
        public void PerformTransaction_EasyPayPaymentCancelledOrStatusFailing_EndsAtOnceAsAFailure(int statusCode, string statusBody, string message)
        {
            var previous = EasyPayWebRequest.IP_ADDRESS;
            using (var server = new LoopbackServer(request => request.HttpMethod == "POST" ? (201, "{\"id\":\"p1\"}") : request.HttpMethod == "GET" ? (statusCode, statusBody) : (200, string.Empty)))
            using (var app = new TestApp())
            {
                EasyPayWebRequest.IP_ADDRESS = server.Url + "/";
                try
                {
                    // Running on a task with a five-second wait makes a status loop that never
                    // ends fail the test instead of hanging it.
                    var payment = System.Threading.Tasks.Task.Run(() => new ProviderHelper(app).PerformTransaction("OUT", 1.5, MBWayProfile(Provider.EasypayMbWay, server.Url), MBWayCustomer, null, string.Empty, false));

                    Assert.True(payment.Wait(5000));
                    Assert.False(payment.Result.Success);
                    // The expected text is either the cancelled status or the 500 body, so the
                    // message must carry what the status call returned.
                    Assert.True(payment.Result.Message.Contains(message), payment.Result.Message);
                    Assert.Equal(new[] { "POST /", "GET /?id=p1", "DELETE /?id=p1" }, server.Requests);
                }
                finally
                {
                    EasyPayWebRequest.IP_ADDRESS = previous;
                }
            }
        }

        [Fact]
        public void PerformTransaction_SIBSStatusCheckFailing_EndsWithTheChecksError()
        {
            // "/auth" returns a transaction ID and signature with status code "000", "/auth/mbway"
            // returns the transaction ID, and every other path gets a 500. This lets the payment
            // request succeed and the status check fail.
            using (var server = new LoopbackServer(request => request.Url.AbsolutePath == "/auth"
                ? (200, "{\"transactionID\":\"t1\",\"transactionSignature\":\"s1\",\"returnStatus\":{\"statusCode\":\"000\"}}")
                : request.Url.AbsolutePath == "/auth/mbway" ? (200, "{\"transactionID\":\"t1\"}") : (500, "status unavailable")))
            using (var app = new TestApp())
            {
                var result = new ProviderHelper(app).PerformTransaction("OUT", 1.5, MBWayProfile(Provider.SibsMBWay, server.Url), MBWayCustomer, null, string.Empty, false);

                Assert.False(result.Success);
                var log = string.Join("\n", app.Rows("SELECT Value FROM EntityLog").Rows.Cast<DataRow>().Select(r => r["Value"].ToString()));
                // "ProtocolError" must be in the log and "RequestPayment FAILED" must not, so the
                // failure is attributed to the status check rather than to the payment request.
                Assert.Contains("ProtocolError", log);
                Assert.DoesNotContain("RequestPayment FAILED", log);
            }
        }

        /// <summary>
        /// Saves the profile first so PerformPeriod can find it by ID, then blocks on the task's
        /// Result. Success is expected for every case except VerifoneTPA and NoneOrFail. One
        /// period-ticket row must exist only where ticketsKept is true, so SibsTPA succeeds while
        /// keeping no ticket.
        /// </summary>
        [Theory]
        [InlineData(Provider.MockTPA, TpaPeriodState.Open, true)]
        [InlineData(Provider.MockTPA, TpaPeriodState.Close, true)]
        [InlineData(Provider.NewNoteTPA, TpaPeriodState.Close, true)]
        [InlineData(Provider.VerifoneSibsTPA, TpaPeriodState.Open, true)]
        [InlineData(Provider.PetrotecTPA, TpaPeriodState.Close, true)]
        [InlineData(Provider.SibsTPA, TpaPeriodState.Close, false)]
        [InlineData(Provider.VerifoneTPA, TpaPeriodState.Open, false)]
        [InlineData(Provider.MockTPA, TpaPeriodState.NoneOrFail, false)]
        public void PerformPeriod_OpensOrClosesTheTerminalPeriod_AndKeepsItsTickets(Provider provider, TpaPeriodState state, bool ticketsKept)
        {
            using (var app = new TestApp())
            {
                var helper = new ProviderHelper(app);
                var profile = Terminal(provider);
                helper.SaveProvider(profile, profile.ProfileName, false);

                var result = helper.PerformPeriod(state, profile.ID, false, string.Empty).Result;

                Assert.Equal(provider != Provider.VerifoneTPA && state != TpaPeriodState.NoneOrFail, result.Item1);
                Assert.Equal(ticketsKept ? 1 : 0, app.Count("UX_SD_Cashless_Period_Tickets"));
            }
        }

        [Fact]
        public void PerformPeriod_UnknownProfileFails()
        {
            using (var app = new TestApp())
            {
                // No profile has the ID "missing", and the failure message must name that ID.
                var result = new ProviderHelper(app).PerformPeriod(TpaPeriodState.Open, "missing", false, string.Empty).Result;

                Assert.False(result.Item1);
                Assert.Contains("missing", result.Item2);
            }
        }

        [Fact]
        public void AddLog_WritesTheTerminalOperationToEntityLog()
        {
            // Uses the raw SQLUtility with no T-SQL translation, so AddLog's statement must
            // already run on SQLite as written.
            using (var app = new TestApp(tSqlOnSQLite: false))
            {
                new SyncLogsUtility(app).AddLog("SP300", "NEW NOTE", "Receive", "Amount: 1250", false);

                var row = app.Rows("SELECT Entity, EntityID, Key1, Key2, Value, Status, WorkstationID FROM EntityLog").Rows.Cast<DataRow>().Single();
                // The expected row shows Key1 holding the literal text "Key1", with the third
                // argument in Key2, Status 0 and WorkstationID 1. The Select turns any int into
                // long so the integer columns compare equal to 0L and 1L, whichever integer type
                // the table returns.
                Assert.Equal(new object[] { "SP300", "NEW NOTE", "Key1", "Receive", "Amount: 1250", 0L, 1L }, row.ItemArray.Select(v => v is int i ? (long)i : v));
            }
        }

        [Fact]
        public void PrintTickets_WithoutPrinterOrPrinterMissing_ReportsTheFailure()
        {
            var noPrinter = ProviderHelper.PrintTickets(null, "ticket", "ticket");
            Assert.False(noPrinter.Item1);

            // A printer name that does not exist must fail and return a non-null second item,
            // while a null printer only has to fail.
            var missing = ProviderHelper.PrintTickets("FenviNexNoSuchPrinter", "CONTACTLESS\r\nMONTANTE: 1.00 EUR", "Talão interno {ctls_logo}");
            Assert.False(missing.Item1);
            Assert.NotNull(missing.Item2);
        }
    }
}
