/*
 * Answers cash-register queries: filtered cash movements read with raw SQL, the closing count of a
 * session, purchase receipts, a single purchase invoice, and a date change on a movement. The
 * movement query maps each row by column name into VW_Movimientos_Caja. Optional filters are
 * passed as nullable parameters that switch themselves off when null.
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
        /// <summary>
        /// Cash movements within the dates and matching the filters given (null ones are ignored), in time order;
        /// the branch is the movement's or its register's; system-internal types only with incluirInternos.
        /// </summary>
        public List<VW_Movimientos_Caja> GetMovimientosCajaByFilter(DateTime? desde, DateTime? hasta, EntityID<TipoMovimientoCaja> tipoMovimiento,
            EntityID<TipoMedioPago> medioPago, EntityID<Moneda> moneda, EntityID<Sucursal> sucursal, EntityID<Caja> caja, EntityID<ArqueoCaja> apertura,
            bool incluirInternos, QueryHelper qh = null)
        {
            // Both date bounds are inclusive. The branch filter uses the movement's own branch and
            // falls back to its register's. Because the type is LEFT JOINed, a movement with no
            // type is treated as non-internal and is kept even when @p8 is false. Sorting by ID
            // breaks ties between movements at the same time.
            var sql = "SELECT m.* FROM \"MovimientoCaja\" m LEFT JOIN \"Caja\" c ON c.\"IDCaja\" = m.\"IDCaja\" " +
                      "LEFT JOIN \"TipoMovimientoCaja\" t ON t.\"IDTipoMovimientoCaja\" = m.\"IDTipoMovimientoCaja\" " +
                      "WHERE (@p0::timestamp IS NULL OR m.\"Fecha\" >= @p0) AND (@p1::timestamp IS NULL OR m.\"Fecha\" <= @p1) " +
                      "AND (@p2::bigint IS NULL OR m.\"IDTipoMovimientoCaja\" = @p2) AND (@p3::bigint IS NULL OR m.\"IDTipoMedioPago\" = @p3) " +
                      "AND (@p4::bigint IS NULL OR m.\"IDMoneda\" = @p4) AND (@p5::bigint IS NULL OR coalesce(m.\"IDSucursal\", c.\"IDSucursal\") = @p5) " +
                      "AND (@p6::bigint IS NULL OR m.\"IDCaja\" = @p6) AND (@p7::bigint IS NULL OR m.\"IDArqueoApertura\" = @p7) " +
                      "AND (@p8 OR NOT coalesce(t.\"InternoSistema\", false)) ORDER BY m.\"Fecha\", m.\"IDMovimientoCaja\"";
            // Converts a nullable column to long?, keeping null as null.
            long? L(object o) => o == null ? (long?)null : Convert.ToInt64(o);
            // The parameter order must match @p0 through @p8. A null register, currency or
            // payment-method ID becomes 0, while the other optional IDs stay null.
            return Run(qh, q => Store.Rows(q, sql, desde, hasta, tipoMovimiento?.ID, medioPago?.ID, moneda?.ID, sucursal?.ID, caja?.ID, apertura?.ID, incluirInternos))
                .Select(r => new VW_Movimientos_Caja
                {
                    ID_Movimiento_Caja = Convert.ToInt64(r["IDMovimientoCaja"]), Fecha_Hora = (DateTime)r["Fecha"], Monto = Convert.ToDecimal(r["Monto"]),
                    ID_Caja = L(r["IDCaja"]) ?? 0, ID_Moneda = L(r["IDMoneda"]) ?? 0, ID_Tipo_Medio_Pago = L(r["IDTipoMedioPago"]) ?? 0,
                    ID_Tipo_Movimiento_Caja = L(r["IDTipoMovimientoCaja"]), ID_Arqueo_Apertura = L(r["IDArqueoApertura"]),
                    ID_Documento = L(r["IDDocumento"]), ID_Factura_Medio_Pago = L(r["IDFacturaMedioPago"]), Manual = (bool)r["Manual"]
                }).ToList();
        }

        /// <summary>The closing count of the session an opening count starts: the register's first closing after it; null while open.</summary>
        public ArqueoCaja GetCierreCajaByAperturaCaja(EntityID<ArqueoCaja> apertura, QueryHelper qh = null)
            => Filter<ArqueoCaja>(qh, true, "NOT \"EsApertura\" AND \"IDCaja\" = (SELECT \"IDCaja\" FROM \"ArqueoCaja\" WHERE \"IDArqueoCaja\" = @p0) " +
                                            "AND \"Fecha\" >= (SELECT \"Fecha\" FROM \"ArqueoCaja\" WHERE \"IDArqueoCaja\" = @p0)", apertura.ID)
               .OrderBy(x => x.Fecha).FirstOrDefault();

        /// <summary>Sets the date and time of a cash movement.</summary>
        public void UpdateMovimientoCaja(EntityID<MovimientoCaja> movimiento, DateTime fecha, QueryHelper qh = null)
        {
            // A count of zero updated rows means the movement ID did not match, and it is raised
            // as a business error.
            if (Run(qh, q => Store.Execute(q, "UPDATE \"MovimientoCaja\" SET \"Fecha\" = @p1 WHERE \"IDMovimientoCaja\" = @p0", movimiento.ID, fecha)) == 0)
                throw new IPoint.Commons.Exceptions.BusinessException("El movimiento de caja no existe");
        }

        /// <summary>Purchase receipts by day range, number and key.</summary>
        public List<ReciboSelectionData> GetRecibosCompraByFilter(DateTime? fechaDesde = null, DateTime? fechaHasta = null, long? numero = null, EntityID<Recibo> recibo_ID = null, QueryHelper qh = null)
            => Filter<Recibo>(qh, true, "\"EsCompra\" AND " + DiasWhere + " AND (@p2::bigint IS NULL OR \"Numero\" = @p2) AND (@p3::bigint IS NULL OR \"IDRecibo\" = @p3)",
                              fechaDesde, fechaHasta, numero, recibo_ID?.ID)
               .OrderBy(x => x.Fecha)
               .Select(x => new ReciboSelectionData { ID = x.ID, Codigo = x.Serie + " " + x.Numero, Nombre = x.Cliente?.Nombre, Fecha = x.Fecha, Moneda = x.Moneda?.Nombre, Total = x.Total })
               .ToList();

        /// <summary>A purchase invoice by key; null when there is none.</summary>
        public FacturaCompra GetFacturaCompra(EntityID<FacturaCompra> id, QueryHelper qh = null) => GetObjectByID<FacturaCompra>(id.ID, qh);
    }
}
