/*
 * Carries one named, typed value for RunSqlCommand to bind.
 */
using System.Data;

namespace VelvaTo.SQLite.Repositories
{
    public class SQLParameter
    {
        public string Key { get; set; }
        public object Value { get; set; }
        public SqlDbType DbType { get; set; }
    }
}
