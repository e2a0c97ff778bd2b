using System;
using System.Linq.Expressions;

namespace IPoint.Entities
{
    public static partial class TrackingExtensions
    {
        /// <summary>Starts the tracking of the entity and of each member named (a reference, or each item of a list).</summary>
        public static void StartTrackings<T>(this T entity, params Expression<Func<T, object>>[] members) where T : EntityBase
        {
            entity.StartTracking();
            foreach (var m in members)
            {
                var v = m.Compile()(entity);
                if (v is EntityBase e) e.StartTracking();
                else if (v is ITrackableCollection c)
                    foreach (var item in c) (item as EntityBase)?.StartTracking();
            }
        }
    }
}
