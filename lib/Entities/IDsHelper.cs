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

        /// <summary>The entity's key, or -1 for no entity (so "none" compares as a key of its own).</summary>
        public static long IdOrMenos1IfNull(this EntityBase entity) => entity?.ID ?? -1;

        public static long CeroIfNull(long? id) => id ?? 0;

        /// <summary>The key of the entity's reference read by the lambda (x => x.Ref), loaded or not.</summary>
        public static long? ReferenceID<T, TR>(T entity, Expression<Func<T, TR>> reference) where T : EntityBase where TR : EntityBase
            => entity?.GetFK("ID" + ((MemberExpression)reference.Body).Member.Name);
    }
}
