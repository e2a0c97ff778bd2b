using System.Collections.Generic;
using IPoint.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // The recycle bin: rows marked "Borrado" in the tables that delete logically.
    public partial class ServerFacade
    {
        public static bool BorraLogico(string tabla)
            => (bool)Run(null, q => Store.Scalar(q, "SELECT EXISTS (SELECT 1 FROM information_schema.columns WHERE table_schema = current_schema() " +
                "AND table_name = @p0 AND column_name = 'Borrado')", tabla));

        /// <summary>The rows of T marked as deleted; none when T's table does not delete logically.</summary>
        public List<T> GetAllLogicDeletedObjects<T>() where T : EntityBase
            => BorraLogico(typeof(T).Name) ? Filter<T>(null, true, "\"Borrado\"") : new List<T>();

        /// <summary>Takes the row out of the recycle bin.</summary>
        public void RecoverDeletedEntity(ISTEntity e)
        {
            var tabla = e.GetType().Name;
            if (!BorraLogico(tabla))
                throw new BusinessException("La entidad no admite recuperación", ExceptionType.BusinessRulesViolatedException);
            Run(null, q => Store.Execute(q, "UPDATE " + Store.Q(tabla) + " SET \"Borrado\" = false WHERE " + Store.Q("ID" + tabla) + " = @p0", e.ID));
        }

        /// <summary>Deletes the row for good.</summary>
        public void RealDeleteEntity(ISTEntity e) => Run(null, q => Store.Delete(q, (EntityBase)e, true));
    }
}
