/*
 * Builds the MB WAY provider that matches the ProviderID of a settings profile, passing the
 * SmartApp to the implementations that take one.
 */
using JaldaZo.FenviNex.Sage.Interfaces;
using JaldaZo.FenviNex.Sage.Models.MbWay;
using VelvaTo.Core.Interfaces;

namespace JaldaZo.FenviNex.Sage.Machines.MBWay
{
    public class MBWaySelect
    {
        public MBWaySelect() { }

        public IMBWay MbWayProvider(IProviderSettings Profile, ISmartApp smartApp)
        {
            IMBWay response = null;

            // Profile must be an MBWaySettingsModel. Any other IProviderSettings type throws
            // InvalidCastException, and a null Profile throws when ProviderID is read.
            Enums.Enums.Provider _selectedProvider = ((MBWaySettingsModel)Profile).ProviderID;
            
            switch (_selectedProvider)
            {
                case Enums.Enums.Provider.SibsMBWay:
                    {
                        response = new MBWaySIBS(smartApp, false);
                        break;
                    }
                case Enums.Enums.Provider.EasypayMbWay:
                    {
                        response = new MBWayEasyPay(smartApp);                        
                        break;
                    }
                case Enums.Enums.Provider.IfthenpayMBWay:
                    {
                        // This provider's constructor takes no SmartApp.
                        response = new MBWayIfthenpay();
                        break;
                    }
            }
            // Returns null when ProviderID matches none of the three cases, so callers must check
            // the result before using it.
            return response;
        }
    }
}
