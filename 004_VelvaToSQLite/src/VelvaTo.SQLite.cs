/*
 * Sets up a Windows service host, a Swagger description for a self-hosted Web API, and the startup
 * sequence of a SQLite-backed application object. ServiceRunner waits two seconds after the
 * service starts, then runs a configuration delegate and a run delegate on a
 * single-threaded-apartment thread, and stops the service when they return. SmartApp.Init wires
 * logging, the engine and data utilities, then takes either the extensibility path or the API
 * path. Both paths go into Setup, which builds the SQLite connection string, looks up license
 * settings, creates tables, starts licensing and settings, and loads startup modules by
 * reflection. Only when config and license are both valid are controllers, the Web API host and
 * the periodic timers created. Many controllers receive this SmartApp instance, and
 * Shared.SmartApp exposes it statically to the Web API.
 */
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Swashbuckle.Application;
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Enums;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Localization;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.Controllers;
using VelvaTo.SQLite.Filters;
using VelvaTo.SQLite.Interfaces;
using VelvaTo.SQLite.Models;
using VelvaTo.SQLite.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using static VelvaTo.Core.Enums.Enums;

namespace VelvaTo.SQLite
{
    public class SwaggerConfig
    {
        /// <summary>
        /// Header names double as the scheme names, so the UI key boxes below match the security
        /// definitions registered here.
        /// </summary>
        public const string _XApiKey = "x-api-key";
        public const string _Authorization = "Authorization";
        public const string _Header = "header";

        /// <summary>
        /// Swagger document version is fixed at "v2" and the title is the app name, with an empty
        /// string when _appName is null. Two header-based schemes are declared: an API key and a
        /// bearer token.
        /// </summary>
        public static void Register(HttpConfiguration config, Interfaces.ISmartApp smartApp)
        {
            config.EnableSwagger(c =>
            {
                // change the following line to be the name of your program.
                c.SingleApiVersion("v2", smartApp._appName ?? string.Empty);

                // Beautifies JSON output
                // https://github.com/domaindrivendev/Swashbuckle/issues/947
                c.PrettyPrint();

                // Most popular API KEY HEADERS
                // X-Api-Key
                // Authorization

                c.ApiKey(_XApiKey)
                    .Description("API Key Authentication")
                    .Name(_XApiKey)
                    .In(_Header);

                // A second scheme on the standard Authorization header. The UI lets callers fill
                // in either header independently.
                c.ApiKey(_Authorization)
                    .Description("JWT Bearer Authentication")
                    .Name(_Authorization)
                    .In(_Header);

                // Set the comments path for the Swagger JSON and UI.
                // Set "Project -> Properties -> Build -> Output -> XML documentation file" to to VelvaTo.SQLite.xml
                c.IncludeXmlComments(GetXmlCommentsPath());

                // Schema ids use namespace-qualified type names, so two models with the same short
                // name in different namespaces don't collide in the document.
                c.UseFullTypeNameInSchemaIds();
                // The false argument keeps enum member names as declared instead of camel-casing
                // them.
                c.DescribeAllEnumsAsStrings(false);

                // Operation filters run per action and document filters run once on the finished
                // document. AddGlobalSecurityRequirement and LicenseDocumentFilter therefore see
                // the whole API.
                c.OperationFilter<AddDefaultValues>();

                c.OperationFilter<SwaggerIgnoreFilter>();
                c.DocumentFilter<AddGlobalSecurityRequirement>();
                c.DocumentFilter<LicenseDocumentFilter>();
            }).EnableSwaggerUi(c =>
            {
                //Set(Bearer Auth)
                c.EnableApiKeySupport(_XApiKey, _Header);
                // Matches the schemes above, so the Swagger UI sends whatever the user enters in
                // the corresponding request headers.
                c.EnableApiKeySupport(_Authorization, _Header);
            });
        }

