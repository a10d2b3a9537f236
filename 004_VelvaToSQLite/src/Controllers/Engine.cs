/*
 * Validates the configured SQLite database file and derives a hardware fingerprint, which it
 * stores in SmartApp._fiscalNumber. It also holds the app's timers and the periodic license check.
 * Initialize is what ConfigController.Verify calls: it checks the path, opens the database and
 * runs one query. It returns an HTTP-style status that tells the caller which step failed.
 * LicenseCheck builds a LicensingController and uses SmartApp.LicenseIsBeingChecked so two checks
 * do not run at once. The static helpers run a delegate either directly or on a pool thread.
 */
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Extensions;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.Interfaces;
using VelvaTo.SQLite.Models;
using System;
using System.Configuration;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Timers;

namespace VelvaTo.SQLite.Controllers
{
    public class Engine
    {
        private readonly ISmartApp SmartApp;

        /// <summary>
        /// The interval is in milliseconds: 4 × 60 × 60 × 1000 = 14,400,000, which is four hours. A
        /// new System.Timers.Timer does not run until it is started.
        /// </summary>
        public Timer RestartSageAPITimer { get; set; } = new Timer(4 * 60 * 60 * 1000);

        /// <summary>
        /// 30 × 1000 = 30,000 ms, which is thirty seconds.
        /// </summary>
        public Timer ApplicationIsRunning { get; set; } = new Timer(30 * 1000);

        /// <summary>
        /// 15 × 60 × 1000 = 900,000 ms, which is fifteen minutes.
        /// </summary>
        public Timer LicenseCheckTimer { get; set; } = new Timer(15 * 60 * 1000);

        public SystemSettings SystemSettings { get; set; } = new SystemSettings();

        public Engine()
        { }

        /// <summary>
        /// The parameterless constructor leaves SmartApp null. Members that log or read SmartApp
        /// need this overload.
        /// </summary>
        public Engine(ISmartApp smartApp) : this() => SmartApp = smartApp;

        /// <summary>
        /// Raises eventFired with the given args, then logs data as an error. Handlers do not
        /// receive data.
        /// </summary>
        protected virtual void OnEventMessageFired(EventArgs e, string data)
        {
            EventHandler handler = eventFired;
            handler?.Invoke(this, e);
            SmartApp.Logger.Error(data);
        }

        public event EventHandler eventFired;

        /// <summary>
        /// Builds the ini path by removing two extensions from the config file name:
        /// "App.exe.config" becomes "App.exe", then "App", giving "App.ini". pathToLicense is
        /// joined by plain concatenation, so it must end with a separator.
        /// </summary>
        private static string GetIniFile(string pathToLicense, string baseIniFile, string machineID)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string customIniFile = $"{pathToLicense}{Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(config.FilePath))}.ini";

            if (!File.Exists(customIniFile))
                File.Copy($"{pathToLicense}{baseIniFile}", customIniFile);

            string currentMachineID = new IniFileController(customIniFile).ReadManually("TERMINAL");

            // Writes TERMINAL only when it differs from machineID, so a matching file is left
            // untouched.
            if (machineID != currentMachineID)
                new IniFileController(customIniFile).WriteManually("TERMINAL", machineID);

            // Returns just the file name, not the full path.
            return Path.GetFileName(customIniFile);
        }

