/*
 * Registers the executable as an automatic, delayed-start Windows service running as LocalSystem.
 * InitializeComponent sets fixed defaults for name and description, then hooks BeforeInstall and
 * BeforeUninstall. Both hooks rebuild the service name, display name and description from the
 * Database and DatabaseType values in an INI file beside the executable's config, so each database
 * gets its own service, and uninstall finds the same name as long as the INI is unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;
using VelvaTo.Core.Controllers;

namespace Smart_WM.CS
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        /// <summary>
        /// Defaults to the executing assembly's name; the second constructor overrides it.
        /// </summary>
        public string AssemblyName { get; set; } = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;

        public ProjectInstaller()
        {
            InitializeComponent();
        }
        public ProjectInstaller(string assemblyName)
        {
            InitializeComponent();
            AssemblyName = assemblyName;
        }

        private void SetupServiceName()
        {
            var config = ConfigurationManager.OpenExeConfiguration(
                       Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) +
                       "\\" + AssemblyName + ".exe");

            // Strips two extensions, so "App.exe.config" becomes "App", the base name of the INI
            // file.
            string sXmlConfigName = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(config.FilePath));

            IniFileController iniFileController = new IniFileController(Path.GetDirectoryName(config.FilePath) + "\\" + sXmlConfigName);

            string sDatabaseType = iniFileController.Read("DatabaseType");
            string sDatabase = iniFileController.Read("Database");

            // With AssemblyName "App", Database "Db1" and DatabaseType "SQL" this gives "App.Db1 -
            // SQL".
            string serviceName = AssemblyName + "." + sDatabase + " - " + sDatabaseType;
            serviceInstaller1.ServiceName = serviceName;
            serviceInstaller1.DisplayName = serviceName;
            serviceInstaller1.Description = "Addon " + AssemblyName + " for " + sDatabase;

        }

        private void ProjectInstaller_BeforeInstall(object sender, InstallEventArgs e)
        {
            SetupServiceName();
        }

        /// <summary>
        /// Recomputed here so uninstall targets the same name that install produced.
        /// </summary>
        private void ProjectInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
            SetupServiceName();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            serviceProcessInstaller1 = new ServiceProcessInstaller
            {
                Account =  ServiceAccount.LocalSystem,
                Password = null,
                Username = null,
            };
            serviceInstaller1 = new ServiceInstaller
            {
                DelayedAutoStart = true,
                Description = "Addon SmartAPI for Universal",
                ServiceName = "SmartAPI.Universal",
                StartType = System.ServiceProcess.ServiceStartMode.Automatic
            };
            Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

            BeforeInstall += new System.Configuration.Install.InstallEventHandler(this.ProjectInstaller_BeforeInstall);
            BeforeUninstall += new System.Configuration.Install.InstallEventHandler(this.ProjectInstaller_BeforeUninstall);
        }
    }
}
