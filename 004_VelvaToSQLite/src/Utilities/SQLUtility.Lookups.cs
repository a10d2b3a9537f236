/*
 * The scalar lookups of SQLUtility: a single value by query, one column of the first row matching
 * column/value pairs in a table, and the ISO 4217 numeric code of a currency from
 * UX_SD_Currency_ISO. Values are bound as parameters; table and column names come from the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace VelvaTo.SQLite.Utilities
{
    public partial class SQLUtility
    {
        /// <summary>
        /// Returns the first column of the first row, with the timeout and parameters applied; a NULL
        /// value or no row gives null.
        /// </summary>
        public object ExecuteScalar(string command, int connectionTimeout = 15, params object[] parameters)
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
                    cmd.CommandTimeout = connectionTimeout;

                    if (parameters != null)
                    {
                        foreach (var param in parameters)
                        {
                            cmd.Parameters.Add(param);
                        }
                    }

                    var result = cmd.ExecuteScalar();
                    return result == DBNull.Value ? null : result;
                }
            }
        }

        /// <summary>
        /// Reads returnColumn of the first row of table where every key column equals its value.
        /// Returns true and the value as text when a non-NULL value is found; otherwise false and an
        /// empty value. Errors, such as a missing table, are logged and count as not found.
        /// </summary>
        public bool SearchDatabase(string table, List<SQLBuilderTextKey> keys, string returnColumn, out string value)
        {
            var where = string.Join(" AND ", keys.Select((key, index) => $"{key.Key} = @p{index}"));
            var parameters = keys.Select((key, index) => CreateParameter($"@p{index}", key.Value, DbType.String)).ToArray<object>();

            var result = ExecuteScalarWithLogging($"SELECT {returnColumn} FROM {table} WHERE {where} LIMIT 1;", 15, parameters);

            value = result?.ToString() ?? string.Empty;
            return result != null;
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
