/*
 * Hosts the program as a Windows service. OnStart sets up an event log source from ini settings,
 * stores the start arguments and arms a timer. After the timer's 2-second delay, TimerElapsed runs
 * the injected configuration action and then the run action on a dedicated STA thread. It blocks
 * until both return, then stops the service. ConfigEventLog must run before any event log write,
 * because it is what sets the log Source; simulation runs skip event log writes so they do not
 * depend on that step.
 */
using Microsoft.Owin.Hosting;
using VelvaTo.Core.Controllers;
using VelvaTo.SQLServer.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace VelvaTo.SQLServer
{
    public class ServiceRunner : ServiceBase
    {
        public Action<string[]> MethodConfig { get; set; }
        public Action<bool> MethodRun { get; set; }
        public string AssemblyName { get; set; }
        public Dictionary<string, string> CompanyInfo { get; set; } = null;
        public string[] Args { get; set; } = null;
        public bool IsSimulation { get; set; } = false;
        /// <summary>
        /// Bound to the "Application" log; WriteToEventLog depends on ConfigEventLog having set
        /// Source first.
        /// </summary>
        private System.Diagnostics.EventLog ServiceRunnerEventLog { get; set; } = new System.Diagnostics.EventLog("Application");
        /// <summary>
        /// Only the four-argument constructor creates this timer, so OnStart needs a ServiceRunner
        /// built that way.
        /// </summary>
        private readonly System.Timers.Timer timerInitial;
        private ISmartApp SmartApp;
        private IContainer components;

        /// <summary>
        /// Public Constructor for ServiceBase.  
        /// - Put all of your Initialization code here.  
        /// </summary>
        public ServiceRunner()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so InitializeComponent runs before these
        /// fields are assigned.
        /// </summary>
        public ServiceRunner(string assemblyName, Action<string[]> methodConfig, Action<bool> methodRun, ISmartApp smartApp) : this()
        {
            SmartApp = smartApp;
            this.AssemblyName = assemblyName;
            this.MethodConfig = methodConfig;
            this.MethodRun = methodRun;
            timerInitial = new System.Timers.Timer(2000);
        }

        /// <summary>
        /// The source is built from AssemblyName and two ini values; for example AssemblyName
        /// "App", Database "Db" and DatabaseType "T" give "App.Db - T". It is registered under the
        /// Application log only if missing, which normally needs administrative rights.
        /// </summary>
        private void ConfigEventLog()
        {
            IniFileController iniFileController = IniFileController.GetInstance();
            var database = iniFileController.Read("Database");
            var databaseType = iniFileController.Read("DatabaseType");
            ServiceRunnerEventLog.Source = AssemblyName + "." + database + " - " + databaseType;
            if (!EventLog.SourceExists(ServiceRunnerEventLog.Source))
            {
                EventLog.CreateEventSource(ServiceRunnerEventLog.Source, ServiceRunnerEventLog.Log);
            }
        }

        private void WriteToEventLog(string message, EventLogEntryType eventLogEntryType = EventLogEntryType.Information)
        {
            ServiceRunnerEventLog.WriteEntry(message, eventLogEntryType);
        }

        /// <summary>
        /// Runs the action on a new STA thread and returns a task that completes when it ends. An
        /// exception from the action is stored in the task, so a caller's Wait rethrows it wrapped
        /// in an AggregateException.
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
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }

        /// <summary>
        /// Wait blocks the calling thread until configuration and, if requested, the run action
        /// have returned. runForever is passed straight to MethodRun.
        /// </summary>
        public void RunServiceThread(bool runThread, string[] args, bool runForever, bool isSimulation)
        {
            IsSimulation = isSimulation;
            this.StartSTATask(new Action(() =>
            {
                if (!isSimulation)
                {
                    WriteToEventLog("Config start", EventLogEntryType.Information);
                }
                Console.WriteLine("Running config");
                // Configuration always runs before the run action; the run action is skipped
                // entirely when runThread is false.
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
            })).Wait();
        }

        /// <summary>
        /// <para>Dispose of objects that need it here.</para>
        /// </summary>
        /// <param name="disposing">Whether or not disposing is going on.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent leaves components unset, so the null check keeps disposal from
            // failing.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }


        /// <summary>
        /// <para>On Start: Put startup code here.</para>
        /// # Start should not block. Do not perform a lengthy task in Start.  
        /// # Start up code  
        ///   Add code here to start your service. This method should set things 
        ///   in motion so your service can do its work.
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            // Must come first so the following WriteToEventLog calls have a Source.
            ConfigEventLog();
            WriteToEventLog("Service OnStart start");
            // Kept for TimerElapsed, because OnStart returns before the work begins.
            Args = args;
            timerInitial.Enabled = true;
            timerInitial.Elapsed += new System.Timers.ElapsedEventHandler(this.TimerElapsed);
            timerInitial.Start();
            WriteToEventLog("Service OnStart end");
        }

        /// <summary>
        /// Stopping the timer first makes it one-shot. Otherwise its 2000 ms interval would fire
        /// again while RunServiceThread is still blocking. Failures are written to the event log as
        /// Error entries instead of escaping the handler.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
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
            // Reached only after RunServiceThread returns or throws, so with runForever the
            // service stops only when MethodRun itself returns.
            this.Stop();
        }
    }
}