        /// <summary>
        /// Initialize the configuration
        /// </summary>
        /// <param name="parameters">The parameters</param>
        /// <returns>The SmartResponse</returns>
        public SmartResponse Initialize(object parameters)
        {
            SmartResponse result = null;
            var parameterInfo = (Models.ConfigParameters)parameters;

            // The checks run in order and each has its own status: a blank path gives 400, a
            // missing file gives 404, and any later failure gives 500 from the catch below.
            try
            {
                // Validar o caminho do arquivo
                if (string.IsNullOrWhiteSpace(parameterInfo.PathToDatabase))
                    return new SmartResponse
                    {
                        Status = HttpStatusCode.BadRequest,
                        Data = "Invalid path to database."
                    };

                // Verificar se o arquivo existe
                if (!File.Exists(parameterInfo.PathToDatabase))
                    return new SmartResponse
                    {
                        Status = HttpStatusCode.NotFound,
                        Data = $"Database file not found: {parameterInfo.PathToDatabase}"
                    };

                // Ler os primeiros bytes do arquivo
                using (var fileHeader = new FileStream(parameterInfo.PathToDatabase, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    byte[] headerBytes = new byte[16];
                    fileHeader.Read(headerBytes, 0, 16);
                    string header = Encoding.ASCII.GetString(headerBytes);
                }

                // Verificar a versão do banco de dados SQLite
                using (var connection = new SQLiteConnection($"Data Source={parameterInfo.PathToDatabase};Version=3;"))
                {
                    // A file that is not a readable SQLite database throws here or in the query.
                    // That lands in the catch as InternalServerError.
                    connection.Open();

                    using (var command = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type='table' LIMIT 1;", connection))
                    {
                        command.ExecuteScalar();
                    }
                }

                // Hashing errors other than NotImplementedException reach the outer catch. They
                // turn the whole result into InternalServerError even though the database opened.
                try { SmartApp._fiscalNumber = GetHash(); } catch (NotImplementedException) { } // no WMI under Mono

                result = new SmartResponse
                {
                    Status = HttpStatusCode.OK,
                    Data = "Database connection successful."
                };
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex);

                result = new SmartResponse
                {
                    Status = HttpStatusCode.InternalServerError,
                    Data = $"Database validation failed: {ex.Message}"
                };
            }

            return result;
        }

        /// <summary>
        /// Joins the first CPU ID, the first non-empty disk serial and the first active network
        /// MAC, then hashes them. This gives a stable ID for the machine.
        /// </summary>
        private static string GetHash()
        {
            var machineKey = "";

            // Takes the first interface that is up and not loopback. PhysicalAddress.ToString
            // gives bare hex digits, and the value is null when no interface qualifies.
            string macAddress = NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic
                    => nic.OperationalStatus == OperationalStatus.Up &&
                    nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(nic => nic.GetPhysicalAddress().ToString()).FirstOrDefault();

            // 2. Obter o ProcessorId
            string cpuId = "";
            using (var searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor"))
            {
                // Only the first processor returned is used.
                foreach (var item in searcher.Get())
                {
                    cpuId = item["ProcessorId"]?.ToString();
                    break;
                }
            }

            // 3. Obter o Serial Number do disco físico
            string diskSerial = "";
            using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_PhysicalMedia"))
            {
                // Disks are tried in order until one has a non-empty trimmed serial.
                foreach (var item in searcher.Get())
                {
                    diskSerial = item["SerialNumber"]?.ToString()?.Trim();
                    if (!string.IsNullOrEmpty(diskSerial))
                        break;
                }
            }

            // A missing part leaves its field empty. For example, with no network the text ends in
            // "|", so the hash still computes but gives a different value.
            string fingerprint = $"{cpuId}|{diskSerial}|{macAddress}";

            using (var sha256 = SHA256.Create())
            {
                byte[] hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(fingerprint));
                // BitConverter gives "AB-CD-…". Removing the dashes leaves 64 uppercase hex
                // characters for the 32-byte digest.
                machineKey = BitConverter.ToString(hashBytes).Replace("-", "");
            }

            return machineKey;
        }

        public void RestartSageAPI()
        {
            // Only sets the shared flag; whatever reads SageApiNeedsRestart does the actual
            // restart.
            SmartApp.SageApiNeedsRestart = true;
        }

        public bool LicenseCheck()
        {
            bool result = false;

            try
            {
                // Skips this call while another check is running. The flag is cleared in finally,
                // so a failed check does not block later ones.
                if (SmartApp.LicenseIsBeingChecked == false)
                {
                    try
                    {
                        SmartApp.LicenseIsBeingChecked = true;

                        // Before the app is initialized, the call does nothing beyond toggling the
                        // flag.
                        if (SmartApp.IsInitialized)
                        {
                            var licensingController = new LicensingController(SmartApp, false);
                            licensingController.Init(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        string innerExceptionMessage = ex.InnerException != null ? ex.InnerException.Message : string.Empty;
                        SmartApp.Logger.Error($"LicenseCheck Task. Error: {ex.Message}. InnerException: {innerExceptionMessage}. StackTrace: {ex.StackTrace}.");
                    }
                    finally
                    {
                        SmartApp.LicenseIsBeingChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {
                string innerExceptionMessage = ex.InnerException != null ? ex.InnerException.Message : string.Empty;
                SmartApp.Logger.Error($"LicenseCheck. Error: {ex.Message}. InnerException: {innerExceptionMessage}. StackTrace: {ex.StackTrace}.");
            }

            return result;
        }

        /// <summary>
        /// Runs the delegate on the calling thread and returns its result unchanged.
        /// </summary>
        public static SmartResponse ExecuteWhileInvoke(Func<SmartResponse> methodToExecute)
        {
            return methodToExecute.Invoke();
        }

        private void Engine_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The work runs on a pool thread. TaskScheduler.FromCurrentSynchronizationContext throws
        /// InvalidOperationException when the caller has no synchronization context, so this must
        /// be called from a thread that has one, such as a UI thread.
        /// </summary>
        public static void RunTaskAndCloseForm(Action<object[]> methodRun, params object[] parameters)
        {
            Task.Run(() =>
            {
                ExecuteWhileInvoke(() =>
                {
                    methodRun(parameters);

                    return null;
                });
            }).ContinueWith(task =>
            {
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
