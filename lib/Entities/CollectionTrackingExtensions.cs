using System.Collections.Generic;
using IPoint.Entities;

namespace Entities.Extensions
{
    public static class CollectionTrackingExtensions
    {
        /// <summary>Starts change tracking on every entity of the list.</summary>
        public static void StartCollectionTrackings<T>(this IEnumerable<T> items) where T : EntityBase
        {
            foreach (var item in items) item.StartTracking();
        }
    }
}
