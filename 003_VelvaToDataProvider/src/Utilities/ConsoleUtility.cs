/*
 * Copies options from "-sp" command-line arguments into the application configuration and reports
 * two form flags. Each such argument is a comma-separated list of Name:value items, and matching
 * items replace app settings. The configuration is saved once per "-sp" argument. Any exception
 * stops the parsing silently, but both flags are still assigned with whatever was read up to that
 * point.
 */
using System;
using System.Configuration;
using System.Linq;

namespace VelvaTo.DataProvider.Utilities
{
    public class ConsoleUtility
    {
        public static void ReadCLISettings(string[] args, Configuration config,
            out bool openSettingsForm,
            out bool openSmartLabelForm)
        {

            bool openSettingsFormAux = false;
            bool openSmartLabelFormAux = false;

            try
            {

                if (args != null && args.Length > 0)
                {
                    foreach (var item in args)
                    {
                        if (item != null && item.StartsWith("-sp"))
                        {

                            // Example: "-spMachineID:12,OpenSettingsForm:1" becomes the items
                            // "MachineID:12" and "OpenSettingsForm:1"; Replace removes every "-sp"
                            // in the argument, not only the prefix.
                            var parameters = item.Replace("-sp", String.Empty).Split(',');
                            parameters.ToList().ForEach(fe =>
                            {
                                if (fe.StartsWith("SageCompanyID:"))
                                {
                                    // Removing the key before adding it leaves one entry that
                                    // holds only the new value.
                                    config.AppSettings.Settings.Remove("SageCompanyID");
                                    config.AppSettings.Settings.Add("SageCompanyID", fe.Replace("SageCompanyID:", String.Empty));
                                }

                                if (fe.StartsWith("MachineID:"))
                                {
                                    config.AppSettings.Settings.Remove("MachineID");
                                    config.AppSettings.Settings.Add("MachineID", fe.Replace("MachineID:", String.Empty));
                                }

                                if (fe.StartsWith("OpenSettingsForm:"))
                                {
                                    // Only the prefix matters here; the text after the colon is
                                    // ignored.
                                    openSettingsFormAux = true;
                                }

                                if (fe.StartsWith("OpenSmartLabelForm:"))
                                {
                                    openSmartLabelFormAux = true;
                                }

                                if (fe.StartsWith("SelfHostAPI:"))
                                {
                                    config.AppSettings.Settings.Remove("SelfHostAPI");
                                    // The setting is stored as "true" whatever follows the colon.
                                    config.AppSettings.Settings.Add("SelfHostAPI", "true");
                                }
                            });

                            config.Save();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            openSettingsForm = openSettingsFormAux;
            openSmartLabelForm = openSmartLabelFormAux;


        }
    }
}
