/*
 * Produces SQL text for an entity's table by reflection. Column names come from readable,
 * non-indexed public instance properties, and every value passes through ToSqlLiteral, so each
 * statement is a plain string with its values written in. Insert and update can drop columns
 * through a case-insensitive exclusion list, while select lists every property.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace VelvaTo.Core.Extensions
{
    /// <summary>
    /// Builds the SELECT, INSERT, UPDATE and DELETE statements of an entity's table from the entity's public
    /// properties. Values are written as SQL literals that SQLite and SQL Server both read: text quoted with
    /// doubled quotes, dates in ISO 8601 ('yyyy-MM-ddTHH:mm:ss.fff', read alike whatever the server's language), booleans as 1/0, numbers in invariant form, null as NULL.
    /// </summary>
    public static class ClassExtensions
    {
        /// <summary>
        /// Columns come from T's type alone, so no instance is needed.
        /// </summary>
        public static string BuildSelectStatement<T>(string entityName)
        {
            return $"SELECT {string.Join(", ", GetProperties(typeof(T)).Select(p => p.Name))} FROM {entityName}";
        }

        public static string BuildInsertStatement(this object entity, string entityName, List<string> excludedColumns)
        {
            var properties = GetProperties(entity.GetType(), excludedColumns).ToList();
            // Names and values are taken from the same materialized list, so the nth column always
            // pairs with the nth value.
            return $"INSERT INTO {entityName} ({string.Join(", ", properties.Select(p => p.Name))}) VALUES ({string.Join(", ", properties.Select(p => ToSqlLiteral(p.GetValue(entity))))})";
        }

        public static string BuildUpdateStatement(this object entity, string entityName, string keyColumn, object keyValue, List<string> excludedColumns)
        {
            var assignments = GetProperties(entity.GetType(), excludedColumns).Select(p => $"{p.Name} = {ToSqlLiteral(p.GetValue(entity))}");
            // Only keyColumn is matched. Unless it is in excludedColumns, it also appears in SET
            // with the entity's own value.
            return $"UPDATE {entityName} SET {string.Join(", ", assignments)} WHERE {keyColumn} = {ToSqlLiteral(keyValue)}";
        }

        /// <summary>
        /// An extension on the table name itself: "Items".BuildDeleteStatement("ID", 7) gives
        /// DELETE FROM Items WHERE ID = 7.
        /// </summary>
        public static string BuildDeleteStatement(this string entityName, string keyColumn, object keyValue)
        {
            return $"DELETE FROM {entityName} WHERE {keyColumn} = {ToSqlLiteral(keyValue)}";
        }

        private static IEnumerable<PropertyInfo> GetProperties(Type type, List<string> excludedColumns = null)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Where(p => excludedColumns == null || !excludedColumns.Any(c => string.Equals(c, p.Name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Enums are written as their number: a member with value 3 gives 3 rather than the quoted
        /// name the default case would produce.
        /// </summary>
        private static string ToSqlLiteral(object value)
        {
            switch (value)
            {
                case null:
                    return "NULL";
                case DBNull _:
                    return "NULL";
                case bool b:
                    return b ? "1" : "0";
                case DateTime d:
                    // Milliseconds are kept and Kind is ignored, so local and UTC times are
                    // written alike; for DateTimeOffset below the offset is dropped because the
                    // format has no zone.
                    return "'" + d.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
                case DateTimeOffset o:
                    return "'" + o.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
                case Enum e:
                    return Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture);
                case byte _:
                case sbyte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                case ulong _:
                case float _:
                case double _:
                case decimal _:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    // Anything else, such as strings, Guids or chars, is quoted with single quotes
                    // doubled, so it's becomes 'it''s'.
                    return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
            }
        }
    }
}
