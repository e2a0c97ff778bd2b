namespace IPoint.Entities
{
    public static partial class IDsHelper
    {
        /// <summary>The key of the entity, or null when there is none.</summary>
        public static EntityID<T> GetEntityID<T>(this T entity) where T : EntityBase
            => entity == null ? null : new EntityID<T>(entity.ID);
    }
}