        /// <summary>
        /// Builds the XML documentation path next to the running assembly, using its simple name.
        /// For example, an assembly named VelvaTo.SQLite loaded from C:\app\bin gives
        /// C:\app\bin\VelvaTo.SQLite.xml. CodeBase is a URI, so it is converted to a local path
        /// before taking the directory.
        /// </summary>
        private static string GetXmlCommentsPath()
        {
            var assemblyName = Assembly.GetExecutingAssembly().GetName();

            string appPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);

            return Path.Combine(appPath, assemblyName.Name + ".xml");
        }
    }

    /// <summary>
    /// Hosts the application as a Windows service. The service start arms a one-shot timer, the
    /// timer runs the config and run delegates, and the service stops itself once the run delegate
    /// returns.
    /// </summary>
    public class ServiceRunner : ServiceBase
    {
        // Properties
        public Action<string[]> MethodConfig { get; set; }

        /// <summary>
        /// Receives runForever; when the service starts it is always called with true.
        /// </summary>
        public Action<bool> MethodRun { get; set; }

        public string AssemblyName { get; set; }

        public Dictionary<string, string> CompanyInfo { get; set; }

        public string[] Args { get; set; }

        /// <summary>
        /// Set by RunServiceThread; when true, the config start and end events are not written to
        /// the event log.
        /// </summary>
        public bool IsSimulation { get; set; }

        /// <summary>
        /// Writes to the Application log. Its Source is empty until ConfigEventLog runs, so
        /// WriteToEventLog must not be called before that.
        /// </summary>
        private EventLog ServiceRunnerEventLog { get; set; } = new EventLog("Application");

        Interfaces.ISmartApp SmartApp;

        // Private fields
        private readonly System.Timers.Timer timerInitial;

        private System.ComponentModel.IContainer components;

        public ServiceRunner()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first. The timer is only created here, so
        /// OnStart needs an instance built through this overload.
        /// </summary>
        public ServiceRunner(string assemblyName, Action<string[]> methodConfig, Action<bool> methodRun, Interfaces.ISmartApp smartApp) : this()
        {
            SmartApp = smartApp;
            AssemblyName = assemblyName;
            MethodConfig = methodConfig;
            MethodRun = methodRun;

            timerInitial = new System.Timers.Timer(2000); // 2 Seconds
        }

        /// <summary>
        /// Builds a source name from the assembly name plus the configured database path and type.
        /// For example, "MySvc", "C:\db\a.sqlite" and "SQLite" give "MySvc.C:\db\a.sqlite -
        /// SQLite". The source is registered once if Windows doesn't know it yet, which needs
        /// rights to create event sources.
        /// </summary>
        private void ConfigEventLog()
        {
            var config = VelvaTo.Core.Controllers.IniFileController.GetInstance();
            string pathToDatabase = config.Read("PathToDatabase");
            string databaseType = config.Read("DatabaseType");

            ServiceRunnerEventLog.Source = AssemblyName + "." + pathToDatabase + " - " + databaseType;

            if (!EventLog.SourceExists(ServiceRunnerEventLog.Source))
            {
                EventLog.CreateEventSource(ServiceRunnerEventLog.Source, ServiceRunnerEventLog.Log);
            }
        }

        /// <summary>
        /// Entries default to Information and go to the source set in ConfigEventLog.
        /// </summary>
        private void WriteToEventLog(string message, EventLogEntryType eventLogEntryType = EventLogEntryType.Information)
        {
            ServiceRunnerEventLog.WriteEntry(message, eventLogEntryType);
        }

        /// <summary>
        /// Runs the action on a new dedicated thread set to STA. The returned task completes when
        /// the action finishes; if the action throws, the task faults with that exception instead
        /// of crashing the thread.
        /// </summary>
        public Task StartSTATask(Action action)
        {
            var tcs = new TaskCompletionSource<object>();
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(new object());
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            // The apartment state has to be set before Start; it cannot be changed once the thread
            // runs.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }

        /// <summary>
        /// Always runs the config delegate and, only when runThread is true, then the run delegate,
        /// both on one STA thread. The caller is blocked until the thread finishes. Wait rethrows
        /// any failure wrapped in an AggregateException.
        /// </summary>
        public void RunServiceThread(bool runThread, string[] args, bool runForever, bool isSimulation)
        {
            IsSimulation = isSimulation;
            StartSTATask(() =>
            {
                if (!isSimulation)
                {
                    WriteToEventLog("Config start", EventLogEntryType.Information);
                }

                Console.WriteLine("Running config");
                // Config runs before MethodRun on the same thread, so the run delegate sees
                // whatever state configuration prepared.
                MethodConfig(args);

                if (!isSimulation)
                {
                    WriteToEventLog("Config end", EventLogEntryType.Information);
                }

                if (runThread)
                {
                    Console.WriteLine("Running method");
                    MethodRun(runForever);
                }

                Console.WriteLine("Finish");
            }).Wait();
        }

        /// <summary>
        /// Event log setup comes first because the following writes need its Source. The work
        /// itself is deferred to the timer so that OnStart returns quickly to the service
        /// controller.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            ConfigEventLog();
            WriteToEventLog("Service OnStart start", EventLogEntryType.Information);

            Args = args;

            // Timer is enabled before its handler is attached. The two-second first tick normally
            // arrives after both, so TimerElapsed is in place when it fires.
            timerInitial.Enabled = true;
            timerInitial.Elapsed += new System.Timers.ElapsedEventHandler(TimerElapsed);
            timerInitial.Start();

            WriteToEventLog("Service OnStart end", EventLogEntryType.Information);
        }

        /// <summary>
        /// Stops the timer at once so the handler runs only one time. Then it runs the full service
        /// path (config and run, running forever, not a simulation) and logs any exception as an
        /// Error entry. Stop ends the service once MethodRun returns or fails.
        /// </summary>
        private void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            timerInitial.Stop();
            timerInitial.Enabled = false;

            try
            {
                RunServiceThread(true, Args, true, false);
            }
            catch (Exception ex)
            {
                WriteToEventLog(ex.ToString(), EventLogEntryType.Error);
            }

            Stop();
        }

        /// <summary>
        /// Standard component disposal: the container exists only if InitializeComponent created
        /// one, hence the null check.
        /// </summary>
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
        }
    }

    /// <summary>
    /// Static access point for code that is not handed the SmartApp instance.
    /// </summary>
    public static class Shared
    {
        /// <summary>
        /// Assigned in SmartApp.Init just before the WebAPIController is built, and only when
        /// self-hosting. It stays null otherwise.
        /// </summary>
        public static Interfaces.ISmartApp SmartApp { get; set; }
    }

    /// <summary>
    /// Implements both the SQLite-specific and the core ISmartApp interfaces. Its properties hold
    /// the shared state that controllers read after being constructed with this instance.
    /// </summary>
    public class SmartApp : Interfaces.ISmartApp, Core.Interfaces.ISmartApp
    {
        public enum SageProduct
        {
            SQLiteGC = 4,
        }

        public enum DatabaseProviders { SQLNCLI, SQLOLEDB }

        public object Parameters { get; set; }

        public string _appName { get; set; }

        public string _pathToDatabase { get; set; }

        public string _serviceName { get; set; }
        public List<string> _serviceDependencies { get; set; }

        public string _licenseKey { get; set; }

        public string _appVersion { get; set; }

        public SageProduct _sageProduct { get; set; }

        public string _sageCompanyID { get; set; }

        public string _pathToLicense { get; set; }

        public string _machineID { get; set; }

        public string _fiscalNumber { get; set; }

        public bool SelfHostAPI { get; set; }

        /// <summary>
        /// Defaults to "http", so the license-settings fallback in Setup only applies when a caller
        /// sets it to null or empty.
        /// </summary>
        public string _apiProtocol { get; set; } = "http";

        /// <summary>
        /// Zero means unset; Setup then replaces it with the port from the license settings.
        /// </summary>
        public int _apiPort { get; set; }

        public string _connectionString { get; set; }
        
        public Engine Engine { get; set; }
        public Core.Models.License License { get; set; }
        public Core.Interfaces.ISettingsController Settings { get; set; }
        public Interfaces.ISageControllers SageControllers { get; set; }
        /// <summary>
        /// Core-interface view of SageControllers over the same backing property. Assigning through
        /// it requires the SQLite ISageControllers type; any other non-null value throws
        /// InvalidCastException.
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
        public FrameworkControllers FrameworkControllers { get; set; }
        public WebAPIController WebAPI { get; set; }
        public ConfigController Config { get; set; }
        public Interfaces.ILicensing<Core.Models.License> Licensing { get; set; }
        public LicenseSettings LicenseSettings { get; set; }
        public LogController LogController { get; set; }
        public DatabaseTypeUniversal DatabaseType { get; set; } = DatabaseTypeUniversal.SQLite;

        public NLog.Logger Logger { get; set; } = NLog.LogManager.GetCurrentClassLogger();

        // Properties
        public string appPath { get; set; } = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

        /// <summary>
        /// Engine-related flags start false.
        /// </summary>
        public bool SageApiNeedsRestart { get; set; } = false;
        public bool SageApiIsRestarting { get; set; } = false;

        public bool LicenseIsBeingChecked { get; set; } = false;

        /// <summary>
        /// Starts false, so IsInitialized stays false until something during the init path sets it
        /// true.
        /// </summary>
        public bool IsValidLicense { get; set; } = false;

        public bool displayErrors { get; set; } = true;

        public List<string> xAPIKeys { get; set; } = new List<string>();

        public bool IsValidConfig { get; set; } = true;
        public bool CheckLicense { get; set; } = true;

        /// <summary>
        /// Gates creation of controllers, the Web API and the periodic timers in Init. Both flags
        /// must be true.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return IsValidConfig && IsValidLicense;
            }
        }

        public List<string> DirectoriesAssemblyResolve { get; set; } = new List<string> { @"#BaseDirectoryRoot#SQLiteSoftware\bin\SQLitegc\" };

        public event EventHandler ShutdownApplication;

        public event EventHandler DataReady;

        public IDTO DTO { get; set; }

        public IHttpUtility HttpUtility { get; set; }

        public bool Debug { get; set; }

        #region Init
        /// <summary>
        /// Order matters in this method. The logger and engine exist before either init path runs,
        /// the init path decides IsInitialized, and only then are controllers and timers created.
        /// The license timer is started for the API path even when initialization failed. Unity
        /// registration and the ready notification always run last.
        /// </summary>
        public void Init(string appSecret, string appName, string appVersion, bool extensibility, bool enableAppCenter = true, bool enableRestartSageAPITimer = false, bool canShowMessages = true, bool openSettingsForm = false, bool openSmartLabelForm = false, Action applicationIsRunningMethod = null, bool exitOnError = false, StartupModule moduleParameters = null)
        {
            _appName = appName;
            _appVersion = appVersion;

            // Engine is created early because the timers used later in this method belong to it.
            Engine = new Engine(this);
            // Subscribing here guarantees the shutdown event has a handler before Setup may raise
            // it.
            ShutdownApplication += SmartApp_ShutdownApplication;

            LogController = new LogController(this);
            // NLog is configured to write to file first. Database logging is only added in Setup,
            // once the connection string exists.
            LogController.SetupNLog();

            LogController.DoConfigNLogWriteToFile();

            DTO = new SQLUtility(this);
            HttpUtility = new HTTPUtility();

            // Extensibility skips ConfigController, so Parameters must already be set by the
            // caller for Setup to build a connection string.
            if (extensibility)
            {
                InitExtensibility(moduleParameters);
            }
            else
            {
                InitAPI(canShowMessages, exitOnError, moduleParameters);
            }

            #region Engine setup
            if (IsInitialized)
            {
                FrameworkControllers = new FrameworkControllers(this);
                SageControllers = new SageControllers(this);

                #region WebAPI setup
                // Adds "DEMO" to xAPIKeys when Debug is on and it is not already listed.
                // Shared.SmartApp must be set before WebAPIController is constructed.
                if (SelfHostAPI)
                {
                    // In debug mode, create demo API key if does not exist
                    string DemoAPIKey = "DEMO";
                    if (Debug && this.xAPIKeys.Contains(DemoAPIKey) == false)
                    {
                        this.xAPIKeys.Add(DemoAPIKey);

                    }

                    Shared.SmartApp = this;

                    WebAPI = new WebAPIController(this);
                }
                #endregion

                #region RestartSageAPITimer
                // Each tick stops the timer, does the work and restarts it, so runs never overlap.
                // The interval counts from the end of one run to the next tick.
                if (enableRestartSageAPITimer)
                {
                    Engine.RestartSageAPITimer.Enabled = true;
                    Engine.RestartSageAPITimer.Elapsed += new System.Timers.ElapsedEventHandler((sender, e) =>
                    {
                        Engine.RestartSageAPITimer.Stop();
                        Engine.RestartSageAPITimer.Enabled = false;

                        Engine.RestartSageAPI();

                        Engine.RestartSageAPITimer.Enabled = true;
                        Engine.RestartSageAPITimer.Start();
                    });
                    Engine.RestartSageAPITimer.Start();
                }
                #endregion

                #region ApplicationIsRunning
                // Same stop-run-restart pattern. Exceptions from the callback are logged so the
                // timer is always restarted afterwards.
                if (applicationIsRunningMethod != null)
                {
                    Engine.ApplicationIsRunning.Enabled = true;
                    Engine.ApplicationIsRunning.Elapsed += new System.Timers.ElapsedEventHandler((sender, e) =>
                    {
                        Engine.ApplicationIsRunning.Stop();
                        Engine.ApplicationIsRunning.Enabled = false;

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
                #endregion
            }
            #endregion

            #region LicenseCheckTimer
            // Runs for the API path only, whatever IsInitialized is, so license checks continue
            // even if startup failed.
            if (!extensibility)
            {
                Engine.LicenseCheckTimer.Enabled = true;
                Engine.LicenseCheckTimer.Elapsed += new System.Timers.ElapsedEventHandler((sender, e) =>
                {
                    Engine.LicenseCheckTimer.Stop();   // stop it from calling event handler
                    Engine.LicenseCheckTimer.Enabled = false;

                    Engine.LicenseCheck();

                    Engine.LicenseCheckTimer.Enabled = true;
                    Engine.LicenseCheckTimer.Start();
                });
                Engine.LicenseCheckTimer.Start();
            }
            #endregion

            // UnityController needs the instance before RegisterTypes runs.
            UnityController.SmartApp = this;
            UnityController.RegisterTypes();
            EventManagerController.OnSmartAppReady();
        }

        /// <summary>
        /// Convenience overload that unpacks a parameter object into the main Init. A null argument
        /// throws before any state changes.
        /// </summary>
        public void Init(SmartAppInitParameters smartAppInitParameters)
        {
            if (smartAppInitParameters == null)
            {
                throw new ArgumentNullException(nameof(smartAppInitParameters));
            }

            Init(
                smartAppInitParameters.AppSecret,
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
                smartAppInitParameters.ModuleParameters
                );
        }

        /// <summary>
        /// No-op when nobody subscribes.
        /// </summary>
        protected virtual void OnDataReady(EventArgs e)
        {
            DataReady?.Invoke(this, e);
        }

        /// <summary>
        /// Empty handler; raising ShutdownApplication only has an effect through other subscribers.
        /// </summary>
        private void SmartApp_ShutdownApplication(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns true unconditionally, so both init paths always continue into Setup.
        /// </summary>
        private bool IsValidDatabase()
        {
            return true;
        }

        public void InitExtensibility(StartupModule moduleParameters = null)
        {
            if (IsValidDatabase())
            {
                Setup(true, moduleParameters);
            }
        }

        /// <summary>
        /// ConfigController.Init runs before Setup, and Setup then reads the Parameters it
        /// provides.
        /// </summary>
        public void InitAPI(bool canShowMessages = true, bool exitOnError = false, StartupModule moduleParameters = null)
        {
            Config = new ConfigController(this);
            Config.Init(canShowMessages);

            if (IsValidDatabase())
            {
                Setup(canShowMessages, moduleParameters);
            }
        }

        /// <summary>
        /// Any exception is logged and swallowed rather than rethrown, so Init carries on with
        /// whatever state was reached. The finally block logs completion on every path, including
        /// early returns.
        /// </summary>
        private void Setup(bool canShowMessages = true, StartupModule moduleParameters = null)
        {
            try
            {
                // Parameters must be a Models.ConfigParameters. For example, PathToDatabase
                // C:\data\app.db gives "Data Source=C:\data\app.db;Version=3;". A null Parameters
                // throws and ends up in the catch below.
                _connectionString = "Data Source=" + ((Models.ConfigParameters)Parameters).PathToDatabase + ";Version=3;";

                // Takes the first license entry whose AppName matches exactly; if none matches,
                // nothing else in Setup runs.
                LicenseSettings = LicenseUtility.LicenseSettings.FirstOrDefault(x => x.AppName == _appName);
                if (LicenseSettings == null)
                {
                    Logger.Error(Global.ErrorAppLicenseNotFound.Replace("#app#", _appName));
                    ShutdownApplication?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    if (_apiPort == 0)
                    {
                        // use license settings
                        _apiPort = LicenseSettings.WebAPIPort;
                    }

                    if (string.IsNullOrEmpty(_apiProtocol))
                    {
                        // use license settings
                        _apiProtocol = LicenseSettings.WebAPIProtocol;
                    }

                    // Table creation has to succeed before database logging is pointed at the same
                    // database; on failure the shutdown event fires and Setup returns.
                    var sqlUtility = new SQLUtility(this);
                    var result = sqlUtility.CreateUXSDTables();
                    if (result == false)
                    {
                        Logger.Info("Shutting down at " + GetType().Name +
                                    "." + System.Reflection.MethodBase.GetCurrentMethod().Name);

                        ShutdownApplication?.Invoke(this, EventArgs.Empty);
                        return;
                    }

                    // From here on, logs also go to the database described by the parsed
                    // connection string.
                    LogController.DoConfigNLogWriteToDatabase(SQLUtility.GetPropertiesFromConnectionString(_connectionString).ToString());
                    LogController.RegisterExceptionHandlers();
                    LogController.DeleteOldLogs();

                    #region Licensing Controller
                    Licensing = new LicensingController(this, canShowMessages);

                    Licensing.Init(true);
                    #endregion

                    Settings = new SettingsController(this);

                    Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");

                    // Defines the culture of the current thread - https://stackoverflow.com/a/23384017/458193
                    var specificCulture = new CultureInfo("pt-PT", false);
                    // Only the current thread's culture and UI culture become Portuguese
                    // (Portugal); other threads, such as timer callbacks, keep their own.
                    Thread.CurrentThread.CurrentCulture = specificCulture;
                    Thread.CurrentThread.CurrentUICulture = specificCulture;

                    // Forces the module parameters to report SQLite before modules see them. A
                    // null moduleParameters is passed on unchanged.
                    if (moduleParameters != null)
                    {
                        // Change DatabaseType
                        moduleParameters.DatabaseType = DatabaseTypeUniversal.SQLite;
                    }
                    InitializeModules(moduleParameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception during Setup");
            }
            finally
            {
                Logger.Info("=== SmartApp Setup completed ===");
            }
        }

        /// <summary>
        /// Parses the stored ADO connection string into its properties and rebuilds it as an Entity
        /// Framework connection string. It needs Setup to have set _connectionString.
        /// </summary>
        public string GetConnectionString()
        {
            return SQLUtility.GetEFConnectionString(SQLUtility.GetPropertiesFromConnectionString(_connectionString));
        }

        public void RestartAPI()
        {
            // The delegate does no work and returns null; any effect comes from ExecuteWhileInvoke
            // itself.
            Engine.ExecuteWhileInvoke(() =>
            {
                return null;
            });
        }

        /// <summary>
        /// Scans only the assemblies directly referenced by the entry assembly, not the ones they
        /// reference in turn. Every concrete IStartupModule in them is created and initialized. A
        /// failure stops the rest of that assembly's types but moves on to the next assembly.
        /// </summary>
        public void InitializeModules(StartupModule moduleParameters = null)
        {
            var baseAssembly = Assembly.GetEntryAssembly();

            // GetEntryAssembly can be null when there is no managed entry point, for example under
            // some hosts, so modules are skipped with a warning.
            if (baseAssembly == null)
            {
                Logger.Warn("Base assembly not found. Skipping module initialization.");
                return;
            }

            var referencedAssemblies = baseAssembly.GetReferencedAssemblies();

            foreach (AssemblyName referencedAssembly in referencedAssemblies)
            {
                try
                {
                    var assembly = Assembly.Load(referencedAssembly);

                    var types = assembly.GetTypes()
                        .Where(t => typeof(IStartupModule).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract);

                    foreach (var type in types)
                    {
                        object instance;
                        // A constructor taking the core ISmartApp is preferred and gets this
                        // instance. Otherwise a public parameterless constructor is required, and
                        // its absence throws into the general catch below.
                        var constructorWithISmartApp = type.GetConstructor(new[] { typeof(Core.Interfaces.ISmartApp) });
                        if (constructorWithISmartApp != null)
                        {
                            instance = constructorWithISmartApp.Invoke(new object[] { this });
                        }
                        else
                        {
                            instance = Activator.CreateInstance(type);
                        }
                        ((IStartupModule)instance).Initialize(moduleParameters);  // Call the Initialize method
                    }
                }
                catch (ReflectionTypeLoadException rtEx)
                {
                    // GetTypes failed because some types could not load. Each loader exception,
                    // with file name and fusion log where present, is collected into one error
                    // entry.
                    var errorDetails = new StringBuilder();
                    errorDetails.AppendLine("ReflectionTypeLoadException detected:");
                    errorDetails.AppendLine("Assembly: " + referencedAssembly.Name);
                    errorDetails.AppendLine("------------------------------------");

                    foreach (var loaderException in rtEx.LoaderExceptions)
                    {
                        errorDetails.AppendLine("LoaderException: " + loaderException.Message);

                        if (loaderException is FileNotFoundException fileNotFoundEx)
                        {
                            errorDetails.AppendLine("FileNotFoundException details:");
                            errorDetails.AppendLine("File Name: " + fileNotFoundEx.FileName);
                            errorDetails.AppendLine("Fusion Log: " + fileNotFoundEx.FusionLog);
                        }

                        if (loaderException.InnerException != null)
                        {
                            errorDetails.AppendLine("Inner Exception: " + loaderException.InnerException.Message);
                        }

                        errorDetails.AppendLine("------------------------------------");
                    }
                    Logger.Error(errorDetails.ToString(), "Error initializing module " + referencedAssembly.Name);

                    continue;  // Skip to the next assembly
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error initializing module " + referencedAssembly.Name);
                }
            }
        }
        #endregion
    }
}
