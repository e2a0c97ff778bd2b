using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.BL.Parser.Elements;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Promociones.Commons;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        // What the rule editors offer and check (MtoReglasPromociones, MtoReglasComisionesPopup).

        /// <summary>Throws a BusinessException when a text of the rule does not compile.</summary>
        public void CompilarPromocion(Promocion p, bool checkOperations) => ProcesadorReglas.getInstance().Compilar(p, checkOperations);

        /// <summary>Saves the rule after checking that it compiles.</summary>
        public void SaveReglaPromocion(Promocion p)
        {
            CompilarPromocion(p, true);
            SaveObject(p);
        }

        /// <summary>Whether a group of rules holds the rule.</summary>
        public bool IsReglaPromocionUtilizada(EntityID<Promocion> idPromocion, QueryHelper qh = null)
            => Run(qh, q => (bool)Store.Scalar(q, "SELECT EXISTS (SELECT 1 FROM \"PromocionEnGrupo\" WHERE \"IDPromocion\" = @p0)", idPromocion.ID));

        /// <summary>A commission rule compiles as a promotion and its actions only give commissions or seller expenses.</summary>
        public void CompilarComision(Promocion p, bool checkOperations)
        {
            CompilarPromocion(p, checkOperations);
            if (checkOperations && !ProcesadorReglas.getInstance().AccionesSon(p, "Comision", "GastosVendedor", "Mensaje", "NaDa"))
                throw new BusinessException("Una regla de comisión sólo lleva las acciones Comision, GastosVendedor, Mensaje o NaDa.");
        }

        public void SaveReglaComsion(Promocion p)
        {
            p.TipoPromocionComision = TipoPromocionComision.COMISIONES;
            CompilarComision(p, true);
            SaveObject(p);
        }

        /// <summary>Saves the group with its members; each member's rule must compile.</summary>
        public void SaveGrupoPromociones(PromocionesGrupo g)
        {
            foreach (var m in g.PromocionesEnGrupo.Where(x => x.Promocion != null))
                CompilarPromocion(m.Promocion, true);
            SaveObject(g);
        }

        public List<T> GetAllObject<T>(bool startTracking, params System.Linq.Expressions.Expression<Func<T, object>>[] includes) where T : EntityBase
            => GetAllObject(null, startTracking, includes);

        /// <summary>The promotion groups (of the session's company when there is one), with their branches, members and what these disable.</summary>
        public List<PromocionesGrupo> GetAllPromocionesGrupo(QueryHelper qh = null)
            => GetAllObject<PromocionesGrupo>(qh, true, x => x.Sucursales, x => x.Empresa, x => x.PromocionesEnGrupo[0].Promocion,
                    x => x.PromocionesEnGrupo[0].PromocionesDeshabilita, x => x.PromocionesEnGrupo[0].PlanesPagosDeshabilita,
                    x => x.PromocionesEnGrupo[0].PromocionesFinancieraDeshabilita)
                .Where(x => x.TipoPromocionComision == TipoPromocionComision.DtoPromociones && (EmpresaSesion == null || x.IDEmpresa == EmpresaSesion))
                .OrderBy(x => x.Nombre).ToList();

        /// <summary>Deletes the group; its members and their relations go with it.</summary>
        public void DeletePromocionesGrupo(EntityID<PromocionesGrupo> id) => DeleteObject(new PromocionesGrupo { ID = id.ID });

        /// <summary>The financial promotions not ended yet, and those that a group member disables, with their plan.</summary>
        public List<PromocionFinanciera> GetPromocionesFinancierasVigentesFuturoODeshabilitanAlgunaPromocionGrupo(QueryHelper qh = null, bool startTracking = false)
            => Run(qh, q => Store.GetAll<PromocionFinanciera>(q, false, startTracking, new System.Linq.Expressions.Expression<Func<PromocionFinanciera, object>>[] { x => x.PlanPagos },
                    "\"VigenciaHasta\" IS NULL OR \"VigenciaHasta\" >= current_date OR \"IDPromocionFinanciera\" IN (SELECT \"IDPromocionFinanciera\" FROM \"PromocionEnGrupoPromocionFinanciera\")"))
                .OrderBy(x => x.Nombre).ToList();

        public List<string> GetPromocionesOperacionesValidas() => ProcesadorReglas.getInstance().OperacionesValidas();
        public List<ReglaFuncion> GetPromocionesFunciones() => ProcesadorReglas.getInstance().GetFunciones(false);
        public ReglaPropiedad GetPromocionesPorpiedadesFactura() => ProcesadorReglas.getInstance().PropiedadesFactura();
        public ReglaPropiedad GetPromocionesPorpiedadesArticulo() => ProcesadorReglas.getInstance().PropiedadesArticulo();
        public List<ReglaFuncion> GetPromocionesAcciones() => ProcesadorReglas.getInstance().GetFunciones(true);

        /// <summary>
        /// One node per external system, holding as quoted literals this system's codes that the
        /// system maps (a rule compares them with Linea/Factura values).
        /// </summary>
        public List<ReglaPropiedad> GetPromocionesPropiedadesSistemasExternos(QueryHelper qh = null)
            => GetAllObject<MapeoCodigosSistema>(qh)
                .Where(m => m.SistemaExterno != null)
                .GroupBy(m => m.SistemaExterno.ID)
                .Select(g => new ReglaPropiedad
                {
                    Codigo = g.First().SistemaExterno.Codigo,
                    Tip = g.First().SistemaExterno.Nombre,
                    IsEnabled = false,
                    Hijos = g.OrderBy(m => m.Entidad).ThenBy(m => m.CodigoIPoint)
                             .Select(m => new ReglaPropiedad { Codigo = "\"" + m.CodigoIPoint + "\"", Tip = m.Entidad + ": " + m.CodigoExterno, IsEnabled = true }).ToList()
                })
                .OrderBy(n => n.Codigo).ToList();

        /// <summary>
        /// One row per variable name (and company), whose name contains the text, of the session's
        /// company when there is one; with the value in force today and the latest value given.
        /// </summary>
        public List<VariableNegocioSelectionData> GetVariablesNegocioByFilters(string nombre, QueryHelper qh = null)
        {
            long? empresa = EmpresaSesion;
            DateTime hoy = GetFechaActual();
            return Run(qh, q => Store.GetAll<VariableNegocio>(q, false, false, new System.Linq.Expressions.Expression<Func<VariableNegocio, object>>[] { x => x.Empresa },
                    "\"Nombre\" ILIKE @p0", "%" + (nombre ?? "").Trim() + "%"))
                .Where(v => empresa == null || v.GetFK("IDEmpresa") == empresa)
                .GroupBy(v => new { v.Nombre, Empresa = v.GetFK("IDEmpresa") })
                .Select(g =>
                {
                    var orden = g.OrderByDescending(v => v.ValidoDesde).ThenByDescending(v => v.ID).ToList();
                    var v0 = orden[0];
                    return new VariableNegocioSelectionData
                    {
                        ID = v0.ID, Nombre = v0.Nombre, Empresa = v0.Empresa?.Nombre,
                        ActualValue = orden.FirstOrDefault(v => v.ValidoDesde <= hoy)?.Valor,
                        LastValue = v0.Valor
                    };
                })
                .OrderBy(v => v.Nombre).ToList();
        }
    }
}
