using System;

namespace IPoint.Commons.Utils
{
    public static partial class DateTimeUtil
    {
        /// <summary>The start of the day; null gives the minimum date.</summary>
        public static DateTime GetDateFloorOrMinDate(DateTime? fecha) => fecha?.Date ?? DateTime.MinValue;
        /// <summary>The last instant of the day; null gives the maximum date.</summary>
        public static DateTime GetDateCeilingOrMaxDate(DateTime? fecha) => fecha == null ? DateTime.MaxValue : GetDateCeiling(fecha.Value);
    }
}
