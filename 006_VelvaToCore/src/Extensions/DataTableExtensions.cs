/*
 * Maps DataTable rows onto new objects by column name. Property lookup runs once per column before
 * any row is read. Each row then gets a fresh T whose matched properties are set through
 * ChangeType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace VelvaTo.Core.Extensions
{
    public static class DataTableExtensions
    {
        /// <summary>
        /// One T per row: each column's value goes to T's writable public property of the same name (matched
        /// case-insensitively), converted to the property's type; DBNull and columns without a property are skipped.
        /// </summary>
        public static List<T> ToObjectList<T>(this DataTable dataTable) where T : new()
        {
            var properties = new List<KeyValuePair<DataColumn, PropertyInfo>>();
            foreach (DataColumn column in dataTable.Columns)
            {
                // A column with no matching property, or only a read-only one, is left out here
                // and never read.
                var property = typeof(T).GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite)
                    properties.Add(new KeyValuePair<DataColumn, PropertyInfo>(column, property));
            }

            var list = new List<T>();
            foreach (DataRow row in dataTable.Rows)
            {
                var item = new T();
                foreach (var pair in properties)
                {
                    var value = row[pair.Key];
                    // A null cell leaves the property at whatever new T() gave it.
                    if (value == DBNull.Value)
                        continue;
                    pair.Value.SetValue(item, ChangeType(value, pair.Value.PropertyType));
                }
                list.Add(item);
            }
            return list;
        }

        private static object ChangeType(object value, Type type)
        {
            // Nullable targets convert to their inner type, so an int? property takes an Int32
            // cell as is and turns a long 5 into 5.
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
                return value;
            // Enum.ToObject needs an integral value, so a numeric cell such as 2 becomes the
            // member with value 2, and text in an enum column throws.
            if (target.IsEnum)
                return Enum.ToObject(target, value);
            if (target == typeof(Guid))
                return new Guid(value.ToString());
            // Other mismatches, such as decimal to double, use invariant-culture conversion and
            // throw when the value cannot be converted.
            return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
