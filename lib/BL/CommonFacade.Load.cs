using System;
using System.Collections.Generic;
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
            // A path (x => x.A.B) is loaded when its end is missing, by reading again its first member (A).
            var props = properties.Select(RutaPropiedades).Where(path => !ifNull || (Value(entity, path) is ITrackableCollection c ? c.Count == 0 : Value(entity, path) == null))
                .Select(path => path[0]).Distinct().ToList();
            if (props.Count == 0) return;
            var fresh = Run(qh, q => Store.GetAll<T>(q, false, false, properties, Store.Q("ID" + typeof(T).Name) + " = @p0", entity.ID)).FirstOrDefault();
            if (fresh == null || ReferenceEquals(fresh, entity)) return;
            foreach (var p in props)
            {
                if (p.GetValue(entity) is ITrackableCollection c) c.Load(((ITrackableCollection)p.GetValue(fresh)).Cast<object>().ToList());
                else if (p.CanWrite) p.SetValue(entity, p.GetValue(fresh));
            }
        }

        static List<PropertyInfo> RutaPropiedades(LambdaExpression x)
        {
            var path = new List<PropertyInfo>();
            // x.List[0].Member goes on through the items of List.
            for (var e = x.Body; !(e is ParameterExpression);)
                if (e is MemberExpression m) { path.Insert(0, (PropertyInfo)m.Member); e = m.Expression; }
                else if (e is UnaryExpression u) e = u.Operand;
                else { var mc = (MethodCallExpression)e; e = mc.Object ?? mc.Arguments[0]; }
            return path;
        }

        static object Value(object o, List<PropertyInfo> path)
        {
            foreach (var p in path)
            {
                // Through a collection, its first item (none: missing).
                if (o is ITrackableCollection c) o = c.Count == 0 ? null : c[0];
                o = o == null ? null : p.GetValue(o);
            }
            return o;
        }
    }
}
