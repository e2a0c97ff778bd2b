using System;

namespace IPoint.Commons.Utils
{
    public static partial class DateTimeUtil
    {
        public static DateTime GetLastDayOfMonth(DateTime fecha) => new DateTime(fecha.Year, fecha.Month, DateTime.DaysInMonth(fecha.Year, fecha.Month));
    }
}
