/*
 * Day and month bounds for a date with the time of day dropped. The ceiling stops one tick before
 * the next midnight, so 5 March 14:20 gives 23:59:59.9999999.
 */
using System;

namespace IPoint.Commons.Utils
{
    public static partial class DateTimeUtil
    {
        /// <summary>The start of the day.</summary>
        public static DateTime GetDateFloor(DateTime fecha) => fecha.Date;
        /// <summary>The last instant of the day.</summary>
        public static DateTime GetDateCeiling(DateTime fecha) => fecha.Date.AddDays(1).AddTicks(-1);
        public static DateTime GetFirstDayOfMonth(DateTime fecha) => new DateTime(fecha.Year, fecha.Month, 1);
        /// <summary>
        /// DaysInMonth accounts for leap years, so any date in February 2024 gives 29 February.
        /// </summary>
        public static DateTime GetLastDayOfMonth(DateTime fecha) => new DateTime(fecha.Year, fecha.Month, DateTime.DaysInMonth(fecha.Year, fecha.Month));
    }
}
