using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.CommisionsEngine;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Promociones.Commons;
using IPoint.Promociones.Commons.DTOS;

namespace IPoint.Server.BL
{
    // The commissions engine: the seller's commission an invoice gives by a group of commission rules.
    public partial class ServerFacade
    {
        /// <summary>
        /// Runs the group's rules for the employee type (a member without a type pays every type) in their order on the
        /// invoice; a rule that gives an action turns off the rules it disables. The first rule whose actions give a
        /// commission (Comision) gives the result; null when none does. usePromoHabilitada skips disabled rules.
        /// </summary>
        public PromocionAplicada GenerateComisionVendedor(Factura invoice, EntityID<TipoEmpleado> tipoEmpleado, PromocionesGrupo grupo,
            List<VariableNegocio> variablesNegocio, bool usePromoHabilitada = false)
        {
            if (grupo == null) return null;
            var fields = ProcesadorReglas.getInstance().CreateContenedorObjetos(invoice, variablesNegocio);
            fields.setProperty("DateFunctions", new DateFunctions());
            var deshabilitadas = new List<PromocionEnGrupo>();
            foreach (var m in grupo.PromocionesEnGrupo.Where(x => x.Promocion != null && (!usePromoHabilitada || x.Promocion.Habilitada)
                                                                  && (x.IDTipoEmpleado == null || x.IDTipoEmpleado == tipoEmpleado?.ID)).OrderBy(x => x.Orden))
            {
                if (deshabilitadas.Any(d => d == m || (d.ID != 0 && d.ID == m.ID))) continue;
                var acciones = ProcesadorReglas.getInstance().ExcecutePromo(m.Promocion, invoice, fields);
                if (acciones == null || !acciones.Any()) continue;
                deshabilitadas.AddRange(m.PromocionesDeshabilita);
                var comisiones = acciones.Where(x => x.Action == PromoActionsEnum.Comision).ToList();
                if (comisiones.Any())
                    return new PromocionAplicada { DescuentoAplicado = (double)comisiones.Sum(x => x.Discount), PromocionEnGrupoAux = m };
            }
            return null;
        }

        /// <summary>
        /// Generates again the commissions of the issued invoices dated in the period (of the seller, branch and
        /// employee type given): each one's former commissions are replaced by the first commission group (in force on its day,
        /// at its branch) that pays its seller's employee type. Records the recalculation and returns the commissions generated.
        /// </summary>
        public List<ComisionGenerada> ReGenerateComisionVendedor(DateTime desde, DateTime hasta, EntityID<Usuario> vendedor, EntityID<Sucursal> sucursal,
            EntityID<TipoEmpleado> tipoEmpleado)
        {
            if (desde > hasta) throw new BusinessException("La fecha desde no puede ser posterior a la fecha hasta.");
            var generadas = new List<ComisionGenerada>();
            Run(null, q => Store.InTransaction(q, () =>
            {
                var grupos = Filter<PromocionesGrupo>(q, false, "\"TipoPromocionComision\" = @p0", (int)TipoPromocionComision.COMISIONES).OrderBy(x => x.ID)
                    .Select(g => GetObjectByID<PromocionesGrupo>(g.ID, q, false, x => x.Sucursales, x => x.PromocionesEnGrupo[0].Promocion, x => x.PromocionesEnGrupo[0].PromocionesDeshabilita))
                    .ToList();
                // With the lines' category values, which the rules read as Linea.<Categoria>_Valor.
                var facturas = Store.GetAll<Factura>(q, true, false, new Expression<Func<Factura, object>>[] { x => x.Lineas[0].SKUEmpresa.SKU.Valores,
                    x => x.Lineas[0].SKUEmpresa.SKU.Producto.ValoresCategoria }, "NOT \"EsSimulacion\" AND NOT \"Suspendida\" AND \"IDVendedor\" IS NOT NULL AND \"FechaDocumento\" BETWEEN @p0 AND @p1 " +
                                                         "AND (@p2::bigint IS NULL OR \"IDVendedor\" = @p2) AND (@p3::bigint IS NULL OR \"IDSucursal\" = @p3)",
                                               desde, hasta, vendedor?.ID, sucursal?.ID);
                var recalculo = Convert.ToInt64(Store.Scalar(q, "INSERT INTO \"RecalculoComision\" (\"Fecha\", \"FechaDesde\", \"FechaHasta\", \"IDUsuario\", \"IDSucursal\", " +
                    "\"IDVendedor\", \"IDTipoEmpleado\") VALUES (now(), @p0, @p1, @p2, @p3, @p4, @p5) RETURNING \"IDRecalculoComision\"",
                    desde, hasta, IDUsuarioActual, sucursal?.ID, vendedor?.ID, tipoEmpleado?.ID));
                var categorias = GetAllEmptyObject<CategoriaProducto>(q);
                foreach (var f in facturas.OrderBy(x => x.FechaDocumento).ThenBy(x => x.ID))
                {
                    foreach (var l in f.Lineas) categorias.ForEach(l.SetValorCategoriaPropertiesForRules);
                    var tipo = TipoEmpleadoVendedor(q, f);
                    if (tipo == null || tipoEmpleado != null && tipo.ID != tipoEmpleado.ID) continue;
                    Store.Execute(q, "DELETE FROM \"ComisionGenerada\" WHERE \"IDFactura\" = @p0", f.ID);
                    var variables = GetEffectiveVariablesNegocio(f.FechaDocumento, q);
                    var aplicada = grupos.Where(g => AplicaEn(g, f)).Select(g => GenerateComisionVendedor(f, tipo.GetEntityID(), g, variables, true)).FirstOrDefault(x => x != null);
                    if (aplicada == null) continue;
                    var c = new ComisionGenerada
                    {
                        Factura = f, Vendedor = f.Vendedor, TipoEmpleado = tipo, Promocion = aplicada.PromocionEnGrupoAux.Promocion,
                        IDRecalculoComision = recalculo, Fecha = DateTime.Now, Comision = (decimal)aplicada.DescuentoAplicado
                    };
                    Store.Save(q, c);
                    generadas.Add(c);
                }
                Store.Execute(q, "UPDATE \"RecalculoComision\" SET \"CantidadComisiones\" = @p1 WHERE \"IDRecalculoComision\" = @p0", recalculo, generadas.Count);
            }));
            return generadas;
        }

