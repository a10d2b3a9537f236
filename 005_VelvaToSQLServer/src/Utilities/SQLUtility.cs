/*
 * Builds SQL Server and Entity Framework connection strings and runs commands and queries against
 * the connection string held by the injected ISmartApp. Every execution method opens its own
 * SqlConnection, runs one SqlCommand and disposes both, so no connection or transaction is shared
 * between calls. CreateUXSDTables calls ExecuteCommand in a fixed order to create the support
 * tables and seed their rows, and AddColumnIfNotExists wraps ExecuteCommand with an existence
 * check. The static helpers need no instance, while the instance methods need
 * SmartApp._connectionString to be set before they are used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;

using NLog;
using VelvaTo.Core.Interfaces;

namespace VelvaTo.SQLServer.Utilities
{
	public class SQLUtility : IDTO
	{
		/// <summary>
		/// Lists tables whose names start with ux in any letter case and whose primary key has a
		/// first column named id in any letter case, sorted by name; the joins match on table and
		/// constraint names only, not on schema.
		/// </summary>
		public const string _queryToSearchUXTables = @"
            SELECT t.TABLE_NAME
            FROM INFORMATION_SCHEMA.TABLES t
            INNER JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS tc
                ON t.TABLE_NAME = tc.TABLE_NAME
                AND tc.CONSTRAINT_TYPE = 'PRIMARY KEY'
            INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE kc
                ON tc.CONSTRAINT_NAME = kc.CONSTRAINT_NAME
                AND kc.ORDINAL_POSITION = 1
            WHERE LOWER(t.TABLE_NAME) LIKE 'ux%'
              AND LOWER(kc.COLUMN_NAME) = 'id'
            ORDER BY t.TABLE_NAME;
        ";

		/// <summary>
		/// Lists views whose names start with ux in any letter case, sorted by name.
		/// </summary>
		public const string _queryToSearchUXViews = "SELECT v.TABLE_NAME " +
							   "FROM INFORMATION_SCHEMA.VIEWS v " +
							   "WHERE lower(v.TABLE_NAME) LIKE 'ux%' " +
							   "ORDER BY v.TABLE_NAME";

		/// <summary>
		/// Static, so one dictionary is shared by every SQLUtility instance for the life of the
		/// process.
		/// </summary>
		public static Dictionary<string, string> UXSDTables = new Dictionary<string, string>();

		/// <summary>
		/// Supplies _connectionString and Logger; the connection string is read again on every
		/// call, so a change to it applies from the next call on.
		/// </summary>
		private ISmartApp SmartApp;

		public SQLUtility(ISmartApp smartApp)
		{
			SmartApp = smartApp;
		}

		/// <summary>
		/// A malformed string is logged instead of thrown, and the caller then gets a builder with
		/// no properties set, so check a property such as DataSource before using the result.
		/// </summary>
		public static SqlConnectionStringBuilder GetPropertiesFromConnectionString(string connectionString)
		{
			SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
			try
			{
				sqlBuilder.ConnectionString = connectionString;
			}
			catch (Exception ex)
			{
				LogManager.GetCurrentClassLogger().Error(ex, "Invalid SQL Server connection string");
			}
			return sqlBuilder;
		}

		/// <summary>
		/// Uses Windows integrated authentication with no user or password; serverName "SRV" and
		/// databaseName "DB" give "Data Source=SRV;Initial Catalog=DB;Integrated Security=True".
		/// </summary>
		public static string GetProviderConnectionString(string serverName, string databaseName, string providerName)
		{
			var builder = new SqlConnectionStringBuilder
			{
				DataSource = serverName,
				InitialCatalog = databaseName,
				IntegratedSecurity = true
			};

			return builder.ToString();
		}

		public static string GetEFConnectionString(SqlConnectionStringBuilder sqlBuilder)
		{
			string sqlConnectionString = sqlBuilder.ToString();
			var entityBuilder = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder
			{
				Provider = "System.Data.SqlClient",
				ProviderConnectionString = sqlConnectionString,
				Metadata = "res://*/EF.DatabaseModel.csdl|res://*/EF.DatabaseModel.ssdl|res://*/EF.DatabaseModel.msl"
			};
			return entityBuilder.ToString();
		}

		public void AddColumnIfNotExists(string tableName, string columnName, string columnDefinition)
		{
			// Names are quoted twice over: single quotes are doubled for the string comparison and
			// ] is doubled for the bracketed identifier, so a column named a]b becomes [a]]b].
			// columnDefinition is inserted verbatim and must be complete column text such as
			// NVARCHAR(MAX).
			string checkQuery = $@"
                IF NOT EXISTS (
                    SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS 
                    WHERE TABLE_NAME = '{EscapeString(tableName)}' AND COLUMN_NAME = '{EscapeString(columnName)}'
                )
                BEGIN
                    ALTER TABLE [{tableName?.Replace("]", "]]")}] ADD [{columnName?.Replace("]", "]]")}] {columnDefinition};
                END";

			ExecuteCommand(checkQuery);
		}

		/// <summary>
		/// connectionTimeout is applied as the command timeout in seconds, and the statement's row
		/// count is discarded.
		/// </summary>
		public void ExecuteCommand(string command, int connectionTimeout = 15)
		{
			// Fails before any connection is attempted when the connection string is null or
			// empty.
			if (string.IsNullOrEmpty(SmartApp._connectionString))
			{
				throw new InvalidOperationException("Database not initialized. Call Initialize() first.");
			}

			using (var connection = new SqlConnection(SmartApp._connectionString))
			{
				connection.Open();
				using (var sqlCmd = new SqlCommand(command, connection))
				{
					sqlCmd.CommandTimeout = connectionTimeout;
					sqlCmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Each SqlParameter can belong to only one command's collection, so build new ones, for
		/// example with CreateParameter, for each call.
		/// </summary>
		public object ExecuteCommandScalar(string command, IDbDataParameter[] parameters = null)
		{
			if (string.IsNullOrEmpty(SmartApp._connectionString))
			{
				throw new InvalidOperationException("Database not initialized. Call Initialize() first.");
			}

			using (var connection = new SqlConnection(SmartApp._connectionString))
			{
				connection.Open();
				using (var sqlCmd = new SqlCommand(command, connection))
				{
					if (parameters != null)
					{
						foreach (var param in parameters)
						{
							sqlCmd.Parameters.Add(param);
						}
					}
					var result = sqlCmd.ExecuteScalar();
					// Both an empty result set and a SQL NULL come back as null.
					return result == DBNull.Value ? null : result;
				}
			}
		}

		/// <summary>
		/// Creates the UX / SD tables if they do not exist
		/// </summary>
		public bool CreateUXSDTables()
		{
			// Returns true only when every step completes. Steps run in order and stop at the
			// first exception, and with no transaction any tables already created stay in place.
			bool SQLTablesCreated = true;
			// The order matters: UX_SD_Region must exist before UX_SD_Country_Region references
			// it, and each seed insert or added column needs its table first. Each step checks
			// sysobjects for a user table (xtype 'U') or an existing row, so running it again
			// changes nothing.
			try
			{
				// UX_SD_Logs
				ExecuteCommand(@"
                    IF NOT EXISTS (SELECT * FROM sysobjects WHERE name='UX_SD_Logs' AND xtype='U')
                    CREATE TABLE UX_SD_Logs (
                        ID INT IDENTITY(1,1) PRIMARY KEY,
                        Key1 NVARCHAR(255) NOT NULL,
                        Key2 NVARCHAR(255) NOT NULL,
                        Value NVARCHAR(MAX) NOT NULL,
                        WorkstationID INT NOT NULL,
                        SessionID INT NOT NULL,
                        UserAlt INT NOT NULL,
                        DtAlt DATETIME NOT NULL DEFAULT(GETDATE())
                    );
                ");

				// UX_SD_TransactionInfo
				ExecuteCommand(@"
                    IF NOT EXISTS (SELECT * FROM sysobjects WHERE name='UX_SD_TransactionInfo' AND xtype='U')
                    CREATE TABLE UX_SD_TransactionInfo (
                        ID INT IDENTITY(1,1) PRIMARY KEY,
                        TransDocument NVARCHAR(255) NOT NULL,
                        TransSerial NVARCHAR(50) NOT NULL,
                        TransDocNumber INT NOT NULL,
                        Key1 NVARCHAR(255) NOT NULL,
                        Key2 NVARCHAR(255) NOT NULL,
                        Value NVARCHAR(MAX) NOT NULL,
                        WorkstationID INT NOT NULL,
                        SessionID INT NOT NULL,
                        UserAlt INT NOT NULL,
                        DtAlt DATETIME NOT NULL DEFAULT(GETDATE())
                    );
                ");

				// UX_SD_ExtraData
				ExecuteCommand(@"
                    IF NOT EXISTS (SELECT * FROM sysobjects WHERE name='UX_SD_ExtraData' AND xtype='U')
                    CREATE TABLE UX_SD_ExtraData (
                        ID INT IDENTITY(1,1) PRIMARY KEY,
                        Entity NVARCHAR(255) NOT NULL,
                        EntityID NVARCHAR(255) NOT NULL,
                        Key1 NVARCHAR(255) NOT NULL,
                        Key2 NVARCHAR(255) NOT NULL,
                        Value NVARCHAR(MAX) NOT NULL,
                        WorkstationID INT NOT NULL,
                        SessionID INT NOT NULL,
                        UserAlt INT NOT NULL,
                        DtAlt DATETIME NOT NULL DEFAULT(GETDATE())
                    );
                ");

				// UX_SD_SyncLogs
				ExecuteCommand(@"
                    IF NOT EXISTS (SELECT * FROM sysobjects WHERE name='UX_SD_SyncLogs' AND xtype='U')
                    CREATE TABLE UX_SD_SyncLogs (
                        ID INT IDENTITY(1,1) PRIMARY KEY,
                        Entity NVARCHAR(255) NOT NULL,
                        EntityID NVARCHAR(255) NOT NULL,
                        Key1 NVARCHAR(255) NOT NULL,
                        Key2 NVARCHAR(255) NOT NULL,
                        Value NVARCHAR(MAX) NOT NULL,
                        WorkstationID INT NOT NULL,
                        SessionID INT NOT NULL,
                        UserAlt INT NOT NULL,
                        DtAlt DATETIME NOT NULL DEFAULT(GETDATE())
                    );
                ");

				// UX_SD_Region
				ExecuteCommand(@"
                    IF NOT EXISTS (SELECT * FROM sysobjects WHERE name='UX_SD_Region' AND xtype='U')
                    CREATE TABLE UX_SD_Region (
                        ID INT IDENTITY(1,1) PRIMARY KEY,
                        Desig NVARCHAR(255) NOT NULL
                    );
                ");

				// CountryCodes
				ExecuteCommand(@"
                    IF NOT EXISTS (SELECT * FROM sysobjects WHERE name='CountryCodes' AND xtype='U')
                    CREATE TABLE CountryCodes (
                        CountryID NVARCHAR(50) PRIMARY KEY,
                        CountryKey NVARCHAR(50) DEFAULT(''),
                        ISOCountryID NVARCHAR(10) DEFAULT(''),
                        CountryName NVARCHAR(100) DEFAULT(''),
                        EANUCCPrefix NVARCHAR(50) DEFAULT(''),
                        FederalTaxIDFormat NVARCHAR(100) DEFAULT(''),
                        FederalTaxScriptCode NVARCHAR(50) DEFAULT(''),
                        UID NVARCHAR(100) DEFAULT(''),
                        ChangeSetID FLOAT DEFAULT(0),
                        UserAlt INT DEFAULT(0),
                        DtAlt DATETIME DEFAULT(GETDATE()),
                        HrAlt FLOAT DEFAULT(0)
                    );
                ");

				// UX_SD_Country_Region
				ExecuteCommand(@"
                    IF NOT EXISTS (SELECT * FROM sysobjects WHERE name='UX_SD_Country_Region' AND xtype='U')
                    CREATE TABLE UX_SD_Country_Region (
                        CountryID NVARCHAR(50) NOT NULL,
                        UX_SD_RegionID INT NOT NULL,
                        ISOCountryID NVARCHAR(10),
                        PRIMARY KEY (CountryID, UX_SD_RegionID),
                        FOREIGN KEY (UX_SD_RegionID) REFERENCES UX_SD_Region(ID)
                    );
                ");

				// UX_SD_Projects
				ExecuteCommand(@"
                    IF NOT EXISTS (SELECT * FROM sysobjects WHERE name='UX_SD_Projects' AND xtype='U')
                    CREATE TABLE UX_SD_Projects (
                        ID INT PRIMARY KEY,
                        ProjectName NVARCHAR(255)
                    );
                ");

				// Initial row
				ExecuteCommand(@"
                    IF NOT EXISTS (SELECT 1 FROM UX_SD_Projects WHERE ProjectName='SmartApps')
                    INSERT INTO UX_SD_Projects (ID, ProjectName) VALUES (1, 'SmartApps');
                ");

				// UX_SD_Currency_ISO
				ExecuteCommand(@"
                    IF NOT EXISTS (SELECT * FROM sysobjects WHERE name='UX_SD_Currency_ISO' AND xtype='U')
                    CREATE TABLE UX_SD_Currency_ISO (
                        CurrencyID NVARCHAR(10) PRIMARY KEY,
                        ISO4217 INT NOT NULL,
                        DecimalPlaces INT NOT NULL
                    );
                ");

				// Initial data
				ExecuteCommand(@"
                    IF NOT EXISTS (SELECT 1 FROM UX_SD_Currency_ISO WHERE CurrencyID='EUR')
                    INSERT INTO UX_SD_Currency_ISO VALUES ('EUR', 978, 2);
                    IF NOT EXISTS (SELECT 1 FROM UX_SD_Currency_ISO WHERE CurrencyID='USD')
                    INSERT INTO UX_SD_Currency_ISO VALUES ('USD', 840, 2);
                    IF NOT EXISTS (SELECT 1 FROM UX_SD_Currency_ISO WHERE CurrencyID='GBP')
                    INSERT INTO UX_SD_Currency_ISO VALUES ('GBP', 826, 2);
                ");

				// UX_SD_ExtraData: OtherValue, Reserves
				AddColumnIfNotExists("UX_SD_ExtraData", "OtherValue", "NVARCHAR(MAX)");
				// The column is nullable, so rows that already exist get NULL and only rows
				// inserted later get 0.
				AddColumnIfNotExists("UX_SD_ExtraData", "Reserves", "INT DEFAULT 0");

				// ConfGeneric
				ExecuteCommand(@"
                    IF NOT EXISTS (SELECT * FROM sysobjects WHERE name='ConfGeneric' AND xtype='U')
                    CREATE TABLE ConfGeneric (
                        Key1 NVARCHAR(255) NOT NULL DEFAULT(''),
                        Key2 NVARCHAR(255) NOT NULL DEFAULT(''),
                        SettingValue NVARCHAR(MAX) NOT NULL DEFAULT(''),
                        ExportToBranch BIT NOT NULL DEFAULT(0),
                        ExportToStore BIT NOT NULL DEFAULT(0),
                        ExportToHeadOffice BIT NOT NULL DEFAULT(0),
                        WorkstationID INT NOT NULL DEFAULT(0),
                        SessionID INT NOT NULL DEFAULT(0),
                        UserAlt INT NOT NULL DEFAULT(0),
                        DtAlt DATETIME DEFAULT(GETDATE()),
                        HrAlt FLOAT NOT NULL DEFAULT(0),
                        PRIMARY KEY (Key1, Key2)
                    );
                ");
			}
			catch (Exception ex)
			{
				// The exception is logged and swallowed, so the caller sees only false.
				SmartApp.Logger.Error(ex);
				SQLTablesCreated = false;
			}

			return SQLTablesCreated;
		}

		public int GetSQLYear()
		{
			return 2024;
		}

		public DateTime GetCurrentDate()
		{
			// Reads the local machine clock, not the SQL Server clock.
			return DateTime.Now;
		}

		public DateTime GetCurrentDateWithoutTime()
		{
			DateTime now = GetCurrentDate();
			// Keeps the date and drops the time, so a reading of 14:35 becomes midnight of the
			// same day; the result has Kind Unspecified.
			return new DateTime(now.Year, now.Month, now.Day);
		}

		public static bool IsValidSelectStatement(string input)
		{
			// Returns false when any listed word appears as a whole word in any letter case. \b
			// stops "updated" from matching "update", but a column named Set does match. "SELECT
			// Name FROM T" gives true, and "SELECT * FROM T; DROP TABLE T" gives false. A null
			// input makes Regex.IsMatch throw.
			string[] forbiddenKeywords = { "drop", "delete", "update", "insert", "truncate", "alter", "create", "grant", "revoke", "execute", "merge", "set", "commit", "rollback" };
			return !forbiddenKeywords.Any(keyword =>
				Regex.IsMatch(input, @"\b" + keyword + @"\b", RegexOptions.IgnoreCase));
		}

		public static string EscapeString(string stringToEscape)
		{
			// Doubles each single quote, so "it's" becomes "it''s"; null is returned as null.
			return stringToEscape?.Replace("'", "''");
		}

		public IDbDataParameter CreateParameter(string name, object value, DbType type)
		{
			// Null becomes DBNull so the parameter sends SQL NULL, and DbType is set explicitly
			// instead of being inferred from the value.
			return (new SqlParameter()
			{
				ParameterName = name,
				DbType = type,
				Value = value ?? DBNull.Value
			});
		}

		/// <summary>
		/// Executes a command and returns the number of affected rows
		/// </summary>
		public int ExecuteCommandCommandWithAffectedRows(string command, int connectionTimeout = 15, params IDataParameter[] parameters)
		{
			int affectedRows;
			// Unlike ExecuteCommand, this does not check the connection string first, so an empty
			// one fails at Open.
			using (var sqlCn = new SqlConnection(SmartApp._connectionString))
			using (var sqlCmd = new SqlCommand(command, sqlCn))
			{
				sqlCmd.CommandType = CommandType.Text;
				sqlCmd.CommandTimeout = connectionTimeout;

				if (parameters != null)
				{
					foreach (var parameter in parameters)
						sqlCmd.Parameters.Add(parameter);
				}

				sqlCn.Open();
				// With SET NOCOUNT ON in the command, ExecuteNonQuery returns -1 instead of a row
				// count.
				affectedRows = sqlCmd.ExecuteNonQuery();
			}
			return affectedRows;
		}

		/// <summary>
		/// Generic method to return a DataTable with all the rows returned
		/// </summary>
		public DataTable GetDataTable(string command, int connectionTimeout = 15, params object[] parameters)
		{
			// Values are bound by position as @p0, @p1 and so on, so GetDataTable("SELECT * FROM T
			// WHERE A=@p0 AND B=@p1", 15, 5, "x") binds 5 and "x". connectionTimeout must be
			// passed explicitly before any values.
			using (var sqlCn = new SqlConnection(SmartApp._connectionString))
			using (var sqlCmd = new SqlCommand(command, sqlCn))
			{
				sqlCmd.CommandType = CommandType.Text;
				sqlCmd.CommandTimeout = connectionTimeout;

				if (parameters?.Length > 0)
				{
					for (int i = 0; i < parameters.Length; i++)
					{
						// A parameter object (CreateParameter, SqlParameter) is added as it is; AddWithValue
						// infers the SQL type from each other value's CLR type, and null is sent as DBNull.
						if (parameters[i] is IDbDataParameter parameter)
							sqlCmd.Parameters.Add(parameter);
						else
							sqlCmd.Parameters.AddWithValue(string.Format("@p{0}", i), parameters[i] ?? DBNull.Value);
					}
				}

				DataTable table = new DataTable();
				using (var adapter = new SqlDataAdapter(sqlCmd))
				{
					// Fill opens the closed connection itself and closes it again afterwards.
					adapter.Fill(table);
				}
				return table;
			}
		}

		/// <summary>
		/// Executes a scalar query and returns the first column of the first row
		/// </summary>
		public object ExecuteScalar(string command, int connectionTimeout = 15, params object[] parameters)
		{
			object result;

			using (var sqlCn = new SqlConnection(SmartApp._connectionString))
			using (var sqlCmd = new SqlCommand(command, sqlCn))
			{
				sqlCmd.CommandType = CommandType.Text;
				sqlCmd.CommandTimeout = connectionTimeout;

				if (parameters != null)
				{
					// Parameters.Add(object) accepts only SqlParameter instances, so unlike
					// GetDataTable, raw values passed here throw InvalidCastException.
					foreach (var parameter in parameters)
						sqlCmd.Parameters.Add(parameter);
				}

				sqlCn.Open();
				result = sqlCmd.ExecuteScalar();
			}
			return result == DBNull.Value ? null : result;
		}

		/// <summary>
		/// Returns null on failure after logging the command text, and null also stands for an
		/// empty result or a SQL NULL.
		/// </summary>
		public object ExecuteScalarWithLogging(string command, int connectionTimeout = 15, params object[] parameters)
		{
			try
			{
				return ExecuteScalar(command, connectionTimeout, parameters);
			}
			catch (Exception ex)
			{
				SmartApp.Logger.Error(ex, $"Error executing scalar command: {command}");
			}
			return null;
		}

		/// <summary>
		/// The ISO 4217 numeric code of a currency, e.g. "978" for EUR; null when the currency is not
		/// in UX_SD_Currency_ISO.
		/// </summary>
		public string GetISOCurrencyCode(string currencyID)
		{
			return ExecuteScalar("SELECT ISO4217 FROM UX_SD_Currency_ISO WHERE CurrencyID = @CurrencyID;", 15,
				CreateParameter("@CurrencyID", currencyID, DbType.String))?.ToString();
		}
	}
}
