using System;

namespace IPoint.Commons.Utils
{
    public static partial class DateUtils
    {
        /// <summary>The date at 00:00.</summary>
        public static DateTime GetDateFloor(this DateTime d) => d.Date;
    }
}
