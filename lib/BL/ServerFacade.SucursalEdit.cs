using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>Saves the branch with its address, figures, employees, price lists, cash registers and POSs, and the stock limits given.</summary>
        public void SaveSucursal(Sucursal s, List<StockSucursalLimite> limites = null)
        {
            if (string.IsNullOrWhiteSpace(s.Nombre) || s.GetFK("IDEmpresa") == null)
                throw new BusinessException("La sucursal debe tener nombre y empresa.", ExceptionType.BusinessRulesViolatedException);
            if (s.POSs.Count(p => p.EsFijo) > 1)
                throw new BusinessException("Solo se permite seleccionar un único POS para la facturación web automática.", ExceptionType.BusinessRulesViolatedException);
            // A new cash register may be stored first as the one a POS accumulates into: it needs its branch then.
            foreach (var c in s.Cajas) c.Sucursal = s;
            // A new deposit's new default location (DepositoPopup) points back at it: store the deposit first, as SaveDeposito does.
            var defs = s.Depositos.Where(d => d.ID == 0 && d.UbicacionDefault != null && d.UbicacionDefault.ID == 0).ToDictionary(d => d, d => d.UbicacionDefault);
            Run(null, q => Store.InTransaction(q, () =>
            {
                foreach (var d in defs.Keys) d.UbicacionDefault = null;
                if (defs.Count > 0) Store.Save(q, s);
                foreach (var d in defs) d.Key.UbicacionDefault = d.Value;
                Store.Save(q, s);
                // A pair of branches without a row gets one when a limit is given.
                foreach (var l in (limites ?? new List<StockSucursalLimite>()).Where(l => l.ID != 0 || l.LimiteCantidad != null || l.LimitePorcentaje != null))
                    Store.Save(q, l);
            }));
        }

        /// <summary>Puts the branch, with its POSs and cash registers, in the recycle bin.</summary>
        public void DeleteSucursal(EntityID<Sucursal> id)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                var s = GetEmptyObjectByID<Sucursal>(id.ID, q);
                if (s != null) DeleteObject(s, q);
            }));

        /// <summary>The stock limits from and to the branch, with both branches: those stored and a new one for each other branch of its company that has none.</summary>
        public List<StockSucursalLimite> GetAllLimitesStockSucursal(EntityID<Sucursal> id, QueryHelper qh = null)
        {
            var limites = Filter<StockSucursalLimite>(qh, true, "\"IDSucursalOrigen\" = @p0 OR \"IDSucursalDestino\" = @p0", id.ID);
            var s = GetEmptyObjectByID<Sucursal>(id.ID, qh);
            foreach (var o in Filter<Sucursal>(qh, false, "\"IDEmpresa\" = @p0 AND \"IDSucursal\" <> @p1", s.GetFK("IDEmpresa"), id.ID))
            {
                if (!limites.Any(x => x.IDSucursalOrigen == id.ID && x.IDSucursalDestino == o.ID)) limites.Add(new StockSucursalLimite { SucursalOrigen = s, SucursalDestino = o });
                if (!limites.Any(x => x.IDSucursalOrigen == o.ID && x.IDSucursalDestino == id.ID)) limites.Add(new StockSucursalLimite { SucursalOrigen = o, SucursalDestino = s });
            }
            return limites;
        }
    }
}

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>Enables the payment methods in the branch, or (no branch) in every branch of the group; those already enabled stay.</summary>
        public void SaveSucursalTiposMedioPago(Sucursal sucursal, GrupoSucursales grupo, List<TipoMedioPago> tipos)
        {
            if (sucursal == null && grupo == null)
                throw new BusinessException("Falta la sucursal o el grupo de sucursales.", ExceptionType.BusinessRulesViolatedException);
            var ids = tipos.Select(t => t.ID).Distinct().ToArray();
            Run(null, q => Store.Execute(q, "INSERT INTO \"SucursalTipoMedioPago\" (\"IDSucursal\", \"IDTipoMedioPago\") SELECT s, t FROM unnest(@p0) s, unnest(@p1) t ON CONFLICT DO NOTHING",
                sucursal != null ? new[] { sucursal.ID } : Filter<GrupoSucursales>(q, true, "\"IDGrupoSucursales\" = @p0", grupo.ID).SelectMany(g => g.Sucursales).Select(s => s.ID).ToArray(), ids));
        }
    }
}

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>Enables the instalment plans in the branch, or (no branch) in every branch of the group; those already enabled stay.</summary>
        public void SaveSucursalPlanPagos(Sucursal sucursal, GrupoSucursales grupo, List<PlanPagos> planes)
        {
            if (sucursal == null && grupo == null)
                throw new BusinessException("Falta la sucursal o el grupo de sucursales.", ExceptionType.BusinessRulesViolatedException);
            Run(null, q => Store.Execute(q, "INSERT INTO \"SucursalPlanPagos\" (\"IDSucursal\", \"IDPlanPagos\") SELECT s, p FROM unnest(@p0) s, unnest(@p1) p ON CONFLICT DO NOTHING",
                sucursal != null ? new[] { sucursal.ID } : Filter<GrupoSucursales>(q, true, "\"IDGrupoSucursales\" = @p0", grupo.ID).SelectMany(g => g.Sucursales).Select(s => s.ID).ToArray(),
                planes.Select(p => p.ID).Distinct().ToArray()));
        }

        /// <summary>
        /// The branch (every branch for null) with its enabled plans (with their cards) and, when
        /// asked, its promotions (with their plans); read into the context given, so the branches
        /// already read there get them too.
        /// </summary>
        public List<Sucursal> GetPlanesYPromosHabilitadasSucursal(EntityID<Sucursal> sucursal, bool incluirPromociones, QueryHelper qh = null)
        {
            var includes = new List<System.Linq.Expressions.Expression<System.Func<Sucursal, object>>> { x => x.PlanesPagos.FirstOrDefault().TarjetaCredito };
            if (incluirPromociones) includes.Add(x => x.PromocionesFinancieras.FirstOrDefault().PlanPagos.TarjetaCredito);
            return Run(qh, q => Store.GetAll<Sucursal>(q, false, false, includes.ToArray(), sucursal == null ? null : "\"IDSucursal\" = @p0",
                sucursal == null ? new object[0] : new object[] { sucursal.ID }));
        }
    }
}
