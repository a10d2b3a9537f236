/*
 * Base settings model for the provider models, implementing IProviderSettings and carrying the
 * common identity, tender, workstation, receipt, sound and period settings. The constructor stamps
 * each instance with a new GUID string, and subclass constructors run it first. Most members are
 * field-backed properties whose defaults come from field initializers. ProviderTypePeriods is the
 * exception: it depends on ProviderType, which must be TPAs (its default) before periods can be
 * assigned.
 */
using JaldaZo.FenviNex.Sage.Enums;
using JaldaZo.FenviNex.Sage.Interfaces;
using System;
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Models.TPAs
{
    public class TPAsSettingsModel : IProviderSettings
    {
        #region Readonly Fields

        /// <summary>
        /// Message for the exception the ProviderTypePeriods setter throws.
        /// </summary>
        const string TpaPeriodsCanOnlyBeSetWhenProviderTypeIs = "TpaPeriods can only be set when ProviderType is TPAs.";

        #endregion

        public TPAsSettingsModel()
        {
            // ID has a public setter, so this generated value can be replaced after construction.
            ID = Guid.NewGuid().ToString();
        }

        #region Private Fields

        // Name of the config instance
        private string _providerProfileName;

        //The type of the provider
        private Enums.Enums.Provider _providerID;

        //Provider description, it is the name of the provider
        private string _providerDescription;

        //Identifier of the Cash-Tender in SMoN for the Sage
        private int _tenderID;

        /// <summary>
        /// No initializer, so Workstations is null until a list is assigned.
        /// </summary>
        private List<ConfigWorkstation> _workstations;

        private bool _isPersistent;

        private bool _printMerchantReceipt = true;

        private bool _isAsync;

        //Define the order of ticket printing
        private Enums.Enums.TicketKind[] _ticketOrder = new Enums.Enums.TicketKind[] {   Enums.Enums.TicketKind.Merchant,
                                                                                            Enums.Enums.TicketKind.Client
                                                                            };

        //Define the Periods of TPA
        protected List<Enums.Enums.TpaPeriodState> _tpaPeriods = new List<Enums.Enums.TpaPeriodState>()
                                                                                        {
                                                                                            Enums.Enums.TpaPeriodState.Open,
                                                                                            Enums.Enums.TpaPeriodState.Close
                                                                                        };

        private bool _enableSounds = true;

        private bool _active = true;
        private Enums.Enums.ProviderType _tpaType = Enums.Enums.ProviderType.TPAs;
        #endregion

        public string ID { get; set; }

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }
        //Name of the configured provider
        public string ProfileName
        {
            get { return _providerProfileName; }
            set { _providerProfileName = value; }
        }

        public Enums.Enums.ProviderType ProviderType
        {
            get { return _tpaType; }
            set { _tpaType = value; }
        }

        //Identifier of the provider --> e.g. SAGE_TPA_SIBS
        public Enums.Enums.Provider ProviderID
        {
            get { return _providerID; }
            set { _providerID = value; }
        }
        //Provider description, it is the name of the provider 
        public string ProviderDescription
        {
            get { return _providerDescription; }
            set { _providerDescription = value; }
        }
        //Identifier of the Cash-Tender in SMoN for the Sage
        public int TenderID
        {
            get { return _tenderID; }
            set { _tenderID = value; }
        }

        public List<ConfigWorkstation> Workstations
        {
            get { return _workstations; }
            set { _workstations = value; }
        }

        /// <summary>
        /// When ProviderType is TPAs the getter returns the stored list itself, so edits to it
        /// persist. For any other type it returns a new empty list on each read, so edits are lost.
        /// The setter throws InvalidOperationException unless ProviderType is TPAs, so code
        /// assigning both must set ProviderType first. For example, once ProviderType is changed
        /// away from TPAs, assigning periods fails while the stored list keeps its earlier
        /// contents.
        /// </summary>
        public List<Enums.Enums.TpaPeriodState> ProviderTypePeriods
        {
            get => ProviderType == Enums.Enums.ProviderType.TPAs ? _tpaPeriods : new List<Enums.Enums.TpaPeriodState>();
            set
            {
                if (ProviderType != Enums.Enums.ProviderType.TPAs)
                {
                    throw new InvalidOperationException(TpaPeriodsCanOnlyBeSetWhenProviderTypeIs);
                }

                _tpaPeriods = value;
            }
        }

        public bool IsPersistent
        {
            get { return _isPersistent; }
            set { _isPersistent = value; }
        }

        public bool PrintMerchantReceipt
        {
            get { return _printMerchantReceipt; }
            set { _printMerchantReceipt = value; }
        }

        public bool IsAsync
        {
            get { return _isAsync; }
            set { _isAsync = value; }
        }
        /// <summary>
        /// Returns the stored array itself, so changing its elements changes this model's order.
        /// The default is Merchant then Client, and VerifoneSibsSettingsModel assigns Client then
        /// Merchant.
        /// </summary>
        public Enums.Enums.TicketKind[] PrintTicketOrder
        {
            get { return _ticketOrder; }
            set { _ticketOrder = value; }
        }

        public bool EnableSounds
        {
            get { return _enableSounds; }
            set { _enableSounds = value; }
        }
    }
}
