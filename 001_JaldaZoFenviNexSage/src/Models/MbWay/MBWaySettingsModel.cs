/*
 * Holds one payment provider profile behind IProviderSettings: its identity, endpoint, tender, API
 * credentials, workstation list and a free-form custom settings object. Most members are plain
 * get/set wrappers over private fields. A new instance gets a fresh GUID string as ID, is Active,
 * has sounds enabled and is typed MbWay. ProviderTypePeriods is the only member with logic. Its
 * value depends on ProviderType, so ProviderType must be TPAs before periods can be assigned or
 * read back.
 */
using JaldaZo.FenviNex.Sage.Enums;
using JaldaZo.FenviNex.Sage.Interfaces;
using System;
using System.Collections.Generic;
using static JaldaZo.FenviNex.Sage.Enums.Enums;

namespace JaldaZo.FenviNex.Sage.Models.MbWay
{
    /// <summary>
    /// MBWay settings class.
    /// </summary>
    public class MBWaySettingsModel : IProviderSettings
    {
        // Private Fields
        private string _profileName;
        private Provider _providerID;
        private string _providerDescription;
        private string _endpoint;
        private int _tenderID;
        private string _apikey;
        private string _accountID;
        private string _accountReceiveID;
        private List<ConfigWorkstation> _workstations;
        /// <summary>
        /// Untyped slot for provider-specific data, so callers must cast it back to whatever type
        /// they stored.
        /// </summary>
        private object _customSettings;
        private bool _isPersistent;
        private bool _printMerchantReceipt;
        /// <summary>
        /// Starts as an empty list rather than null, so a TPAs profile with no assigned periods
        /// still returns a usable list.
        /// </summary>
        private List<TpaPeriodState> _providerTypePeriods = new List<TpaPeriodState>();

        /// <summary>
        /// Each instance gets a new GUID string, which a later assignment can replace.
        /// </summary>
        public string ID { get; set; } = Guid.NewGuid().ToString();
        public bool Active { get; set; } = true;
        public string ProfileName { get => _profileName; set => _profileName = value; }

        /// <summary>
        /// Provider ID Value.
        /// </summary>
        public Provider ProviderID { get => _providerID; set => _providerID = value; }

        /// <summary>
        /// Provider Description.
        /// </summary>
        public string ProviderDescription { get => _providerDescription; set => _providerDescription = value; }

        /// <summary>
        /// Provider Type.
        /// </summary>
        public ProviderType ProviderType { get; set; } = ProviderType.MbWay;

        /// <summary>
        /// Provider Endpoint.
        /// </summary>
        public string EndPoint { get => _endpoint; set => _endpoint = value; }

        /// <summary>
        /// Tender Id.
        /// </summary>
        public int TenderID { get => _tenderID; set => _tenderID = value; }

        /// <summary>
        /// APIKey for SIBS.
        /// </summary>
        public string APIKey { get => _apikey; set => _apikey = value; }

        /// <summary>
        /// AccountID associated with the APIKey.
        /// </summary>
        public string AccountID { get => _accountID; set => _accountID = value; }

        /// <summary>
        /// AccountReceiveID.
        /// </summary>
        public string AccountReceiveID { get => _accountReceiveID; set => _accountReceiveID = value; }

        /// <summary>
        /// Workstation Configurations.
        /// </summary>
        public List<ConfigWorkstation> Workstations { get => _workstations; set => _workstations = value; }

        /// <summary>
        /// Custom Settings.
        /// This is used to store Specific Data Model for the Provider
        /// </summary>
        public object CustomSettings { get => _customSettings; set => _customSettings = value; }
        /// <summary>
        /// Changing ProviderType away from TPAs hides the stored list without clearing it, and
        /// switching back exposes it again.
        /// </summary>
        public List<TpaPeriodState> ProviderTypePeriods
        {
            // For any type other than TPAs, a new empty list is returned on each get. With the
            // default MbWay type, calling ProviderTypePeriods.Add(x) fills a throwaway list, and
            // the next get is empty again.
            get => ProviderType == ProviderType.TPAs ? _providerTypePeriods : new List<TpaPeriodState>();
            set
            {
                // Any code that assigns properties in sequence, such as an object initializer,
                // must set ProviderType to TPAs before this property or the assignment throws.
                if (ProviderType != ProviderType.TPAs)
                    throw new InvalidOperationException("TpaPeriods can only be set when ProviderType is TPAs.");
                else
                    _providerTypePeriods = value;
            }
        }

        public bool IsPersistent { get => _isPersistent; set => _isPersistent = value; }

        public bool EnableSounds { get; set; } = true;

        public bool PrintMerchantReceipt { get => _printMerchantReceipt; set => _printMerchantReceipt = value; }
    }
}
