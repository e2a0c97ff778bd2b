/*
 * Runs two report queries in raw SQL, a branch search and a listing of cash movements with joined
 * display names. Each reads its result rows by column alias into selection data. Null filters
 * switch themselves off through IS NULL tests on typed parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>Branches whose code starts with and name contains the texts, of the company and branch group given.</summary>
        public List<SucursalSelectionData> SearchSucursales(string codigo, string nombre, EntityID<Empresa> empresa, EntityID<GrupoSucursales> grupo, QueryHelper qh = null)
        {
            // The code is matched as a case-insensitive prefix and the name as a case-insensitive
            // substring. The group filter uses EXISTS, so a branch appears only once even if it
            // belongs to the group several times. Results are sorted by code.
            var sql = "SELECT s.\"IDSucursal\", s.\"Codigo\", s.\"Nombre\", e.\"Nombre\" AS \"Empresa\" FROM \"Sucursal\" s LEFT JOIN \"Empresa\" e ON e.\"IDEmpresa\" = s.\"IDEmpresa\" " +
                      "WHERE (@p0::text IS NULL OR s.\"Codigo\" ILIKE @p0 || '%') AND (@p1::text IS NULL OR s.\"Nombre\" ILIKE '%' || @p1 || '%') " +
                      "AND (@p2::bigint IS NULL OR s.\"IDEmpresa\" = @p2) AND (@p3::bigint IS NULL OR EXISTS (SELECT 1 FROM \"GrupoSucursalesSucursal\" g " +
                      "WHERE g.\"IDSucursal\" = s.\"IDSucursal\" AND g.\"IDGrupoSucursales\" = @p3)) ORDER BY s.\"Codigo\"";
            // The parameter order must match @p0 through @p3. The company name is null when the
            // branch has no matching company.
            return Run(qh, q => Store.Rows(q, sql, codigo, nombre, empresa?.ID, grupo?.ID)).Select(r => new SucursalSelectionData
            {
                ID = Convert.ToInt64(r["IDSucursal"]), Codigo = r["Codigo"] as string, Nombre = r["Nombre"] as string, Empresa = r["Empresa"] as string
            }).ToList();
        }

        /// <summary>
        /// Cash movements between the dates that match the filters given (null ones are ignored); the
        /// movements of system-internal types only with incluirInternos; the branch is the movement's or its register's.
        /// </summary>
        public List<MovimientoCajaSelectionData> GetMovimientosCajaByFilter(DateTime desde, DateTime hasta, EntityID<TipoMovimientoCaja> tipoMovimiento,
            EntityID<TipoMedioPago> medioPago, EntityID<Moneda> moneda, EntityID<Sucursal> sucursal, decimal? montoDesde, decimal? montoHasta,
            bool incluirInternos, QueryHelper qh = null)
        {
            // The date and amount bounds are inclusive, and the amount bounds are skipped when
            // null. The branch name uses the movement's branch and falls back to its register's.
            // Signo defaults to 1 when a movement has no type, and such a movement is not excluded
            // as internal.
            var sql = "SELECT m.\"IDMovimientoCaja\", m.\"Fecha\", m.\"Monto\", s.\"Nombre\" AS \"Sucursal\", t.\"Descripcion\" AS \"TipoMovimiento\", " +
                      "mo.\"Nombre\" AS \"Moneda\", mp.\"Nombre\" AS \"MedioPago\", mp.\"TipoMPago\", coalesce(t.\"Signo\", 1) AS \"Signo\" FROM \"MovimientoCaja\" m " +
                      "LEFT JOIN \"Caja\" c ON c.\"IDCaja\" = m.\"IDCaja\" LEFT JOIN \"Sucursal\" s ON s.\"IDSucursal\" = coalesce(m.\"IDSucursal\", c.\"IDSucursal\") LEFT JOIN \"TipoMovimientoCaja\" t ON t.\"IDTipoMovimientoCaja\" = m.\"IDTipoMovimientoCaja\" " +
                      "LEFT JOIN \"Moneda\" mo ON mo.\"IDMoneda\" = m.\"IDMoneda\" LEFT JOIN \"TipoMedioPago\" mp ON mp.\"IDTipoMedioPago\" = m.\"IDTipoMedioPago\" " +
                      "WHERE m.\"Fecha\" >= @p0 AND m.\"Fecha\" <= @p1 AND (@p2::bigint IS NULL OR m.\"IDTipoMovimientoCaja\" = @p2) " +
                      "AND (@p3::bigint IS NULL OR m.\"IDTipoMedioPago\" = @p3) AND (@p4::bigint IS NULL OR m.\"IDMoneda\" = @p4) " +
                      "AND (@p5::bigint IS NULL OR coalesce(m.\"IDSucursal\", c.\"IDSucursal\") = @p5) AND (@p6::numeric IS NULL OR m.\"Monto\" >= @p6) " +
                      "AND (@p7::numeric IS NULL OR m.\"Monto\" <= @p7) AND (@p8 OR NOT coalesce(t.\"InternoSistema\", false)) ORDER BY m.\"Fecha\", m.\"IDMovimientoCaja\"";
            // The parameter order must match @p0 through @p8. A missing payment-method kind is
            // reported as 0.
            return Run(qh, q => Store.Rows(q, sql, desde, hasta, tipoMovimiento?.ID, medioPago?.ID, moneda?.ID, sucursal?.ID, montoDesde, montoHasta, incluirInternos))
                .Select(r => new MovimientoCajaSelectionData
                {
                    ID = Convert.ToInt64(r["IDMovimientoCaja"]), Fecha = (DateTime)r["Fecha"], Monto = Convert.ToDecimal(r["Monto"]),
                    Sucursal = r["Sucursal"] as string, TipoMovimiento = r["TipoMovimiento"] as string, Moneda = r["Moneda"] as string,
                    Medio_Pago = r["MedioPago"] as string, Tipo_Medio_Pago_Medio_Pago = r["TipoMPago"] == null ? 0 : Convert.ToInt32(r["TipoMPago"]), Signo = Convert.ToInt32(r["Signo"])
                }).ToList();
        }
    }
}
