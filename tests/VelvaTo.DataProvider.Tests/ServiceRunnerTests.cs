using System;
using System.Threading;
using Xunit;

namespace VelvaTo.DataProvider.Tests
{
    public class ServiceRunnerTests
    {
        /// <summary>
        /// Started as the service host starts it; records the stop.
        /// </summary>
        private class RecordingServiceRunner : ServiceRunner
        {
            public readonly ManualResetEventSlim Stopped = new ManualResetEventSlim();

            public RecordingServiceRunner(Action<string[]> methodConfig) : base("Tests", methodConfig, runForever => { }) { }

            public void Start() => OnStart(new string[0]);

            protected override void OnStop()
            {
                Stopped.Set();
                // After Stop the runner ends the process; this keeps the test run alive.
                Thread.Sleep(Timeout.Infinite);
            }
        }

        [Fact]
        public void AJobThatThrows_StopsTheService()
        {
            var runner = new RecordingServiceRunner(args => throw new InvalidOperationException("No configuration"));

            runner.Start();

            Assert.True(runner.Stopped.Wait(TimeSpan.FromSeconds(5)));
        }
    }
}
