/*
 * Obtains a ready ISmartApp for the host by first verifying the stored settings. Only when they
 * fail in an interactive session does the Config dialog let the user pick and verify a provider.
 * The resulting app is then initialised with the same parameters.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.DataProvider.Forms;
using VelvaTo.SQLite;
using VelvaTo.SQLServer;

namespace VelvaTo.DataProvider
{
    public class Service
    {
        public ISmartApp SmartApp { get; set; }

        public bool IsInitialized
        {
            // True only when SmartApp has been set and reports both a valid configuration and a
            // valid license; null propagation makes an unset SmartApp read as false.
            get => (SmartApp?.IsValidConfig ?? false) && (SmartApp?.IsValidLicense ?? false);
        }

        // setting default value
        public List<string> xAPIKeys { get; set; } = new List<string>();
        // setting default value
        public bool displayErrors { get; set; } = true;

        public void Init(SmartAppInitParameters smartAppInitParameters)
        {
            if (smartAppInitParameters == null)
            {
                throw new ArgumentNullException(nameof(smartAppInitParameters));
            }

            var smartResponse = LocalConfigVerifier.Verify(smartAppInitParameters.AppName);
            if (smartResponse?.Status == HttpStatusCode.OK)
            {
                SmartApp = smartResponse.Data as ISmartApp;
                SmartApp.xAPIKeys.AddRange(xAPIKeys);
                SmartApp.displayErrors = displayErrors;
                SmartApp.Init(smartAppInitParameters);
                return;
            }

            // Does it display or not the config screen?
            if (!Environment.UserInteractive) return;

            using (var configForm = new Config(smartAppInitParameters))
            {
                var dialogResult = configForm.ShowDialog();
                // Any result other than OK, including closing the window, leaves SmartApp
                // unchanged and skips Init.
                if (dialogResult != DialogResult.OK) return;

                SmartApp = configForm.SmartApp;
                SmartApp.xAPIKeys.AddRange(xAPIKeys);
                SmartApp.displayErrors = displayErrors;
                SmartApp.Init(smartAppInitParameters);
            }
        }
    }
}
