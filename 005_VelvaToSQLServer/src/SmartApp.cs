/*
 * Builds and wires the application's runtime state. Init creates the engine, logging and
 * utilities, then runs either the extensibility path or the API path; both end in Setup. Setup
 * derives the SQL Server connection string, looks up license settings by app name, creates tables,
 * switches logging to the database, starts licensing and settings, fixes the thread culture and
 * loads startup modules by reflection. Controllers, the self-hosted API and the periodic timers
 * are created only when IsInitialized is true. The license check timer is the exception: it
 * depends only on the non-extensibility path.
 */
using NLog;
using Owin;
using Sentry;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Models;
using VelvaTo.SQLServer.Controllers;
using VelvaTo.SQLServer.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Timers;
using static VelvaTo.Core.Enums.Enums;

namespace VelvaTo.SQLServer
{
    public class SmartApp : Interfaces.ISmartApp, Core.Interfaces.ISmartApp
    {
        public object Parameters { get; set; }
        public string _appName { get; set; } 
        public string _pathToDatabase { get; set; }
        public string _serviceName { get; set; }
        public List<string> _serviceDependencies { get; set; }
        public string _licenseKey { get; set; }
        public string _appVersion { get; set; }
        public SageProduct _sageProduct { get; set; }
        public enum SageProduct
        {
            SQLServerGC = 4,
        }
        public string _sageCompanyID { get; set; }
        public string _pathToLicense { get; set; }
        public string _machineID { get; set; }
        public string _fiscalNumber { get; set; }
        public bool SelfHostAPI { get; set; }
        public int _apiPort { get; set; }
        public string _apiProtocol { get; set; } = "http";
        /// <summary>
        /// Directory of the file that holds the executing assembly's first module.
        /// </summary>
        public string appPath { get; set; } = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        public bool displayErrors { get; set; } = true;        
        public List<string> xAPIKeys { get; set; } = new List<string>();
        public bool IsValidConfig { get; set; } = true;
        public bool CheckLicense { get; set; } = true;
        public DatabaseTypeUniversal DatabaseType { get; set; } = DatabaseTypeUniversal.SQLServer;
        public enum DatabaseProviders
        {
            SQLNCLI = 0,
            SQLOLEDB = 1,
        }
        public List<string> DirectoriesAssemblyResolve { get; set; } = new List<string>() { @"#BaseDirectoryRoot#SQLServerSoftware\bin\SQLServergc\" };

        //System Components - Do Not Share
        public string _connectionString { get; set; }
        public Engine Engine { get; set; }
        public License License { get; set; }
        public ISettingsController Settings { get; set; }
        public Interfaces.ISageControllers SageControllers { get; set; }
        /// <summary>
        /// The explicit interface property casts on set, so assigning an object that is not an
        /// Interfaces.ISageControllers throws InvalidCastException.
        /// </summary>
        Core.Interfaces.ISageControllers Core.Interfaces.ISmartApp.SageControllers
        {
            get
            {
                return SageControllers;
            }
            set
            {
                SageControllers = (Interfaces.ISageControllers)value;
            }
        }
        public string PDFDestinationFolder { get; set; }
        public Core.Controllers.FrameworkControllers FrameworkControllers { get; set; }
        public WebAPIController WebAPI { get; set; }
        public ConfigController Config { get; set; }
        public Interfaces.ILicensing<License> Licensing { get; set; }
        public LicenseSettings LicenseSettings { get; set; }
        public LogController LogController { get; set; }
        public event EventHandler ShutdownApplication;
        public bool SageApiNeedsRestart { get; set; } = false;
        public bool SageApiIsRestarting { get; set; } = false;
        public bool LicenseIsBeingChecked { get; set; } = false;
        public bool IsValidLicense { get; set; } = false;

        /// <summary>
        /// IsValidLicense starts false, so Init skips controller and timer setup unless that flag
        /// is true by the time Setup has returned.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return IsValidConfig && IsValidLicense;
            }
        }
        public Logger Logger { get; set; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Steps run in this order: engine, shutdown handler, file logging, utilities, Setup
        /// through one of the two paths, optional controllers and timers, then type registration
        /// and the ready event.
        /// </summary>
        public void Init(string appSecret, string appName, string appVersion, bool extensibility, bool enableAppCenter = true, bool enableRestartSageAPITimer = false, bool canShowMessages = true, bool openSettingsForm = false, bool openSmartLabelForm = false, Action applicationIsRunningMethod = null, bool exitOnError = false, StartupModule moduleParameters = null)
        {
            this._appName = appName;
            this._appVersion = appVersion;
            this.Engine = new Engine(this);
            // Subscribed before Setup so a shutdown raised during Setup reaches this handler.
            this.ShutdownApplication += SmartApp_ShutdownApplication;
            this.LogController = new LogController(this);
            LogController.SetupNLog();
            LogController.DoConfigNLogWriteToFile();
            // Created before Setup runs, so they exist even when Setup ends early.
            DTO = new SQLUtility(this);
            HttpUtility = new HTTPUtility();

            // The extensibility path creates no ConfigController and always calls Setup with
            // messages enabled.
            if (extensibility)
            {
                InitExtensibility(moduleParameters);
            }
            else
            {
                InitAPI(canShowMessages, exitOnError, moduleParameters);
            }

            if (IsInitialized)
            {
                FrameworkControllers = new Core.Controllers.FrameworkControllers(this);

                this.SageControllers = new SageControllers(this);
                if (this.SelfHostAPI)
                {
                    // Assigned before WebAPIController is constructed.
                    Shared.SmartApp = this;
                    this.WebAPI = new WebAPIController(this);
                }
                if (enableRestartSageAPITimer)
                {
                    Engine.RestartSageAPITimer.Enabled = true;
                    // Each tick stops the timer, does the work and restarts it, so runs never
                    // overlap and the next interval starts only after the current one has
                    // finished.
                    Engine.RestartSageAPITimer.Elapsed += new ElapsedEventHandler((object sender, ElapsedEventArgs e) =>
                    {
                        Engine.RestartSageAPITimer.Stop();
                        Engine.RestartSageAPITimer.Enabled = false;
                        Engine.RestartSageAPI();
                        Engine.RestartSageAPITimer.Enabled = true;
                        Engine.RestartSageAPITimer.Start();
                    });
                    Engine.RestartSageAPITimer.Start();
                }
                if (applicationIsRunningMethod != null)
                {
                    Engine.ApplicationIsRunning.Enabled = true;
                    Engine.ApplicationIsRunning.Elapsed += new ElapsedEventHandler((object sender, ElapsedEventArgs e) =>
                    {
                        Engine.ApplicationIsRunning.Stop();
                        Engine.ApplicationIsRunning.Enabled = false;
                        // The catch keeps a failing callback from ending the cycle; the timer is
                        // restarted either way.
                        try
                        {
                            applicationIsRunningMethod();
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Error running applicationIsRunningMethod");
                        }

                        Engine.ApplicationIsRunning.Enabled = true;
                        Engine.ApplicationIsRunning.Start();
                    });
                    Engine.ApplicationIsRunning.Start();
                }
            }
            // Started on every non-extensibility run, even when IsInitialized is false.
            if (!extensibility)
            {
                Engine.LicenseCheckTimer.Enabled = true;
                Engine.LicenseCheckTimer.Elapsed += new ElapsedEventHandler((object sender, ElapsedEventArgs e) =>
                {
                    Engine.LicenseCheckTimer.Stop();
                    Engine.LicenseCheckTimer.Enabled = false;
                    Engine.LicenseCheck();
                    Engine.LicenseCheckTimer.Enabled = true;
                    Engine.LicenseCheckTimer.Start();
                });
                Engine.LicenseCheckTimer.Start();
            }

            // Registration and the ready notification run on every path, including a failed Setup.
            UnityController.SmartApp = this;
            UnityController.RegisterTypes();

            Core.Controllers.EventManagerController.OnSmartAppReady();
        }

        /// <summary>
        /// Rejects a null argument, then forwards each property to the positional overload.
        /// </summary>
        public void Init(SmartAppInitParameters smartAppInitParameters)
        {
            if (smartAppInitParameters is null)
            {
                throw new ArgumentNullException(nameof(smartAppInitParameters));
            }
            Init(smartAppInitParameters.AppSecret, 
                smartAppInitParameters.AppName, 
                smartAppInitParameters.AppVersion, 
                smartAppInitParameters.Extensibility, 
                smartAppInitParameters.EnableAppCenter, 
                smartAppInitParameters.EnableRestartSageAPITimer, 
                smartAppInitParameters.CanShowMessages, 
                smartAppInitParameters.OpenSettingsForm, 
                smartAppInitParameters.OpenSmartLabelForm, 
                smartAppInitParameters.ApplicationIsRunningMethod, 
                smartAppInitParameters.ExitOnError, 
                smartAppInitParameters.ModuleParameters);
        }

        public IDTO DTO { get; set; }
        public IHttpUtility HttpUtility { get; set; }
        public bool Debug { get; set; }

        /// <summary>
        /// The null-conditional call makes raising with no subscribers a no-op.
        /// </summary>
        protected virtual void OnDataReady(EventArgs e)
        {
            DataReady?.Invoke(this, e);
        }

        public event EventHandler DataReady;

        private bool IsValidDatabase()
        {
            return true;
        }

        private void SmartApp_ShutdownApplication(object sender, EventArgs e)
        {
            
        }

        public void InitExtensibility(StartupModule moduleParameters = null)
        {
            if (IsValidDatabase())
            {
                this.Setup(true, moduleParameters);
            }
        }

        public void InitAPI(bool canShowMessages = true, bool exitOnError = false, StartupModule moduleParameters = null)
        {
            
            // Config is created and initialised before Setup. Setup casts Parameters to
            // ConfigParameters, so Parameters must hold one by then or the cast throws and Setup's
            // catch logs it.
            this.Config = new ConfigController(this);
            this.Config.Init(canShowMessages);
            if (IsValidDatabase())
            {
                Setup(canShowMessages, moduleParameters);
            }
        }

        private void Setup(bool canShowMessages = true, StartupModule moduleParameters = null)
        {
            try
            {
                // If Parameters is null the cast yields null, and reading UseWindowsAuth then
                // throws NullReferenceException, which the catch below logs.
                Models.ConfigParameters parameters = (Models.ConfigParameters)this.Parameters;
                // Windows authentication omits credentials. For example, Server "srv" and Database
                // "db" give "Server=srv;Database=db;Integrated Security=True;Connection
                // Timeout=5;". Both forms time out a connection attempt after 5 seconds.
                this._connectionString = parameters.UseWindowsAuth
                                       ? $@"Server={parameters.Server};Database={parameters.Database};Integrated Security=True;Connection Timeout=5;"
                                       : $@"Server={parameters.Server};Database={parameters.Database};User Id={parameters.Username};Password={parameters.Password};Connection Timeout=5;";

                // Takes the first entry whose AppName matches. With no match, Setup logs, raises
                // ShutdownApplication and returns before any tables or licensing are set up.
                LicenseSettings = LicenseUtility.LicenseSettings.FirstOrDefault(x => x.AppName == _appName);
                if (LicenseSettings == null)
                {
                    Logger.Error(Core.Localization.Global.ErrorAppLicenseNotFound.Replace("#app#", _appName));
                    this.ShutdownApplication?.Invoke(this, EventArgs.Empty);
                    return;
                }
                // A port of 0 counts as unset. The protocol defaults to "http", so the license
                // value is used only if the protocol was set to null or empty.
                if (this._apiPort == 0) { this._apiPort = LicenseSettings.WebAPIPort; }
                if (string.IsNullOrEmpty(this._apiProtocol)) { this._apiProtocol = LicenseSettings.WebAPIProtocol; }

                // If table creation fails, Setup stops before database logging, licensing or
                // modules start.
                if (!new SQLUtility(this).CreateUXSDTables())
                {
                    Logger.Info("Shutting down at " + GetType().Name + "." + MethodBase.GetCurrentMethod().Name);
                    this.ShutdownApplication?.Invoke(this, EventArgs.Empty);
                    return;
                }
                // Database logging is configured only after the tables exist.
                LogController.DoConfigNLogWriteToDatabase(SQLUtility.GetPropertiesFromConnectionString(_connectionString).ToString());
                LogController.RegisterExceptionHandlers();
                LogController.DeleteOldLogs();
               
                Licensing = new LicensingController(this, canShowMessages);
                Licensing.Init(true, false);
                Settings = new SettingsController(this);
                Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
                // The culture is set only on the current thread; useUserOverride false ignores
                // user changes to regional settings.
                CultureInfo ci = new CultureInfo("pt-PT", false);
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
                System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
                // Modules receive the SQL Server database type on the parameters object; a null
                // object is passed on unchanged.
                if (moduleParameters != null)
                {
                    moduleParameters.DatabaseType = DatabaseTypeUniversal.SQLServer;
                }
                InitializeModules(moduleParameters);
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so Init continues to its IsInitialized
                // check.
                Logger.Error(ex, "Exception during Setup");
            }
            finally
            {
                // Runs on every exit, including the early returns above.
                Logger.Info("=== SmartApp Setup completed ===");
            }
            
        }

        /// <summary>
        /// Derived from the connection string built in Setup, so it needs Setup to have got that
        /// far.
        /// </summary>
        public string GetConnectionString()
        {
            return SQLUtility.GetEFConnectionString(SQLUtility.GetPropertiesFromConnectionString(_connectionString));
        }

        public void RestartAPI()
        {
            Engine.ExecuteWhileInvoke(new Func<Core.Utilities.SmartResponse>(() => { return null; })); 
        }

        /// <summary>
        /// Scans only the assemblies the entry assembly references directly, not the entry assembly
        /// itself. GetEntryAssembly returns null when called from unmanaged code, and in that case
        /// no modules load.
        /// </summary>
        public void InitializeModules(StartupModule moduleParameters = null)
        {
            var baseAssembly = Assembly.GetEntryAssembly();
            if(baseAssembly == null){
                Logger.Warn("Base assembly not found. Skipping module initialization.");
                return;
            }
            foreach (var reference in baseAssembly.GetReferencedAssemblies())
            {
                try
                {
                    // Keeps concrete types only, since interfaces and abstract classes cannot be
                    // instantiated.
                    var moduleTypes = Assembly.Load(reference).GetTypes()
                        .Where(t => typeof(IStartupModule).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract);

                    foreach (var type in moduleTypes)
                    {
                        object moduleInstance;
                        // A constructor whose single parameter is exactly
                        // Core.Interfaces.ISmartApp gets this instance. Otherwise a public
                        // parameterless constructor is used; if there is none, the exception goes
                        // to the general catch and the remaining types in that assembly are
                        // skipped.
                        var ctor = type.GetConstructor(new[] { typeof(Core.Interfaces.ISmartApp) });
                        if (ctor != null)
                        {
                            moduleInstance = ctor.Invoke(new object[] { this });
                        }
                        else
                        {
                            moduleInstance = Activator.CreateInstance(type);
                        }
                        ((IStartupModule)moduleInstance).Initialize(moduleParameters);
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // Builds one report that lists each loader exception, with file details and
                    // inner messages, for diagnosing missing dependencies.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("ReflectionTypeLoadException detected:");
                    sb.AppendLine($"Assembly: {reference.Name}");
                    sb.AppendLine("------------------------------------");
                    foreach (var loaderException in ex.LoaderExceptions)
                    {
                        sb.AppendLine($"LoaderException: {loaderException.Message}");
                        if (loaderException is FileNotFoundException fnfEx)
                        {
                            sb.AppendLine("FileNotFoundException details:");
                            sb.AppendLine($"File Name: {fnfEx.FileName}");
                            sb.AppendLine($"Fusion Log: {fnfEx.FusionLog}");
                        }
                        if (loaderException.InnerException != null)
                        {
                            sb.AppendLine($"Inner Exception: {loaderException.InnerException.Message}");
                        }
                        sb.AppendLine("------------------------------------");
                    }
                    Logger.Error(sb.ToString(),$"Error initializing module {reference.Name}");
                }
                catch (Exception ex)
                {
                    // Failures are caught per referenced assembly, so one bad assembly does not
                    // stop the others from loading.
                    Logger.Error(ex, $"Error initializing module {reference.Name}");
                }
            }
        }
    }
}
