/*
 * Month-boundary helpers: the first day of the current month from the local clock, and the last
 * day of a given year and month.
 */
using System;

namespace IPoint.Commons.Utils
{
    public static partial class DateTimeUtil
    {
        public static DateTime GetFirstDayOfCurrentMonth() => new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        public static DateTime GetLastDayOfMonth(int year, int month) => new DateTime(year, month, DateTime.DaysInMonth(year, month));
    }
}
