using System.Collections.Generic;
using System.Linq;

namespace IPoint.Commons.Utils
{
    public static partial class CollectionUtils
    {
        /// <summary>True for a null or empty sequence.</summary>
        public static bool IsEmpty<T>(this IEnumerable<T> list) => list == null || !list.Any();
    }
}
