using System.Collections.Generic;

namespace IPoint.Entities
{
    public static partial class EntityListExtensions
    {
        /// <summary>Starts change tracking on every entity of the list.</summary>
        public static void StartCollectionTrackings<T>(this List<T> list) where T : EntityBase
        {
            foreach (var e in list) e.StartTracking();
        }
    }
}
