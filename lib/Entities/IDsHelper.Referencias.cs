using System;
using System.Linq.Expressions;

namespace IPoint.Entities
{
    public static partial class IDsHelper
    {
        /// <summary>The key of the reference read by the lambda (x => x.Ref), loaded or not.</summary>
        public static long? GetReferenceEntityID<T, TR>(this T entity, Expression<Func<T, TR>> reference) where T : EntityBase where TR : EntityBase
            => entity?.GetFK("ID" + ((MemberExpression)reference.Body).Member.Name);
    }
}
