/*
 * Attaches one DataGridViewContentAlignment value to a property and exposes it as the read-only
 * property of the same name; a property takes at most one, and overrides don't inherit it.
 */
using System;
using System.Windows.Forms;

namespace VelvaTo.SQLite.CustomAttributes
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public class DataGridViewContentAlignmentAttribute : Attribute
    {
        public DataGridViewContentAlignment DataGridViewContentAlignment { get; }
        public DataGridViewContentAlignmentAttribute(DataGridViewContentAlignment dataGridViewContentAlignment)
        {
            DataGridViewContentAlignment = dataGridViewContentAlignment;
        }
    }
}
