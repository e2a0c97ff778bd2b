using System.Collections.Generic;
using System.Linq;

namespace IPoint.Commons.Utils
{
    public static partial class CollectionUtils
    {
        /// <summary>True for a null or empty sequence.</summary>
        public static bool IsEmpty<T>(this IEnumerable<T> list) => list == null || !list.Any();

        /// <summary>The greatest value of the sequence, or 0 for an empty one.</summary>
        public static int MaxIfAny<T>(this IEnumerable<T> list, System.Func<T, int> selector) => list.Any() ? list.Max(selector) : 0;

        /// <summary>The value of the key, or the type's default when the key is missing.</summary>
        public static V GetValue<K, V>(this IDictionary<K, V> dic, K key) => dic.TryGetValue(key, out var v) ? v : default(V);
    }
}
