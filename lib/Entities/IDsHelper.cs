using IPoint.Commons.Interfaces;

namespace IPoint.Entities
{
    public static partial class IDsHelper
    {
        /// <summary>The key of the entity; null for no entity.</summary>
        public static EntityID<T> GetEntityID<T>(T entity) where T : class, ISTEntity => entity == null ? null : new EntityID<T>(entity.ID);
    }
}
