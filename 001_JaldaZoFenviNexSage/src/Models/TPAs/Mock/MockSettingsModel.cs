/*
 * Holds the mock terminal provider's settings on top of the shared TPA settings: a scenario plus
 * delay, failure-rate and timeout values, each a plain field with a getter and setter.
 */
using JaldaZo.FenviNex.Sage.Enums;

namespace JaldaZo.FenviNex.Sage.Models.TPAs.Mock
{
    public class MockSettingsModel : TPAsSettingsModel
    {
        /// <summary>
        /// Not initialized, so Scenario reads as the enum type's default value until it is
        /// assigned.
        /// </summary>
        private Enums.Enums.MockScenario _scenario;
        private int _simulatedDelayMs = 1500;
        private double _failureRate = 0.30;
        private int _timerTimeoutSeconds = 90;
        public MockSettingsModel() : base() { }

        public Enums.Enums.MockScenario Scenario
        {
            get { return _scenario; }
            set { _scenario = value; }
        }

        public int SimulatedDelayMs
        {
            get { return _simulatedDelayMs; }
            set { _simulatedDelayMs = value; }
        }

        public double FailureRate
        {
            get { return _failureRate; }
            set { _failureRate = value; }
        }

        public int TimerTimeoutSeconds
        {
            get { return _timerTimeoutSeconds; }
            set { _timerTimeoutSeconds = value; }
        }
    }
}
