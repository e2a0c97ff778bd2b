using System;

namespace IPoint.Commons.Utils
{
    public static partial class DateTimeUtil
    {
        /// <summary>The start of the day; null stays null.</summary>
        public static DateTime? GetDateFloorOrNull(this DateTime? fecha) => fecha?.Date;
        /// <summary>The last instant of the day; null stays null.</summary>
        public static DateTime? GetDateCeilingOrNull(DateTime? fecha) => fecha == null ? (DateTime?)null : GetDateCeiling(fecha.Value);
    }
}
