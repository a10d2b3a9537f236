using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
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
        private readonly string _databaseFile = Path.Combine(Path.GetTempPath(), "fenvinex-" + Guid.NewGuid().ToString("N") + ".db");

        public TestApp(bool tSqlOnSQLite = true, bool createTables = true)
        {
            Logger = NLog.LogManager.GetLogger("FenviNexTests");
            _connectionString = "Data Source=" + _databaseFile;
            var sqlite = new VelvaTo.SQLite.Utilities.SQLUtility(this);
            DTO = tSqlOnSQLite ? new TSqlOnSQLiteDTO(sqlite) : (IDTO)sqlite;
            HttpUtility = new VelvaTo.SQLite.Utilities.HTTPUtility();
            if (createTables)
            {
                new SQL(this).CreateTables(Properties.Resources.CashSQLITE);
            }
        }

        public int Count(string table) => Convert.ToInt32(DTO.ExecuteScalar("SELECT COUNT(*) FROM " + table));

        public DataTable Rows(string query) => DTO.GetDataTable(query);

        public void Dispose()
        {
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

        private static string ToSQLite(string command) => command.Replace(" (nolock)", string.Empty).Replace("[dbo].", string.Empty);

        public void ExecuteCommand(string command, int connectionTimeout = 15) => _sqlite.ExecuteCommand(ToSQLite(command), connectionTimeout);
        public int ExecuteCommandCommandWithAffectedRows(string command, int connectionTimeout = 15, params IDataParameter[] parameters) => _sqlite.ExecuteCommandCommandWithAffectedRows(ToSQLite(command), connectionTimeout, parameters);
        public DataTable GetDataTable(string command, int connectionTimeout = 15, params object[] parameters) => _sqlite.GetDataTable(ToSQLite(command), connectionTimeout, parameters);
        public IDbDataParameter CreateParameter(string name, object value, DbType type) => _sqlite.CreateParameter(name, value, type);
        public object ExecuteScalar(string command, int connectionTimeout = 15, params object[] parameters) => _sqlite.ExecuteScalar(ToSQLite(command), connectionTimeout, parameters);
        public string GetISOCurrencyCode(string currencyID) => _sqlite.GetISOCurrencyCode(currencyID);
    }
}
