using System.Collections.Generic;
using VelvaTo.Core.Models;

namespace VelvaTo.Core.Interfaces
{
    /// <summary>
    /// The application object every data provider exposes: logger, database access, HTTP access, the local
    /// configuration read from the INI file and the state of the configuration and licence checks.
    /// </summary>
    public interface ISmartApp
    {
        NLog.Logger Logger { get; set; }
        IDTO DTO { get; set; }
        IHttpUtility HttpUtility { get; set; }
        ISageControllers SageControllers { get; set; }
        bool Debug { get; set; }

        string _appName { get; set; }
        string _appVersion { get; set; }
        string _connectionString { get; set; }
        string _fiscalNumber { get; set; }
        string _machineID { get; set; }
        string _serviceName { get; set; }
        List<string> _serviceDependencies { get; set; }
        bool SelfHostAPI { get; set; }
        int _apiPort { get; set; }
        string _apiProtocol { get; set; }
        List<string> xAPIKeys { get; set; }
        bool displayErrors { get; set; }
        object Parameters { get; set; }

        bool IsValidConfig { get; set; }
        bool IsValidLicense { get; set; }
        bool IsInitialized { get; }
        bool SageApiNeedsRestart { get; set; }
        bool LicenseIsBeingChecked { get; set; }

        void Init(SmartAppInitParameters smartAppInitParameters);
    }
}
