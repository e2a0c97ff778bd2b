using System;
using System.Linq.Expressions;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        // bool? keeps this apart from GetEmptyObjectByID(id, qh, startTracking, ...): callers name FullLoad.
        /// <summary>The T by id with the includes; FullLoad also loads its references and child collections.</summary>
        public T GetEmptyObjectByID<T>(long id, QueryHelper queryHelper, bool? FullLoad, params Expression<Func<T, object>>[] includes) where T : EntityBase
            => FullLoad == true ? GetObjectByID(id, queryHelper, false, includes) : GetEmptyObjectByID(id, queryHelper, false, includes);

        /// <summary>The T with this code; without allRecords one marked not Habilitado counts as not found.</summary>
        public T GetObjectByCode<T>(string code, bool allRecords, QueryHelper queryHelper = null) where T : EntityBase
        {
            T e = GetObjectByCode<T>(code, queryHelper);
            return allRecords || e == null || !(typeof(T).GetProperty("Habilitado")?.GetValue(e) is false) ? e : null;
        }
    }
}
