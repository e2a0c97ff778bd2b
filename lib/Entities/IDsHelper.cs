using System;
using System.Linq.Expressions;

namespace IPoint.Entities
{
    public static partial class IDsHelper
    {
        /// <summary>The key of the entity, or null when there is none.</summary>
        public static EntityID<T> GetEntityID<T>(this T entity) where T : EntityBase
            => entity == null ? null : new EntityID<T>(entity.ID);

        /// <summary>The key of the entity's reference read by the lambda (x => x.Ref), loaded or not.</summary>
        public static long? ReferenceID<T, TR>(T entity, Expression<Func<T, TR>> reference) where T : EntityBase where TR : EntityBase
            => entity?.GetFK("ID" + ((MemberExpression)reference.Body).Member.Name);
    }
}
