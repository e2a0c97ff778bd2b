using System.Collections.Generic;

namespace IPoint.Commons.Utils
{
    public static partial class StringUtils
    {
        /// <summary>The items' texts joined by the separator.</summary>
        public static string Flatten<T>(IEnumerable<T> list, string separator) => string.Join(separator, list);
    }
}