        // Whether the group is in force on the invoice's day (both ends included) and holds its branch.
        static bool AplicaEn(PromocionesGrupo g, Factura f)
            => g.VigenciaDesde.Date <= f.FechaDocumento.Date && (g.VigenciaHasta == null || f.FechaDocumento.Date <= g.VigenciaHasta.Value.Date)
               && f.Sucursal != null && g.Sucursales.Any(s => s.ID == f.Sucursal.ID);

        // The seller's employee type at the invoice's branch: its exception, else its fixed post there, else its own.
        TipoEmpleado TipoEmpleadoVendedor(QueryHelper q, Factura f)
        {
            var empleado = GetObjectByID<Usuario>(f.Vendedor.ID, q, false, x => x.Empleado.TipoEmpleado)?.Empleado;
            if (empleado == null) return null;
            if (f.Sucursal != null)
            {
                var puestos = GetPuestoEmpleadoPorDefectoOExcepcionEnSucursal(empleado.GetEntityID(), f.Sucursal, q);
                if (puestos.Item1?.TipoEmpleado != null) return puestos.Item1.TipoEmpleado;
                if (puestos.Item2?.TipoEmpleado != null) return puestos.Item2.TipoEmpleado;
            }
            return empleado.TipoEmpleado;
        }

        /// <summary>The commissions generated for invoices dated in the period, of the branch, seller and employee type given; only those of a recalculation when asked.</summary>
        public List<ComisionGeneradas> GetComisionesGeneradas(EntityID<Sucursal> sucursal, DateTime? desde, DateTime? hasta, EntityID<Usuario> vendedor,
            long? idTipoEmpleado, bool soloRecalculadas, QueryHelper qh = null)
        {
            var sql = "SELECT c.\"IDComisionGenerada\", c.\"IDFactura\", c.\"IDRecalculoComision\", f.\"FechaDocumento\", f.\"SerieInterna\", f.\"NumeroInterno\", " +
                      "s.\"Nombre\" AS \"Sucursal\", u.\"NombreUsuario\" AS \"Vendedor\", t.\"Nombre\" AS \"TipoEmpleado\", p.\"Nombre\" AS \"Regla\", " +
                      "f.\"TotalFinalIVAInc\", c.\"Comision\" FROM \"ComisionGenerada\" c JOIN \"Factura\" f ON f.\"IDFactura\" = c.\"IDFactura\" " +
                      "LEFT JOIN \"Sucursal\" s ON s.\"IDSucursal\" = f.\"IDSucursal\" LEFT JOIN \"Usuario\" u ON u.\"IDUsuario\" = c.\"IDVendedor\" " +
                      "LEFT JOIN \"TipoEmpleado\" t ON t.\"IDTipoEmpleado\" = c.\"IDTipoEmpleado\" LEFT JOIN \"Promocion\" p ON p.\"IDPromocion\" = c.\"IDPromocion\" " +
                      "WHERE (@p0::bigint IS NULL OR f.\"IDSucursal\" = @p0) AND (@p1::timestamp IS NULL OR f.\"FechaDocumento\" >= @p1) " +
                      "AND (@p2::timestamp IS NULL OR f.\"FechaDocumento\" < @p2) AND (@p3::bigint IS NULL OR c.\"IDVendedor\" = @p3) " +
                      "AND (@p4::bigint IS NULL OR c.\"IDTipoEmpleado\" = @p4) AND (NOT @p5 OR c.\"IDRecalculoComision\" IS NOT NULL) " +
                      "ORDER BY f.\"FechaDocumento\", c.\"IDComisionGenerada\"";
            return Run(qh, q => Store.Rows(q, sql, sucursal?.ID, desde?.Date, hasta?.Date.AddDays(1), vendedor?.ID, idTipoEmpleado, soloRecalculadas))
                .Select(r => new ComisionGeneradas
                {
                    IDComisionGenerada = Convert.ToInt64(r["IDComisionGenerada"]), IDDocumento = Convert.ToInt64(r["IDFactura"]),
                    IDRecalculo = r["IDRecalculoComision"] == null ? (long?)null : Convert.ToInt64(r["IDRecalculoComision"]),
                    Fecha = (DateTime)r["FechaDocumento"], Documento = (r["SerieInterna"] + " " + r["NumeroInterno"]).Trim(),
                    Sucursal = r["Sucursal"] as string, Vendedor = r["Vendedor"] as string, TipoEmpleado = r["TipoEmpleado"] as string, Regla = r["Regla"] as string,
                    TotalFactura = Convert.ToDecimal(r["TotalFinalIVAInc"]), Comision = Convert.ToDecimal(r["Comision"])
                }).ToList();
        }
    }
}
