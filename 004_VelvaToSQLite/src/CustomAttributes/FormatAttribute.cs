/*
 * Attaches one format string to a property; a property takes at most one, and overrides don't
 * inherit it.
 */
using System;

namespace VelvaTo.SQLite.CustomAttributes
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public class FormatAttribute : Attribute
    {
        public string Format { get; }
        public FormatAttribute(string format)
        {
            Format = format;
        }
    }
}
