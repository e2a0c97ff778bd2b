using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    /// <summary>
    /// The facade the screens call. Each method takes an optional QueryHelper; without one it
    /// opens its own connection for the call.
    /// </summary>
    public partial class CommonFacade
    {
        DateTime? _fechaActual;

        protected static TR Run<TR>(QueryHelper qh, Func<QueryHelper, TR> f)
        {
            if (qh != null) return f(qh);
            using (var own = new QueryHelper())
                return f(own);
        }

        protected static void Run(QueryHelper qh, Action<QueryHelper> f) => Run(qh, q => { f(q); return 0; });

        /// <summary>Rows of T matching an SQL condition on its table (values as @p0, @p1, ...).</summary>
        protected static List<T> Filter<T>(QueryHelper qh, bool full, string where, params object[] args) where T : EntityBase
            => Run(qh, q => Store.GetAll<T>(q, full, false, null, where, args));

        /// <summary>Every T with one level of references and child collections, plus the includes.</summary>
        public List<T> GetAllObject<T>(QueryHelper qh = null, bool startTracking = false, params Expression<Func<T, object>>[] includes) where T : EntityBase
            => Run(qh, q => Store.GetAll<T>(q, true, startTracking, includes));

        /// <summary>Every T with only its own columns, plus the includes.</summary>
        public List<T> GetAllEmptyObject<T>(QueryHelper qh = null, bool startTracking = false, params Expression<Func<T, object>>[] includes) where T : EntityBase
            => Run(qh, q => Store.GetAll<T>(q, false, startTracking, includes));

        public T GetObjectByID<T>(long id, QueryHelper qh = null, bool startTracking = false, params Expression<Func<T, object>>[] includes) where T : EntityBase
            => Run(qh, q => Store.GetAll<T>(q, true, startTracking, includes, Store.Q("ID" + typeof(T).Name) + " = @p0", id).FirstOrDefault());

        public T GetEmptyObjectByID<T>(long id, QueryHelper qh = null, bool startTracking = false, params Expression<Func<T, object>>[] includes) where T : EntityBase
            => Run(qh, q => Store.GetAll<T>(q, false, startTracking, includes, Store.Q("ID" + typeof(T).Name) + " = @p0", id).FirstOrDefault());

        /// <summary>Inserts or updates the entity, its new references and its child collections.</summary>
        public void SaveObject<T>(T entity, QueryHelper qh = null) where T : EntityBase => Run(qh, q => Store.Save(q, entity));

        public void DeleteObject<T>(T entity, QueryHelper qh = null) where T : EntityBase => Run(qh, q => Store.Delete(q, entity));

        /// <summary>Runs the given SELECT and returns its rows.</summary>
        public DataTable ExecuteSelectSQL(string sql, QueryHelper qh = null) => Run(qh, q => Store.Table(q, SinCorchetes(sql)));

        /// <summary>The database's current date, read once until ResetFechaActual.</summary>
        public DateTime GetFechaActual()
        {
            if (_fechaActual == null)
                _fechaActual = Run(null, q => Convert.ToDateTime(Store.Scalar(q, "SELECT current_date")));
            return _fechaActual.Value;
        }

        public void ResetFechaActual() => _fechaActual = null;

        public void DeleteTipoEmpleado(TipoEmpleado e) => DeleteObject(e);
        public void DeleteConsultaSQL(ConsultaSQL e) => DeleteObject(e);

        /// <summary>The user with this name (any case) and this stored password, or null.</summary>
        protected static Usuario FindUsuario(string usuario, string password, QueryHelper qh = null)
            => Filter<Usuario>(qh, false, "upper(\"NombreUsuario\") = upper(@p0) AND \"Clave\" = @p1", usuario, password).FirstOrDefault();

        /// <summary>Throws a BusinessRulesViolatedException when no user has this name and password.</summary>
        public static void CheckUser(string usuario, string password)
        {
            if (FindUsuario(usuario, password) == null)
                throw new BusinessException(Messages.Login_UsuarioInvalido, ExceptionType.BusinessRulesViolatedException);
        }

        /// <summary>The companies with their branches, by name.</summary>
        public static List<Empresa> GetAllEmpresas()
            => Run(null, q => Store.GetAll<Empresa>(q, false, false, new Expression<Func<Empresa, object>>[] { x => x.Sucursales }))
                .OrderBy(x => x.Nombre).ToList();
    }
}
