using System;

namespace VelvaTo.Core.CustomAttributes
{
    /// <summary>
    /// The database table an entity class is kept in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class TableNameAttribute : Attribute
    {
        public string TableName { get; }

        public TableNameAttribute(string tableName)
        {
            TableName = tableName;
        }
    }
}
