using System;
using System.Collections.Generic;
using System.Linq;

namespace IPoint.Commons.Utils
{
    public static partial class EnumerableExtensions
    {
        /// <summary>The largest value of the selector, or 0 for an empty list.</summary>
        public static int MaxIfAny<T>(this IEnumerable<T> items, Func<T, int> selector) => items.Any() ? items.Max(selector) : 0;
    }
}
