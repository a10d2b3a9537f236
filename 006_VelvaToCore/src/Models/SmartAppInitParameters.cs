using System;

namespace VelvaTo.Core.Models
{
    /// <summary>
    /// What an app is started with.
    /// </summary>
    public class SmartAppInitParameters
    {
        public string AppSecret { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public bool Extensibility { get; set; }
        public bool EnableAppCenter { get; set; } = true;
        public bool EnableRestartSageAPITimer { get; set; }
        public bool CanShowMessages { get; set; } = true;
        public bool OpenSettingsForm { get; set; }
        public bool OpenSmartLabelForm { get; set; }
        public Action ApplicationIsRunningMethod { get; set; }
        public bool ExitOnError { get; set; }
        public StartupModule ModuleParameters { get; set; }

        public bool ConnectToDataBase { get; set; }
        public bool ConnectToSmartAPI { get; set; }
        public bool BatchMode { get; set; }
        public string AppSettingsFileName { get; set; }
        public bool HideLoadingFormAndCloseConfigFormOnSmartStart { get; set; }

        public SmartAppInitParameters()
        {
        }

        /// <param name="fopen">The app secret</param>
        /// <param name="fainame">The app name, the licence and settings are looked up by</param>
        /// <param name="faiversion">The app version</param>
        /// <param name="connectToDataBase">The app is an extension run inside the database program (no Web API of its own)</param>
        /// <param name="connectToSmartAPI">The app serves the Web API</param>
        /// <param name="installationMode">The app runs interactively and may show messages and the configuration form</param>
        /// <param name="appStartup">The module initialized once the app is set up</param>
        public SmartAppInitParameters(string fopen, string fainame, string faiversion, bool connectToDataBase, bool connectToSmartAPI, bool batchMode, bool installationMode, bool openConfigurationForm, bool openSmartLabelForm, string appSettingsFileName, bool hideLoadingFormAndCloseConfigFormOnSmartStart, StartupModule appStartup)
        {
            AppSecret = fopen;
            AppName = fainame;
            AppVersion = faiversion;
            ConnectToDataBase = connectToDataBase;
            ConnectToSmartAPI = connectToSmartAPI;
            Extensibility = !connectToSmartAPI;
            BatchMode = batchMode;
            CanShowMessages = installationMode;
            OpenSettingsForm = openConfigurationForm;
            OpenSmartLabelForm = openSmartLabelForm;
            AppSettingsFileName = appSettingsFileName;
            HideLoadingFormAndCloseConfigFormOnSmartStart = hideLoadingFormAndCloseConfigFormOnSmartStart;
            ModuleParameters = appStartup;
        }
    }
}
