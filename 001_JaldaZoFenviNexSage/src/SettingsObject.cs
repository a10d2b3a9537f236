/*
 * Plain data classes hold the plugin's settings. SettingsObject roots a payment section that
 * carries a tender ID, a provider choice and two per-provider blocks. Each block keeps a grid of
 * rows that tie workstation IDs to credentials.
 */
using System.Collections.Generic;


namespace JaldaZo.FenviNex.Sage
{
    public class SettingsObject
    {
        /// <summary>
        /// Starts as an empty instance, so a new SettingsObject has this section ready unless a
        /// caller assigns null.
        /// </summary>
        public MBWay MBWay = new MBWay() { };

        public bool PluginActive = false;
    }

    public class MBWay
    {
        public int TenderID = 0;
        /// <summary>
        /// Left at the enum's default value until set.
        /// </summary>
        public MBWayProvider Provider;
        public bool SingleConfiguration = false;

        public MBWayEasypay Easypay = new MBWayEasypay() { };
        public MBWayIfthenPay Ifthenpay = new MBWayIfthenPay() { };
    }

    public class MBWayEasypay
    {
        /// <summary>
        /// Built-in default that the Endpoint setter can replace; no validation is done.
        /// </summary>
        private string _endpoint = "https://api.test.easypay.pt/2.0";

        public string Endpoint { get => _endpoint; set => _endpoint = value; }

        public List<MBWayEasypayGrid> Grid = new List<MBWayEasypayGrid>() { };
    }

    public class MBWayIfthenPay
    {
        public List<MBWayIfthenpayGrid> Grid = new List<MBWayIfthenpayGrid>() { };
    }

    /// <summary>
    /// One row per workstation. Nothing here prevents two rows with the same WorkstationID.
    /// </summary>
    public class MBWayEasypayGrid
    {
        private string _workstationID;
        private string _accountID;
        private string _apiKey;
        private string _receiverAccountID;

        public string WorkstationID { get => _workstationID; set => _workstationID = value; }

        public string AccountID { get => _accountID; set => _accountID = value; }

        public string ApiKey { get => _apiKey; set => _apiKey = value; }

        public string ReceiverAccountID { get => _receiverAccountID; set => _receiverAccountID = value; }
    }

    public class MBWayIfthenpayGrid
    {
        private string _workstationID;
        private string _MBWayKey;

        public string WorkstationID { get => _workstationID; set => _workstationID = value; }

        public string MBWayKey { get => _MBWayKey; set => _MBWayKey = value; }
    }
}
