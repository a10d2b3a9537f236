/*
 * Stores and reads JSON settings in the ConfGeneric table, keyed by Key1 and Key2. The untyped
 * read returns the raw SettingValue scalar. The generic overloads deserialize it with Json.NET;
 * when arguments are omitted, they use "Settings" as Key2 and then the app name as Key1.
 * SetLocalSetttings always writes under the app name and "Settings", so it pairs with the
 * parameterless GetLocalSettings<T>.
 */
using Newtonsoft.Json;
using VelvaTo.Core.Interfaces;
using VelvaTo.SQLServer.Utilities;
using System.Data;
using System.Data.SqlClient;

namespace VelvaTo.SQLServer.Controllers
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
            // The keys are bound as parameters rather than spliced into the SQL.
            var parameters = new IDbDataParameter[]
            {
                new SqlParameter("@key1", SqlDbType.NVarChar) { Value = key1 },
                new SqlParameter("@key2", SqlDbType.NVarChar) { Value = key2 }
            };
            var query = "select top 1 SettingValue from ConfGeneric where Key1 = @key1 and Key2 = @key2;";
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
                new SqlParameter("@key1", SqlDbType.NVarChar) { Value = SmartApp._appName },
                new SqlParameter("@key2", SqlDbType.NVarChar) { Value = Key2Settings },
                new SqlParameter("@jsonData", SqlDbType.NVarChar) { Value = jsonData }
            };

            // The row is updated when Key1 and Key2 already exist and inserted otherwise. Every
            // column is rewritten, including the fixed export flags, the IDs set to 1 and DtAlt
            // set to GETDATE().
            var query = @"
                IF EXISTS (SELECT 1 FROM ConfGeneric WHERE Key1 = @key1 AND Key2 = @key2)
                    UPDATE ConfGeneric
                    SET SettingValue = @jsonData,
                        ExportToBranch = 0,
                        ExportToStore = 0,
                        ExportToHeadOffice = 0,
                        WorkstationID = 1,
                        SessionID = 1,
                        UserAlt = 1,
                        DtAlt = GETDATE(),
                        HrAlt = 0
                    WHERE Key1 = @key1 AND Key2 = @key2;
                ELSE
                    INSERT INTO ConfGeneric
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
                        GETDATE(),
                        0
                    );
            ";

            new SQLUtility(SmartApp).ExecuteCommandCommandWithAffectedRows(query, 15, parameters);
        }
    }
}
