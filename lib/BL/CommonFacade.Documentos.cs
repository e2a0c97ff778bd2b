/*
 * Search lists of sales receipts, purchase invoices and cash counts. Each is filtered by an
 * optional day range and optional keys, sorted by date and returned as selection rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    // Searches of receipts, purchase invoices and cash counts: whole days from/to, and the document's key when given.
    public partial class CommonFacade
    {
        const string DiasWhere = "(@p0::date IS NULL OR \"Fecha\"::date >= @p0::date) AND (@p1::date IS NULL OR \"Fecha\"::date <= @p1::date)";

        /// <summary>Sales receipts by day range, number and key.</summary>
        public List<ReciboSelectionData> GetRecibosByFilter(DateTime? fechaDesde = null, DateTime? fechaHasta = null, long? numero = null, EntityID<Recibo> recibo_ID = null, QueryHelper qh = null)
            => Filter<Recibo>(qh, true, "NOT \"EsCompra\" AND " + DiasWhere + " AND (@p2::bigint IS NULL OR \"Numero\" = @p2) AND (@p3::bigint IS NULL OR \"IDRecibo\" = @p3)",
                              fechaDesde, fechaHasta, numero, recibo_ID?.ID)
               .OrderBy(x => x.Fecha)
               .Select(x => new ReciboSelectionData { ID = x.ID, Codigo = x.Serie + " " + x.Numero, Nombre = x.Cliente?.Nombre, Fecha = x.Fecha, Moneda = x.Moneda?.Nombre, Total = x.Total })
               .ToList();

        /// <summary>Purchase invoices by day range, number and key.</summary>
        public List<FacturaCompraSelectionData> GetFacturasCompraByFilter(DateTime? fechaDesde = null, DateTime? fechaHasta = null, long? numero = null, EntityID<FacturaCompra> facturaCompra_ID = null, QueryHelper qh = null)
            => Filter<FacturaCompra>(qh, true, DiasWhere + " AND (@p2::bigint IS NULL OR \"Numero\" = @p2) AND (@p3::bigint IS NULL OR \"IDFacturaCompra\" = @p3)",
                                     fechaDesde, fechaHasta, numero, facturaCompra_ID?.ID)
               .OrderBy(x => x.Fecha)
               .Select(x => new FacturaCompraSelectionData { ID = x.ID, Codigo = x.Serie + " " + x.Numero, Nombre = x.ProveedorNombre, Fecha = x.Fecha, Moneda = x.Moneda?.Nombre, Total = x.Total })
               .ToList();

        /// <summary>Cash counts by day range, branch of their register and register.</summary>
        public List<ArqueoCajaSelectionData> GetArqueosCajaByFilter(DateTime? fechaDesde = null, DateTime? fechaHasta = null, EntityID<Sucursal> sucursal = null, EntityID<Caja> caja = null, QueryHelper qh = null)
            => Filter<ArqueoCaja>(qh, true, DiasWhere + " AND (@p2::bigint IS NULL OR \"IDCaja\" IN (SELECT \"IDCaja\" FROM \"Caja\" WHERE \"IDSucursal\" = @p2)) AND (@p3::bigint IS NULL OR \"IDCaja\" = @p3)",
                                  fechaDesde, fechaHasta, sucursal?.ID, caja?.ID)
               .OrderBy(x => x.Fecha)
               .Select(x => new ArqueoCajaSelectionData { ID = x.ID, Codigo = x.ID.ToString(), Nombre = x.Caja?.NombreCaja, Fecha = x.Fecha, EsApertura = x.EsApertura, Total = x.Total })
               .ToList();
    }
}
