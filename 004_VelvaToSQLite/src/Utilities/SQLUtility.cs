/*
 * Runs SQL against a local SQLite database through the connection string held by the injected app
 * object. Every command method opens its own connection, runs one statement and disposes the
 * connection, so no connection or transaction is shared between calls. Until that connection
 * string is set, those methods throw InvalidOperationException. CreateUXSDTables builds on
 * ExecuteCommand and AddColumnIfNotExists to create and seed the auxiliary tables, and can be
 * rerun without harm. IdentifyItemID_byGLN chains SearchDatabase lookups across the item tables.
 * Static helpers build connection strings, screen query text and double quotes in literals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelvaTo.SQLite.Utilities
{
    public partial class SQLUtility : VelvaTo.Core.Interfaces.IDTO
    {
        public const string _queryToSearchUXTables =
            "SELECT name AS TABLE_NAME\r\n" +
            "            FROM sqlite_master\r\n" +
            "            WHERE type = 'table'\r\n" +
            "              AND lower(name) LIKE 'ux%'\r\n" +
            "              AND (\r\n" +
            "                SELECT lower(name)\r\n" +
            "                FROM pragma_table_info(sqlite_master.name)\r\n" +
            "                WHERE pk = 1\r\n" +
            "                LIMIT 1\r\n" +
            "              ) = 'id'\r\n" +
            "            ORDER BY name;\r\n" +
            "            ";

        /// <summary>
        /// Views have no primary key, so only the "ux" name prefix is tested here.
        /// </summary>
        public const string _queryToSearchUXViews =
            "SELECT name AS TABLE_NAME\r\n" +
            "            FROM sqlite_master\r\n" +
            "            WHERE type = 'view'\r\n" +
            "              AND lower(name) LIKE 'ux%'\r\n" +
            "            ORDER BY name;\r\n" +
            "            ";

        /// <summary>
        /// One column/value pair for SearchDatabase, where Key is the column name and Value the
        /// text to match.
        /// </summary>
        public class SQLBuilderTextKey
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Source of the connection string and the logger used by every instance method, so it must
        /// be set before any query runs.
        /// </summary>
        private VelvaTo.Core.Interfaces.ISmartApp SmartApp { get; set; }
        public SQLUtility(VelvaTo.Core.Interfaces.ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        /// <summary>
        /// Parses a SQLite connection string into its builder so single settings, such as the data
        /// source, can be read or changed.
        /// </summary>
        public static System.Data.SQLite.SQLiteConnectionStringBuilder GetPropertiesFromConnectionString(string connectionString)
        {
            var settings = new System.Data.SQLite.SQLiteConnectionStringBuilder();
            try
            {
                // The setter parses the whole string and throws on malformed input. The error is
                // logged and the builder is still returned, so callers get no exception.
                settings.ConnectionString = connectionString;
            }
            catch (Exception ex)
            {
                // Log the exception as needed
                NLog.LogManager.GetCurrentClassLogger().Error(ex, "Invalid SQLite connection string");
            }
            return settings;
        }

        /// <summary>
        /// Builds a SQL Server connection string with Windows integrated authentication, e.g. "S1"
        /// and "D1" give "Data Source=S1;Initial Catalog=D1;Integrated Security=True".
        /// </summary>
        public static string GetProviderConnectionString(string serverName, string databaseName, string providerName)
        {
            var sqlBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder();
            sqlBuilder.DataSource = serverName;
            sqlBuilder.InitialCatalog = databaseName;
            sqlBuilder.IntegratedSecurity = true;

            return sqlBuilder.ToString();
        }

        /// <summary>
        /// Wraps the SQLite builder's string as the provider connection string of an Entity
        /// Framework EntityClient connection string.
        /// </summary>
        public static string GetEFConnectionString(System.Data.SQLite.SQLiteConnectionStringBuilder sqlBuilder)
        {
            var innerProvider = sqlBuilder.ToString();
            var entityBuilder = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder();
            entityBuilder.Provider = "MySql.Data.MySqlClient";
            entityBuilder.ProviderConnectionString = innerProvider;
            entityBuilder.Metadata = "res://*/EF.DatabaseModel.csdl|res://*/EF.DatabaseModel.ssdl|res://*/EF.DatabaseModel.msl";

            return entityBuilder.ToString();
        }

        /// <summary>
        /// Adds a column only when the table lacks it, which lets a schema that already exists gain
        /// new columns. Both names and the definition are put into the SQL text verbatim.
        /// </summary>
        public void AddColumnIfNotExists(string tableName, string columnName, string columnDefinition)
        {
            var dt = new System.Data.DataTable();
            using (var connection = new System.Data.SQLite.SQLiteConnection(SmartApp._connectionString))
            {
                connection.Open();
                using (var cmd = new System.Data.SQLite.SQLiteCommand($"PRAGMA table_info({tableName});", connection))
                using (var da = new System.Data.SQLite.SQLiteDataAdapter(cmd))
                {
                    da.Fill(dt);
                    // SQLite column names ignore case, so "reserves" counts as a match for
                    // "Reserves".
                    bool columnExists = dt.AsEnumerable().Any(r =>
                        r["name"].ToString().Equals(columnName, StringComparison.OrdinalIgnoreCase));

                    if (!columnExists)
                    {
                        // Runs on a second, separate connection while this one is still open.
                        ExecuteCommand($"ALTER TABLE {tableName} ADD COLUMN {columnName} {columnDefinition};");
                    }
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Runs one non-query statement, such as DDL or an insert, and discards the affected-row
        /// count.
        /// </summary>
        public void ExecuteCommand(string command, int connectionTimeout = 15)
        {
            if (string.IsNullOrEmpty(SmartApp._connectionString))
            {
                throw new InvalidOperationException("Database not initialized. Call Initialize() first.");
            }

            using (var connection = new System.Data.SQLite.SQLiteConnection(SmartApp._connectionString))
            {
                connection.Open();
                using (var dbCommand = new System.Data.SQLite.SQLiteCommand(command, connection))
                {
                    dbCommand.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Returns the first column of the first row. Both a NULL value and an empty result give
        /// null, so callers cannot tell them apart.
        /// </summary>
        public object ExecuteCommandScalar(string command, System.Data.IDbDataParameter[] parameters = null)
        {
            if (string.IsNullOrEmpty(SmartApp._connectionString))
            {
                throw new InvalidOperationException("Database not initialized. Call Initialize() first.");
            }

            using (var connection = new System.Data.SQLite.SQLiteConnection(SmartApp._connectionString))
            {
                connection.Open();
                using (var cmd = new System.Data.SQLite.SQLiteCommand(command, connection))
                {
                    // Parameters are added as given, so their names must match the placeholders in
                    // the command text.
                    if (parameters != null)
                    {
                        foreach (var param in parameters)
                            cmd.Parameters.Add(param);
                    }

                    var result = cmd.ExecuteScalar();
                    // Maps DBNull to null so callers only need a single null check.
                    return result == DBNull.Value ? null : result;
                }
            }
        }

        public static Dictionary<string, string> UXSDTables = new Dictionary<string, string> { };

        /// <summary>
        /// Creates the auxiliary tables and seeds their reference rows. CREATE TABLE IF NOT EXISTS
        /// and INSERT OR IGNORE make a rerun leave existing tables and rows unchanged. The first
        /// failing statement stops the rest; it is logged and false is returned, while tables made
        /// before it remain.
        /// </summary>
        public bool CreateUXSDTables()
        {
            bool result = true;
            try
            {
                // UX_SD_Log
                ExecuteCommand(@"CREATE TABLE IF NOT EXISTS UX_SD_Logs (
                    ID INTEGER PRIMARY KEY AUTOINCREMENT,
                    Key1 TEXT NOT NULL,
                    Key2 TEXT NOT NULL,
                    Value TEXT NOT NULL,
                    WorkstationID INTEGER NOT NULL,
                    SessionID INTEGER NOT NULL,
                    UserAlt INTEGER NOT NULL,
                    DtAlt TEXT NOT NULL
                );");

                // UX_SD_TransactionInfo
                ExecuteCommand(@"CREATE TABLE IF NOT EXISTS UX_SD_TransactionInfo (
                    ID INTEGER PRIMARY KEY AUTOINCREMENT,
                    TransDocument TEXT NOT NULL,
                    TransSerial TEXT NOT NULL,
                    TransDocNumber INTEGER NOT NULL,
                    Key1 TEXT NOT NULL,
                    Key2 TEXT NOT NULL,
                    Value TEXT NOT NULL,
                    WorkstationID INTEGER NOT NULL,
                    SessionID INTEGER NOT NULL,
                    UserAlt INTEGER NOT NULL,
                    DtAlt TEXT NOT NULL
                );");

                // UX_SD_ExtraData
                ExecuteCommand(@"CREATE TABLE IF NOT EXISTS UX_SD_ExtraData (
                    ID INTEGER PRIMARY KEY AUTOINCREMENT,
                    Entity TEXT NOT NULL,
                    EntityID TEXT NOT NULL,
                    Key1 TEXT NOT NULL,
                    Key2 TEXT NOT NULL,
                    Value TEXT NOT NULL,
                    WorkstationID INTEGER NOT NULL,
                    SessionID INTEGER NOT NULL,
                    UserAlt INTEGER NOT NULL,
                    DtAlt TEXT NOT NULL
                );");

                // UX_SD_SyncLogs
                ExecuteCommand(@"CREATE TABLE IF NOT EXISTS UX_SD_SyncLogs (
                    ID INTEGER PRIMARY KEY AUTOINCREMENT,
                    Entity TEXT NOT NULL,
                    EntityID TEXT NOT NULL,
                    Key1 TEXT NOT NULL,
                    Key2 TEXT NOT NULL,
                    Value TEXT NOT NULL,
                    WorkstationID INTEGER NOT NULL,
                    SessionID INTEGER NOT NULL,
                    UserAlt INTEGER NOT NULL,
                    DtAlt TEXT DEFAULT (datetime('now'))
                );");

                // UX_SD_Region
                ExecuteCommand(@"CREATE TABLE IF NOT EXISTS UX_SD_Region (
                    id INTEGER PRIMARY KEY,
                    desig TEXT NOT NULL
                );");

                // CountryCodes
                ExecuteCommand(@"CREATE TABLE IF NOT EXISTS CountryCodes (
                    CountryID TEXT PRIMARY KEY,
                    CountryKey TEXT DEFAULT '',
                    ISOCountryID TEXT DEFAULT '',
                    CountryName TEXT DEFAULT '',
                    EANUCCPrefix TEXT DEFAULT '',
                    FederalTaxIDFormat TEXT DEFAULT '',
                    FederalTaxScriptCode TEXT DEFAULT '',
                    UID TEXT DEFAULT '',
                    ChangeSetID REAL DEFAULT 0,
                    UserAlt INTEGER DEFAULT 0,
                    DtAlt TEXT,
                    HrAlt REAL DEFAULT 0
                );");

                // UX_SD_Country_Region
                ExecuteCommand(@"CREATE TABLE IF NOT EXISTS UX_SD_Country_Region (
                    CountryID TEXT NOT NULL,
                    UX_SD_RegionID INTEGER NOT NULL,
                    ISOCountryID TEXT,
                    PRIMARY KEY (CountryID, UX_SD_RegionID),
                    FOREIGN KEY (UX_SD_RegionID) REFERENCES UX_SD_Region(id)
                );");

                // Made before its seed row below, because the insert needs the table to exist.
                ExecuteCommand(@"CREATE TABLE IF NOT EXISTS UX_SD_Projects (
                    ID INTEGER PRIMARY KEY,
                    ProjectName TEXT
                );");

                // INSERT OR IGNORE skips the row when ID 0 already exists, so a rerun adds no
                // duplicate.
                ExecuteCommand(@"INSERT OR IGNORE INTO UX_SD_Projects (ID, ProjectName) VALUES (0, 'SmartApps');");

                // Insert default region
                ExecuteCommand(@"INSERT OR IGNORE INTO UX_SD_Region (id, desig) VALUES (1, 'UE');");

                // Keyed by currency code; ISO4217 holds the numeric code and DecimalPlaces the
                // minor-unit digits, e.g. 978 and 2 for EUR.
                ExecuteCommand(@"CREATE TABLE IF NOT EXISTS UX_SD_Currency_ISO (
                    CurrencyID TEXT PRIMARY KEY,
                    ISO4217 INTEGER NOT NULL,
                    DecimalPlaces REAL NOT NULL
                );");


                // Insert initial currency ISO codes
                ExecuteCommand(@"INSERT OR IGNORE INTO UX_SD_Currency_ISO (CurrencyID, ISO4217, DecimalPlaces) VALUES ('EUR', 978, 2);");
                ExecuteCommand(@"INSERT OR IGNORE INTO UX_SD_Currency_ISO (CurrencyID, ISO4217, DecimalPlaces) VALUES ('USD', 840, 2);");
                ExecuteCommand(@"INSERT OR IGNORE INTO UX_SD_Currency_ISO (CurrencyID, ISO4217, DecimalPlaces) VALUES ('GBP', 826, 2);");


                // Adicionar colunas se não existirem
                AddColumnIfNotExists("UX_SD_ExtraData", "OtherValue", "TEXT");
                // CREATE TABLE IF NOT EXISTS does not alter a table that already exists, so
                // columns added later go through AddColumnIfNotExists. A new table gets them at
                // this step too.
                AddColumnIfNotExists("UX_SD_ExtraData", "Reserves", "INTEGER DEFAULT 0");

                // ConfGeneric
                ExecuteCommand(@"CREATE TABLE IF NOT EXISTS ConfGeneric (
                    Key1 TEXT NOT NULL DEFAULT '',
                    Key2 TEXT NOT NULL DEFAULT '',
                    SettingValue TEXT NOT NULL DEFAULT '',
                    ExportToBranch INTEGER NOT NULL DEFAULT 0,
                    ExportToStore INTEGER NOT NULL DEFAULT 0,
                    ExportToHeadOffice INTEGER NOT NULL DEFAULT 0,
                    WorkstationID INTEGER NOT NULL DEFAULT 0,
                    SessionID INTEGER NOT NULL DEFAULT 0,
                    UserAlt INTEGER NOT NULL DEFAULT 0,
                    DtAlt TEXT,
                    HrAlt REAL NOT NULL DEFAULT 0,
                    PRIMARY KEY (Key1, Key2)
                );");
            }
            catch (Exception ex)
            {
                // Catching here means callers only see the boolean result, never the exception.
                SmartApp.Logger.Error(ex);
                result = false;
            }

            return result;
        }

        public int GetSQLYear()
        {
            return 2024;
        }

        public DateTime GetCurrentDate()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Keeps the date and drops the time of day, e.g. a call at 14:35 returns 00:00 of the same
        /// day in local time.
        /// </summary>
        public DateTime GetCurrentDateWithoutTime()
        {
            DateTime currentDate = GetCurrentDate();
            return new DateTime(currentDate.Year, currentDate.Month, currentDate.Day);
        }

        /// <summary>
        /// Same as ExecuteCommandScalar, but every exception, including the uninitialized-database
        /// one, is logged with the command text and null is returned. Null can therefore mean a
        /// NULL value, no rows or a failure.
        /// </summary>
        public object ExecuteScalarWithLogging(string command, int connectionTimeout = 15, params object[] parameters)
        {
            object result = null;

            try
            {
                if (string.IsNullOrEmpty(SmartApp._connectionString))
                {
                    throw new InvalidOperationException("Database not initialized. Call Initialize() first.");
                }

                using (var connection = new System.Data.SQLite.SQLiteConnection(SmartApp._connectionString))
                {
                    connection.Open();
                    using (var cmd = new System.Data.SQLite.SQLiteCommand(command, connection))
                    {
                        // Limits how long the statement may run on this command.
                        cmd.CommandTimeout = connectionTimeout;

                        if (parameters != null)
                        {
                            foreach (var param in parameters)
                            {
                                cmd.Parameters.Add(param);
                            }
                        }

                        result = cmd.ExecuteScalar();
                        return result == DBNull.Value ? null : result;
                    }
                }
            }
            catch (Exception ex)
            {
                SmartApp.Logger.Error(ex, "Error executing scalar command: " + command);
            }
            return null;
        }

        /// <summary>
        /// Returns false when any listed keyword appears as a whole word anywhere in the text,
        /// comments and string literals included. For example, "SELECT * FROM t WHERE s = 'set'"
        /// returns false, while "SELECT updated FROM t" passes because "updated" is not the whole
        /// word "update".
        /// </summary>
        public static bool IsValidSelectStatement(string input)
        {
            // Check if the input is a SELECT statement
            var cmds = new List<string>() { "drop", "delete", "update", "insert", "truncate", "alter", "create", "grant", "revoke", "execute", "merge", "set", "commit","rollback" };
            foreach(var cmd in cmds)
            {
                // \b needs a word boundary, and underscore counts as a word character, so
                // "update_x" does not match "update".
                if (Regex.IsMatch(input, $@"\b{cmd}\b", RegexOptions.IgnoreCase))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a SQL string literal, e.g. it's
        /// becomes it''s; a null input returns null.
        /// </summary>
        public static string EscapeString(string stringToEscape)
        {
            return stringToEscape?.Replace("'", "''");
        }

        /// <summary>
        /// Resolves a scanned code to an item ID by trying Item.ItemID, Item.BarCode,
        /// POSIdentity.POSItemID, ItemCustomer.CustomerItemID and ItemSupplier.ReorderID in that
        /// order. The first lookup for which SearchDatabase returns true supplies ItemID and stops
        /// the search.
        /// </summary>
        public bool IdentifyItemID_byGLN(string GLN, out string ItemID)
        {
            var itemId = "";
            var result = false;
            if (SearchDatabase("Item", new List<SQLBuilderTextKey> { new SQLBuilderTextKey { Key = "ItemID", Value = GLN } }, "ItemID", out itemId))
            { result = true; ItemID = itemId; return result; }
            if (SearchDatabase("Item", new List<SQLBuilderTextKey> { new SQLBuilderTextKey { Key = "BarCode", Value = GLN } }, "ItemID", out itemId))
            { result = true; ItemID = itemId; return result; }
            if (SearchDatabase("POSIdentity", new List<SQLBuilderTextKey> { new SQLBuilderTextKey { Key = "POSItemID", Value = GLN } }, "ItemID", out itemId))
            { result = true; ItemID = itemId; return result; }
            if (SearchDatabase("ItemCustomer", new List<SQLBuilderTextKey> { new SQLBuilderTextKey { Key = "CustomerItemID", Value = GLN } }, "ItemID", out itemId))
            { result = true; ItemID = itemId; return result; }
            if (SearchDatabase("ItemSupplier", new List<SQLBuilderTextKey> { new SQLBuilderTextKey { Key = "ReorderID", Value = GLN } }, "ItemID", out itemId))
            { result = true; ItemID = itemId; return result; }
            // On no match, ItemID gets whatever the last SearchDatabase call wrote to its out
            // value, and false is returned.
            ItemID = itemId;
            return result;
        }

        /// <summary>
        /// Like ExecuteCommand, but applies the timeout and parameters and returns how many rows
        /// the statement changed.
        /// </summary>
        public int ExecuteCommandCommandWithAffectedRows(string command, int connectionTimeout = 15, params System.Data.IDataParameter[] parameters)
        {
            int affectedRows = 0;

            if (string.IsNullOrEmpty(SmartApp._connectionString))
            {
                throw new InvalidOperationException("Database not initialized. Call Initialize() first.");
            }

            using (var connection = new System.Data.SQLite.SQLiteConnection(SmartApp._connectionString))
            {
                connection.Open();
                using (var cmd = new System.Data.SQLite.SQLiteCommand(command, connection))
                {
                    cmd.CommandTimeout = connectionTimeout;

                    if (parameters != null)
                    {
                        foreach (var param in parameters)
                        {
                            // Null entries are skipped, so callers may pass optional parameters
                            // without filtering them first.
                            if (param != null)
                                cmd.Parameters.Add(param);
                        }
                    }

                    // For UPDATE or DELETE the count is the number of rows changed; an update that
                    // matches no rows gives 0.
                    affectedRows = cmd.ExecuteNonQuery();
                }
                connection.Close();
            }

            return affectedRows;
        }

        /// <summary>
        /// Reads a whole result set into memory; a query with no rows returns a table that has its
        /// columns but no rows.
        /// </summary>
        public DataTable GetDataTable(string command, int connectionTimeout = 15, params object[] parameters)
        {
            if (string.IsNullOrEmpty(SmartApp._connectionString))
            {
                throw new InvalidOperationException("Database not initialized. Call Initialize() first.");
            }

            var dt = new DataTable();

            using (var connection = new System.Data.SQLite.SQLiteConnection(SmartApp._connectionString))
            {
                connection.Open();
                using (var cmd = new System.Data.SQLite.SQLiteCommand(command, connection))
                {
                    if (parameters != null)
                    {
                        foreach (var param in parameters)
                        {
                            cmd.Parameters.Add(param);
                        }
                    }

                    // Fill opens no connection of its own here, because the command's connection
                    // is already open; it closes with the using block.
                    using (var adapter = new System.Data.SQLite.SQLiteDataAdapter(cmd))
                    {
                        adapter.Fill(dt);
                    }
                }
            }

            return dt;
        }


        /// <summary>
        /// Builds a SQLite parameter for the methods above; a null value becomes DBNull, so it
        /// binds as SQL NULL.
        /// </summary>
        public System.Data.IDbDataParameter CreateParameter(string name, object value, System.Data.DbType type)
        {
            return new System.Data.SQLite.SQLiteParameter()
            {
                ParameterName = name,
                DbType = type,
                Value = value ?? DBNull.Value
            };
        }
    }
}
