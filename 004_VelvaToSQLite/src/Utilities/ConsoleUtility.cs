/*
 * Reads command-line arguments made of -sp followed by comma-separated Key:value settings.
 * Recognised settings are written into the given configuration's appSettings, and two form-opening
 * flags are reported through out parameters.
 */
using System;
using System.Configuration;
using System.Linq;

namespace VelvaTo.SQLite.Utilities
{
    public class ConsoleUtility
    {
        /// <summary>
        /// Both out flags are always assigned, even when parsing throws. Any exception is
        /// swallowed, and flags already set by then are kept.
        /// </summary>
        public static void ReadCLISettings(string[] args, Configuration config, out bool openSettingsForm, out bool openSmartLabelForm)
        {
            Boolean openSettingsFormAux = false, openSmartLabelFormAux = false;
            try
            {
                if (args != null && args.Length > 0)
                {
                    foreach (var arg in args)
                    {
                        if (arg != null && arg.StartsWith("-sp"))
                        {
                            // For example, -spSageCompanyID:A1,MachineID:7 splits into
                            // SageCompanyID:A1 and MachineID:7, stored as SageCompanyID=A1 and
                            // MachineID=7. Replace removes every occurrence of "-sp", not just the
                            // leading one.
                            arg.Replace("-sp", String.Empty).Split(',').ToList().ForEach(setting =>
                            {
                                // The text after the colon must name a member of
                                // SmartApp.SageProduct, otherwise the existing SageProduct setting
                                // is kept.
                                if (setting.StartsWith("SageVersion:") && Enum.TryParse(setting.Replace("SageVersion:", String.Empty), out SmartApp.SageProduct sageProduct))
                                {
                                    // Removing first makes the new value replace any entry already
                                    // under that key.
                                    config.AppSettings.Settings.Remove("SageProduct");
                                    config.AppSettings.Settings.Add("SageProduct", sageProduct.ToString());
                                }

                                if (setting.StartsWith("SageCompanyID:"))
                                {
                                    config.AppSettings.Settings.Remove("SageCompanyID");
                                    config.AppSettings.Settings.Add("SageCompanyID", setting.Replace("SageCompanyID:", String.Empty));
                                }

                                if (setting.StartsWith("MachineID:"))
                                {
                                    config.AppSettings.Settings.Remove("MachineID");
                                    config.AppSettings.Settings.Add("MachineID", setting.Replace("MachineID:", String.Empty));
                                }

                                if (setting.StartsWith("OpenSettingsForm:"))
                                {
                                    // Only the key prefix is tested, so OpenSettingsForm:false
                                    // still sets the flag.
                                    openSettingsFormAux = true;
                                }

                                if (setting.StartsWith("OpenSmartLabelForm:"))
                                {
                                    openSmartLabelFormAux = true;
                                }

                                if (setting.StartsWith("SelfHostAPI:"))
                                {
                                    config.AppSettings.Settings.Remove("SelfHostAPI");
                                    // Stored as true whatever follows the colon.
                                    config.AppSettings.Settings.Add("SelfHostAPI", "true");
                                }
                            });


                            // Saved once per -sp argument, after all of its settings have been
                            // applied.
                            config.Save();
                        }
                    }
                }
            }
            catch (Exception) { /*Ignore*/ }
            openSettingsForm = openSettingsFormAux;
            openSmartLabelForm = openSmartLabelFormAux;
        }
    }
}
