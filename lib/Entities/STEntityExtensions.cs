using System.Collections.Generic;

namespace IPoint.Entities
{
    public static partial class STEntityExtensions
    {
        /// <summary>Starts change tracking on every entity of the list.</summary>
        public static void StartCollectionTrackings<T>(this IEnumerable<T> list) where T : EntityBase
        {
            foreach (var e in list) e.StartTracking();
        }

        /// <summary>Stops change tracking on every entity of the list.</summary>
        public static void StopCollectionTrackings<T>(this IEnumerable<T> list) where T : EntityBase
        {
            foreach (var e in list) e.StopNulleableTracking();
        }
    }
}
