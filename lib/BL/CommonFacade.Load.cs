using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>Reads the named references and collections of the entity again from the store.</summary>
        public void LoadPropertiesForced<T>(T entity, QueryHelper qh, params Expression<Func<T, object>>[] properties) where T : EntityBase
            => LoadProperties(entity, qh, properties, false);

        /// <summary>Reads the named references that are null and the collections that are empty.</summary>
        public void LoadPropertiesIfNull<T>(T entity, QueryHelper qh, params Expression<Func<T, object>>[] properties) where T : EntityBase
            => LoadProperties(entity, qh, properties, true);

        static void LoadProperties<T>(T entity, QueryHelper qh, Expression<Func<T, object>>[] properties, bool ifNull) where T : EntityBase
        {
            if (entity == null || entity.ID == 0) return;
            var props = properties.Select(x => (PropertyInfo)((MemberExpression)(x.Body is UnaryExpression u ? u.Operand : x.Body)).Member)
                .Where(p => !ifNull || (p.GetValue(entity) is ITrackableCollection c ? c.Count == 0 : p.GetValue(entity) == null)).ToList();
            if (props.Count == 0) return;
            var fresh = Run(qh, q => Store.GetAll<T>(q, false, false, properties, Store.Q("ID" + typeof(T).Name) + " = @p0", entity.ID)).FirstOrDefault();
            if (fresh == null || ReferenceEquals(fresh, entity)) return;
            foreach (var p in props)
            {
                if (p.GetValue(entity) is ITrackableCollection c) c.Load(((ITrackableCollection)p.GetValue(fresh)).Cast<object>().ToList());
                else if (p.CanWrite) p.SetValue(entity, p.GetValue(fresh));
            }
        }
    }
}
