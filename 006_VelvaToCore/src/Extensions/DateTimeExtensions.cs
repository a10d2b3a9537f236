using System;

namespace VelvaTo.Core.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The first day of the date's month.
        /// </summary>
        public static DateTime ToStartMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// The last day of the date's month.
        /// </summary>
        public static DateTime ToEndMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
        }
    }
}
