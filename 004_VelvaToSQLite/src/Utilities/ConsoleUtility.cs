using System;
using System.Configuration;
using System.Linq;

namespace VelvaTo.SQLite.Utilities
{
    public class ConsoleUtility
    {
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
                            arg.Replace("-sp", String.Empty).Split(',').ToList().ForEach(fe =>
                            {
                                if (fe.StartsWith("SageVersion:") && Enum.TryParse(fe.Replace("SageVersion:", String.Empty), out SmartApp.SageProduct sageProduct))
                                {
                                    config.AppSettings.Settings.Remove("SageProduct");
                                    config.AppSettings.Settings.Add("SageProduct", sageProduct.ToString());
                                }

                                if (fe.StartsWith("SageCompanyID:"))
                                {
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
                                    openSettingsFormAux = true;
                                }

                                if (fe.StartsWith("OpenSmartLabelForm:"))
                                {
                                    openSmartLabelFormAux = true;
                                }

                                if (fe.StartsWith("SelfHostAPI:"))
                                {
                                    config.AppSettings.Settings.Remove("SelfHostAPI");
                                    config.AppSettings.Settings.Add("SelfHostAPI", "true");
                                }
                            });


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
