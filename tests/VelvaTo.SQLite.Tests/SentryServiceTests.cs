/*
 * Checks that tags passed with one capture stay on that event and are not carried to the next. The
 * SentryService singleton is started with a DSN that points at a closed loopback port. A scope
 * event processor records each event and returns null, which drops it, so nothing leaves the
 * process. Three captures are then made in turn and compared by their tags.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Sentry;
using VelvaTo.SQLite.Logging;
using VelvaTo.SQLite.Services;
using Xunit;

namespace VelvaTo.SQLite.Tests
{
    public class SentryServiceTests
    {
        [Fact]
        public void CaptureExceptionAndMessage_KeepTheirTagsToTheirOwnEvent()
        {
            // A DSN on a closed loopback port; the events themselves are kept here and dropped before sending.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port; stopping the listener at once leaves that
            // port closed for the DSN.
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var sentry = SentryService.GetInstance();
            sentry.Initialize(SentryConfiguration.Create($"http://key@127.0.0.1:{port}/1", "SentryServiceTests"));
            var events = new List<SentryEvent>();
            try
            {
                Assert.True(sentry.IsInitialized);
                // The processor keeps each event in capture order, and returning null stops the
                // SDK from sending it.
                SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(e => { events.Add(e); return null; }));

                sentry.CaptureException(new InvalidOperationException("card declined"), tags: new Dictionary<string, object> { { "terminal", "T1" } });
                sentry.CaptureMessage("paid", tags: new Dictionary<string, object> { { "profile", "P1" } });
                sentry.CaptureException(new TimeoutException("no answer"));

                // Event 0 should have only terminal, event 1 only profile, and event 2, sent with
                // no tags, neither.
                Assert.Equal(3, events.Count);
                Assert.Equal("T1", events[0].Tags["terminal"]);
                Assert.Equal("P1", events[1].Tags["profile"]);
                Assert.False(events[1].Tags.ContainsKey("terminal"));
                Assert.False(events[2].Tags.ContainsKey("terminal") || events[2].Tags.ContainsKey("profile"));
            }
            finally
            {
                // Dispose runs even after a failed assert, so the singleton does not stay started.
                sentry.Dispose();
            }
        }
    }
}
