/*
 * Settings for the Sibs provider on top of the shared TPA settings: a reply address, front and
 * terminal identifiers, and an extra inquiry field. Its constructor narrows the inherited period
 * list and marks the settings persistent, so these defaults differ from the base ones.
 */
using JaldaZo.FenviNex.Sage.Enums;
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Models.TPAs.Sibs
{
    public class ConfigWorkstation
    {
        private string workstationID = "1";

        public ConfigWorkstation() { }
        public string WorkstationID
        {
            get { return workstationID; }
            set { workstationID = value; }
        }
    }
    public class SibsSettingsModel : TPAsSettingsModel
    {
        public const string _ipAddress = "https://+:10005/";

        private string _frontID;

        private int _terminaID;

        //Reply-address to which acquirer will send subsequent requests/events to Sage’s SimpleBS
        private string _replyAddress = @"http://*:28080/api/";

        public SibsSettingsModel() : base()
        {
            // Runs after the base field initializers, so this replaces the inherited
            // Open-and-Close list with one holding only Close; ProviderTypePeriods returns this
            // list while ProviderType stays TPAs.
            _tpaPeriods = new List<Enums.Enums.TpaPeriodState>()
                                                                                        {
                                                                                            Enums.Enums.TpaPeriodState.Close
                                                                                        };
            IsPersistent = true;
        }

        /// <summary>
        /// Reads and writes _replyAddress, not the _ipAddress constant.
        /// </summary>
        public string IpAddress
        {
            get { return _replyAddress; }
            set { _replyAddress = value; }
        }

        /// <summary>
        /// Starts at -1 until a value is assigned.
        /// </summary>
        private int _extraFieldInquiry = - 1;
        public int ExtraFieldInquiry
        {
            get { return _extraFieldInquiry; }
            set { _extraFieldInquiry = value; }
        }

        public string FrontID
        {
            get { return _frontID; }
            set { _frontID = value; }
        }
        public int TerminaID
        {
            get { return _terminaID; }
            set { _terminaID = value; }
        }
    }
}
