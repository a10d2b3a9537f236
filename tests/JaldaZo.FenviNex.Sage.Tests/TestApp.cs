/*
 * Provides test doubles for the module. TestApp supplies the host app interface on a throwaway
 * SQLite file, by default reached through TSqlOnSQLiteDTO so that SQL Server-style statements run
 * on SQLite. LoopbackServer stands in for HTTP services on a free local port. A test creates a
 * TestApp in a using block, may wrap its DTO, and hands it to the code under test. It then reads
 * results back through Count and Rows, and disposal deletes the database file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JaldaZo.FenviNex.Sage.Utilities;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Models;

namespace JaldaZo.FenviNex.Sage.Tests
{
    /// <summary>
    /// The app object the module gets from its host, here on a fresh SQLite database (004's SQLUtility) with
    /// the tables of CashSQLITE.
    /// </summary>
    public sealed class TestApp : ISmartApp, IDisposable
    {
        /// <summary>
        /// A GUID in "N" format (32 hex digits, no dashes) gives each instance its own file in the
        /// temp folder, so two TestApps never open the same database.
        /// </summary>
        private readonly string _databaseFile = Path.Combine(Path.GetTempPath(), "fenvinex-" + Guid.NewGuid().ToString("N") + ".db");

        /// <summary>
        /// Passing tSqlOnSQLite false hands the raw SQLUtility to callers, which the EntityLog test
        /// relies on. Passing createTables false leaves the new file without the CashSQLITE tables.
        /// </summary>
        public TestApp(bool tSqlOnSQLite = true, bool createTables = true)
        {
            Logger = NLog.LogManager.GetLogger("FenviNexTests");
            // The connection string is set before the SQLUtility is constructed from this app, so
            // it is already in place when the utility receives the app.
            _connectionString = "Data Source=" + _databaseFile;
            var sqlite = new VelvaTo.SQLite.Utilities.SQLUtility(this);
            // The cast gives both branches of the conditional the common type IDTO.
            DTO = tSqlOnSQLite ? new TSqlOnSQLiteDTO(sqlite) : (IDTO)sqlite;
            HttpUtility = new VelvaTo.SQLite.Utilities.HTTPUtility();
            if (createTables)
            {
                new SQL(this).CreateTables(Properties.Resources.CashSQLITE);
            }
        }

        /// <summary>
        /// The table name is concatenated into the query, so callers pass fixed table names only.
        /// Convert.ToInt32 turns the scalar COUNT(*) result into an int.
        /// </summary>
        public int Count(string table) => Convert.ToInt32(DTO.ExecuteScalar("SELECT COUNT(*) FROM " + table));

        public DataTable Rows(string query) => DTO.GetDataTable(query);

        public void Dispose()
        {
            // Clearing the SQLite connection pools and running a full collection with pending
            // finalizers releases handles still held by connections, which lets the file delete go
            // through. An IOException is swallowed and leaves the file behind in the temp folder.
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            try { File.Delete(_databaseFile); } catch (IOException) { }
        }

        public NLog.Logger Logger { get; set; }
        public IDTO DTO { get; set; }
        public IHttpUtility HttpUtility { get; set; }
        public ISageControllers SageControllers { get; set; }
        public bool Debug { get; set; }
        public string _appName { get; set; } = "FenviNexTests";
        public string _appVersion { get; set; }
        public string _connectionString { get; set; }
        public string _fiscalNumber { get; set; }
        public string _machineID { get; set; }
        public string _serviceName { get; set; }
        public List<string> _serviceDependencies { get; set; }
        public bool SelfHostAPI { get; set; }
        public int _apiPort { get; set; }
        public string _apiProtocol { get; set; }
        public List<string> xAPIKeys { get; set; }
        public bool displayErrors { get; set; }
        public object Parameters { get; set; }
        public bool IsValidConfig { get; set; }
        public bool IsValidLicense { get; set; }
        /// <summary>
        /// Always reports true, and Init below does nothing, so no setup beyond the constructor
        /// runs.
        /// </summary>
        public bool IsInitialized => true;
        public bool SageApiNeedsRestart { get; set; }
        public bool LicenseIsBeingChecked { get; set; }
        public void Init(SmartAppInitParameters smartAppInitParameters) { }
    }

    /// <summary>
    /// Runs the module's SQL Server statements on SQLite: drops the two T-SQL decorations SQLite rejects
    /// ("(nolock)" hints and the "[dbo]." schema) and hands everything else to 004's SQLUtility unchanged.
    /// </summary>
    public sealed class TSqlOnSQLiteDTO : IDTO
    {
        private readonly IDTO _sqlite;

        public TSqlOnSQLiteDTO(IDTO sqlite) { _sqlite = sqlite; }

        /// <summary>
        /// Performs plain text replacement over the whole command, string literals included. For
        /// example, "SELECT * FROM [dbo].T (nolock)" becomes "SELECT * FROM T". Only " (nolock)"
        /// with its leading space is removed, so "(nolock)" written without a space before it
        /// stays.
        /// </summary>
        private static string ToSQLite(string command) => command.Replace(" (nolock)", string.Empty).Replace("[dbo].", string.Empty);

        public void ExecuteCommand(string command, int connectionTimeout = 15) => _sqlite.ExecuteCommand(ToSQLite(command), connectionTimeout);
        public int ExecuteCommandCommandWithAffectedRows(string command, int connectionTimeout = 15, params IDataParameter[] parameters) => _sqlite.ExecuteCommandCommandWithAffectedRows(ToSQLite(command), connectionTimeout, parameters);
        public DataTable GetDataTable(string command, int connectionTimeout = 15, params object[] parameters) => _sqlite.GetDataTable(ToSQLite(command), connectionTimeout, parameters);
        /// <summary>
        /// CreateParameter and GetISOCurrencyCode take no SQL text, so they are forwarded
        /// untouched; parameters of the other calls are forwarded untouched too.
        /// </summary>
        public IDbDataParameter CreateParameter(string name, object value, DbType type) => _sqlite.CreateParameter(name, value, type);
        public object ExecuteScalar(string command, int connectionTimeout = 15, params object[] parameters) => _sqlite.ExecuteScalar(ToSQLite(command), connectionTimeout, parameters);
        public string GetISOCurrencyCode(string currencyID) => _sqlite.GetISOCurrencyCode(currencyID);
    }

    /// <summary>
    /// An HTTP server on the loopback address for the code whose service address is a setting: answers each
    /// request with the handler's status and JSON body and keeps "METHOD path?query" of each request.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public string Url { get; }
        public List<string> Requests { get; } = new List<string>();

        /// <summary>
        /// Picks a port by binding a TcpListener to port 0, reading the port the system chose and
        /// stopping it. The constructor then registers that URL with the HttpListener and starts
        /// one background thread, which serves requests one at a time in arrival order.
        /// </summary>
        public LoopbackServer(Func<HttpListenerRequest, (int status, string body)> answer)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    // Closing the listener in Dispose makes GetContext throw, which ends the loop
                    // and the thread. As a background thread it also does not keep the test
                    // process alive.
                    try { context = _listener.GetContext(); } catch (Exception) { return; }
                    // The request is recorded under a lock on the list before the handler runs. A
                    // GET to "/?id=p1" is stored as "GET /?id=p1".
                    lock (Requests) Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                    var (status, body) = answer(context.Request);
                    // A null body from the handler is sent as an empty response, always labelled
                    // as JSON.
                    var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Close();
    }
}
