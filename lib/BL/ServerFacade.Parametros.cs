using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>The commercial group with its companies and their branches (the structure tree).</summary>
        public static GrupoComercial GetCompleteGrupoComercial(bool startTracking, QueryHelper qh = null)
            => Run(qh, q => Store.GetAll<GrupoComercial>(q, true, startTracking,
                   new Expression<System.Func<GrupoComercial, object>>[] { x => x.Empresas[0].Sucursales })).FirstOrDefault();

        /// <summary>Saves the new and changed parameter values and deletes the removed ones, in one transaction.</summary>
        public void SaveParametroInstList(List<ParametroInst> inst, List<ParametroInst> deleted)
        {
            Run(null, q => Store.InTransaction(q, () =>
            {
                foreach (var d in deleted.Where(x => x.ID != 0)) Store.Delete(q, d);
                foreach (var i in inst.Where(x => x.ID == 0 || x.ChangeTracker.State != ObjectState.Unchanged))
                {
                    Store.Save(q, i);
                    i.AcceptChanges();
                }
            }));
        }
    }
}
