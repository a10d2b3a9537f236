/*
 * Settings profile for one payment provider, holding a read-only ID, an activation flag, provider
 * enums, a tender, a list of workstations and flags for receipts and sounds. ProviderType and
 * ProviderID are set separately, so nothing here ties them together.
 */
using JaldaZo.FenviNex.Sage.Enums;
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Interfaces
{
    public interface IProviderSettings
    {
        string ID { get; }
        bool Active { get; set; }
        string ProfileName { get; set; }
        Enums.Enums.ProviderType ProviderType { get; set; }
        List<Enums.Enums.TpaPeriodState> ProviderTypePeriods { get; set; }
        Enums.Enums.Provider ProviderID { get; set; }
        string ProviderDescription { get; set; }
        int TenderID { get; set; }
        List<ConfigWorkstation> Workstations { get; set; }

        bool IsPersistent { get; set; }
        bool PrintMerchantReceipt { get; set; }
        bool EnableSounds { get; set; }
    }
}
