using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace IPoint.Entities
{
    public static partial class STEntityExtensions
    {
        /// <summary>Starts the tracking of an entity that may be null.</summary>
        public static void StartNulleableTracking(this EntityBase entity) => entity?.StartTracking();

        /// <summary>Stops the tracking of an entity that may be null.</summary>
        public static void StopNulleableTracking(this EntityBase entity)
        {
            if (entity != null) entity.ChangeTracker.ChangeTrackingEnabled = false;
        }

        /// <summary>Stops change tracking on the referenced entities and collections the expressions name.</summary>
        public static void StopTrackings<T>(this T entity, params Expression<Func<T, object>>[] properties) where T : EntityBase
        {
            if (entity == null) return;
            foreach (var p in properties)
            {
                var v = p.Compile()(entity);
                if (v is EntityBase e) e.StopNulleableTracking();
                else if (v is IEnumerable<EntityBase> list) foreach (var i in list) i.StopNulleableTracking();
            }
        }

        /// <summary>Starts change tracking on the referenced entities and collections the expressions name.</summary>
        public static void StartTrackings<T>(this T entity, params Expression<Func<T, object>>[] properties) where T : EntityBase
        {
            if (entity == null) return;
            foreach (var p in properties)
            {
                var v = p.Compile()(entity);
                if (v is EntityBase e) e.StartTracking();
                else if (v is IEnumerable<EntityBase> list) list.StartCollectionTrackings();
            }
        }
    }
}
