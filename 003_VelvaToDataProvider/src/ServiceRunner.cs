/*
 * Hosts a caller-supplied job either as a Windows service or directly from the console. Both
 * routes go through RunServiceThread, which runs MethodConfig and then optionally MethodRun on a
 * dedicated STA thread and blocks until they finish. As a service, OnStart names an event-log
 * source from the stored settings, and a one-shot two-second timer then starts the job so that
 * OnStart can return; the service stops itself once the job returns. Event-log writes rely on
 * ConfigEventLog having set the source, which only OnStart does, so direct runs pass isSimulation
 * to skip those writes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using VelvaTo.Core.Controllers;

namespace VelvaTo.DataProvider
{
    public class ServiceRunner : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;

        private EventLog ServiceRunnerEventLog { get; set; } = new EventLog("Application");

        private readonly System.Timers.Timer timerInitial;

        /// <summary>
        /// Is in simulation mode
        /// </summary>
        public bool IsSimulation { get; set; }

        public Action<string[]> MethodConfig { get; set; }

        public Action<bool> MethodRun { get; set; }

        public string AssemblyName { get; set; }

        public Dictionary<string, string> CompanyInfo { get; set; }
        public string[] Args { get; set; }

        public ServiceRunner()
        {
            InitializeComponent();
        }

        // Call on Program.cs or other
        public ServiceRunner(string assemblyName,
            Action<string[]> methodConfig,
            Action<bool> methodRun) : this()
        {
            this.AssemblyName = assemblyName;
            this.MethodConfig = methodConfig;
            this.MethodRun = methodRun;

            this.timerInitial = new System.Timers.Timer(2000); /*2 seconds*/
        }

        private void ConfigEventLog()
        {
            var iniFileController = IniFileController.GetInstance();

            var company = iniFileController.Read("Database");
            var databaseType = iniFileController.Read("DatabaseType");

            // Example: AssemblyName "Job", Database "Sales" and DatabaseType "SQLite" give the
            // source "Job.Sales - SQLite", so each configured database gets its own source.
            ServiceRunnerEventLog.Source = this.AssemblyName + "." + company + " - " + databaseType;
            if (!EventLog.SourceExists(ServiceRunnerEventLog.Source))
            {
                EventLog.CreateEventSource(ServiceRunnerEventLog.Source, ServiceRunnerEventLog.Log);
            }
        }

        private void WriteToEventLog(string message,
            EventLogEntryType eventLogEntryType = EventLogEntryType.Information)
        {
            ServiceRunnerEventLog.WriteEntry(message, eventLogEntryType);
        }

        public Task StartSTATask(Action action)
        {
            var tcs = new TaskCompletionSource<object>();
            // The action runs on a new STA thread, which Windows Forms dialogs and COM components
            // require. Any exception it throws is stored in the task instead of being lost with
            // the thread.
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

        // Call on Program.cs or other
        public void RunServiceThread(
            bool runThread,
            string[] args,
            bool runForever,
            bool isSimulation
        )
        {
            IsSimulation = isSimulation;

            // Runs on an STA thread
            var task = StartSTATask(() =>
            {
                if (!isSimulation)
                {
                    WriteToEventLog("Config start", EventLogEntryType.Information);
                }

                Console.WriteLine("Running config");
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
            });

            // Blocks the caller until the job finishes; an exception from MethodConfig or
            // MethodRun resurfaces here wrapped in an AggregateException.
            task.Wait();
        }

        protected override void OnStart(string[] args)
        {
            ConfigEventLog();

            WriteToEventLog("Service OnStart start", EventLogEntryType.Information);

            this.Args = args;

            // The timer delays the job by two seconds so that OnStart returns promptly to the
            // service control manager.
            timerInitial.Enabled = true;
            timerInitial.Elapsed += new ElapsedEventHandler(TimerElapsed);
            timerInitial.Start();

            WriteToEventLog("Service OnStart end", EventLogEntryType.Information);
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping the timer first makes it fire only once per start.
            this.timerInitial.Stop();
            this.timerInitial.Enabled = false;

            try
            {
                RunServiceThread(
                        true,
                        Args,
                        true,
                        false);
            }
            catch (Exception ex)
            {
                WriteToEventLog(ex.ToString(), EventLogEntryType.Error);
            }

            // The service stops itself once MethodRun returns or the job throws.
            Stop();
            // Under mono-service Stop only runs OnStop and the host waits on; end the process as
            // Program.Main does once ServiceBase.Run returns.
            Process.GetCurrentProcess().Kill();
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
        }
    }
}
