/*
 * Stores and reads JSON settings in the ConfGeneric table, keyed by Key1 and Key2. The untyped
 * read returns the raw SettingValue scalar. The generic overloads deserialize it with Json.NET;
 * when arguments are omitted, they use "Settings" as Key2 and then the app name as Key1.
 * SetLocalSetttings always writes under the app name and "Settings", so it pairs with the
 * parameterless GetLocalSettings<T>.
 */
using Newtonsoft.Json;
using VelvaTo.Core.Interfaces;
using VelvaTo.SQLite.Utilities;
using System.Data;
using System.Data.SQLite;

namespace VelvaTo.SQLite.Controllers
{
    public class SettingsController : ISettingsController
    {
        private static string Key2Settings = "Settings";
        private ISmartApp SmartApp;

        public SettingsController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        public object GetLocalSettings(string key1, string key2, JsonConverter jsonConverter = default)
        {
            // The keys are bound as parameters rather than spliced into the SQL. Without ORDER BY,
            // limit 1 returns whichever matching row SQLite yields first.
            var parameters = new IDbDataParameter[]
            {
                new SQLiteParameter("@key1", DbType.String) { Value = key1 },
                new SQLiteParameter("@key2", DbType.String) { Value = key2 }
            };
            var query = "select SettingValue from ConfGeneric where Key1 = @key1 and Key2 = @key2 limit 1;";
            return new SQLUtility(SmartApp).ExecuteCommandScalar(query, parameters);
        }

        public T GetLocalSettings<T>(string key1, string key2, JsonConverter jsonConverter = default)
        {
            var jsonDataString = GetLocalSettings(key1, key2, jsonConverter)?.ToString();
            // No row, a null value or a blank string gives default(T) instead of throwing, e.g.
            // null for a class or 0 for int.
            if (!string.IsNullOrWhiteSpace(jsonDataString))
            {
                if (jsonConverter == default)
                {
                    return JsonConvert.DeserializeObject<T>(jsonDataString);
                }
                return JsonConvert.DeserializeObject<T>(jsonDataString, jsonConverter);
            }
            return default;
        }

        public T GetLocalSettings<T>(string key1, JsonConverter jsonConverter = default)
        {
            return GetLocalSettings<T>(key1, Key2Settings, jsonConverter);
        }

        public T GetLocalSettings<T>(JsonConverter jsonConverter = default)
        {
            return GetLocalSettings<T>(SmartApp._appName, Key2Settings, jsonConverter);
        }

        public void SetLocalSetttings<T>(T settingsObject)
        {
            // The object is serialized with default Json.NET settings and no converter.
            var jsonData = JsonConvert.SerializeObject(settingsObject);

            var parameters = new IDbDataParameter[]
            {
                new SQLiteParameter("@key1", DbType.String) { Value = SmartApp._appName },
                new SQLiteParameter("@key2", DbType.String) { Value = Key2Settings },
                new SQLiteParameter("@jsonData", DbType.String) { Value = jsonData }
            };

            // INSERT OR REPLACE deletes any row that conflicts on a uniqueness constraint and
            // inserts this one. Every column is rewritten, including the fixed export flags, the
            // IDs set to 1 and DtAlt set to CURRENT_TIMESTAMP.
            var query = @"
                INSERT OR REPLACE INTO ConfGeneric
                (
                    Key1,
                    Key2,
                    SettingValue,
                    ExportToBranch,
                    ExportToStore,
                    ExportToHeadOffice,
                    WorkstationID,
                    SessionID,
                    UserAlt,
                    DtAlt,
                    HrAlt
                )
                VALUES
                (
                    @key1,
                    @key2,
                    @jsonData,
                    0,
                    0,
                    0,
                    1,
                    1,
                    1,
                    CURRENT_TIMESTAMP,
                    0
                );
            ";

            new SQLUtility(SmartApp).ExecuteCommandCommandWithAffectedRows(query, 15, parameters);
        }
    }
}
