using System;
using System.Linq.Expressions;

namespace IPoint.Entities
{
    public static partial class IDsHelper
    {
        /// <summary>The entity's key, or null for no entity.</summary>
        public static EntityID<T> GetEntityID<T>(this T entity) where T : EntityBase => entity == null ? null : new EntityID<T>(entity.ID);

        /// <summary>The key of the row's entity, or null for no row.</summary>
        public static EntityID<T> GetSelectionEntityID<T>(this EntitySelectionData<T> data) => data == null ? null : new EntityID<T>(data.ID);

        public static long? IdOrNull(this EntityBase entity) => entity?.ID;

        /// <summary>The key of the entity's reference read by the lambda (x => x.Ref), loaded or not.</summary>
        public static long? ReferenceID<T, TR>(T entity, Expression<Func<T, TR>> reference) where T : EntityBase where TR : EntityBase
            => entity?.GetFK("ID" + ((MemberExpression)reference.Body).Member.Name);
    }
}
