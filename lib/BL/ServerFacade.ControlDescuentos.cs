/*
 * Queries and marks discounts given on invoices, for auditing. Both list queries share one
 * FROM/WHERE text and the argument builder ArgsControl, so positions @p0 to @p2 are always branch,
 * start and end, and each query adds its own parameters from @p3.
 * GetDocumentosForControlDescuentos totals the discounts per invoice.
 * GetArticulosForControlArticulos lists single lines and attaches SKU data.
 * AuditarControlDescuento sets or clears an invoice's audit stamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>
        /// Simulated and suspended invoices are always excluded. A null branch or date turns its
        /// condition off through "IS NULL OR". The casts give the null parameters a type.
        /// </summary>
        const string DocsControlDescuentos =
            "FROM \"Factura\" f JOIN \"FacturaLinea\" l ON l.\"IDFactura\" = f.\"IDFactura\" LEFT JOIN \"Sucursal\" s ON s.\"IDSucursal\" = f.\"IDSucursal\" " +
            "LEFT JOIN \"Usuario\" u ON u.\"IDUsuario\" = f.\"IDUsuarioAuditado\" " +
            "WHERE NOT f.\"EsSimulacion\" AND NOT f.\"Suspendida\" AND (@p0::bigint IS NULL OR f.\"IDSucursal\" = @p0) " +
            "AND (@p1::timestamp IS NULL OR f.\"FechaDocumento\" >= @p1) AND (@p2::timestamp IS NULL OR f.\"FechaDocumento\" < @p2) ";

        static object[] ArgsControl(EntityID<Sucursal> sucursal, DateTime? desde, DateTime? hasta, params object[] mas)
            => new object[] { sucursal?.ID, desde?.Date, hasta?.Date.AddDays(1) }.Concat(mas).ToArray();

        /// <summary>
        /// Invoices of the branch and dates with discounts of the kinds asked (manual, promotion, card);
        /// soloPendientesAuditar keeps those with manual discounts no one has audited.
        /// </summary>
        public List<ControlDescuentosPorDocumento> GetDocumentosForControlDescuentos(EntityID<Sucursal> sucursal, DateTime? desde, DateTime? hasta,
            bool soloPendientesAuditar, bool dtoUsuario, bool dtoPromos, bool dtoTarjetas, QueryHelper qh = null)
        {
            // Rows are grouped per invoice so each discount kind is summed. HAVING keeps an
            // invoice when any asked kind has a nonzero sum. @p3 drops invoices that already have
            // an auditor.
            var sql = "SELECT f.\"IDFactura\", f.\"FechaDocumento\", f.\"SerieInterna\", f.\"NumeroInterno\", f.\"TotalFinalIVAInc\", s.\"Nombre\" AS suc, " +
                      "f.\"IDUsuarioAuditado\", u.\"NombreUsuario\", sum(l.\"DtoUsuario\") AS du, sum(l.\"DtoPromocion\") AS dp, sum(l.\"DtoTarjeta\") AS dt " +
                      DocsControlDescuentos +
                      "AND (NOT @p3 OR f.\"IDUsuarioAuditado\" IS NULL) " +
                      "GROUP BY f.\"IDFactura\", s.\"Nombre\", u.\"NombreUsuario\" " +
                      "HAVING (@p4 AND sum(l.\"DtoUsuario\") <> 0) OR (@p5 AND sum(l.\"DtoPromocion\") <> 0) OR (@p6 AND sum(l.\"DtoTarjeta\") <> 0) " +
                      "ORDER BY f.\"FechaDocumento\", f.\"IDFactura\"";
            // soloPendientesAuditar forces manual discounts on and promotions and cards off. For
            // example, pending=true with dtoPromos=true gives @p4=true, @p5=false and @p6=false,
            // so only unaudited invoices with manual discounts remain. ID and IDDocumento both
            // carry the invoice id. A database null auditor becomes a null long? through "as".
            return Run(qh, q => Store.Rows(q, sql, ArgsControl(sucursal, desde, hasta, soloPendientesAuditar, dtoUsuario || soloPendientesAuditar, dtoPromos && !soloPendientesAuditar, dtoTarjetas && !soloPendientesAuditar)))
                .Select(r => new ControlDescuentosPorDocumento
                {
                    ID = (long)r["IDFactura"], IDDocumento = (long)r["IDFactura"], Fecha = (DateTime)r["FechaDocumento"],
                    Documento = r["SerieInterna"] + "-" + r["NumeroInterno"], Sucursal = r["suc"] as string, Total = Convert.ToDecimal(r["TotalFinalIVAInc"]),
                    DtoUsuario = Convert.ToDecimal(r["du"]), DtoPromocion = Convert.ToDecimal(r["dp"]), DtoTarjeta = Convert.ToDecimal(r["dt"]),
                    IDUsuarioAuditado = r["IDUsuarioAuditado"] as long?, UsuarioAudiatado = r["NombreUsuario"] as string,
                }).ToList();
        }

        /// <summary>Invoice lines of the branch and dates with manual or promotion discounts; with neither asked, lines with any discount.</summary>
        public List<ControlDescuentosPorArticulos> GetArticulosForControlArticulos(EntityID<Sucursal> sucursal, DateTime? desde, DateTime? hasta,
            bool dtoUsuario, bool dtoPromos, QueryHelper qh = null)
        {
            // With neither flag set, @p5 keeps lines with any manual, promotion or card discount.
            bool todos = !dtoUsuario && !dtoPromos;
            var sql = "SELECT l.\"IDFacturaLinea\", f.\"IDFactura\", f.\"FechaDocumento\", f.\"SerieInterna\", f.\"NumeroInterno\", s.\"Nombre\" AS suc, " +
                      "l.\"Cantidad\", l.\"PrecioUnitario\", l.\"DtoUsuario\", l.\"DtoPromocion\", l.\"IDSKUEmpresa\" " + DocsControlDescuentos +
                      "AND ((@p3 AND l.\"DtoUsuario\" <> 0) OR (@p4 AND l.\"DtoPromocion\" <> 0) OR (@p5 AND (l.\"DtoUsuario\" <> 0 OR l.\"DtoPromocion\" <> 0 OR l.\"DtoTarjeta\" <> 0))) " +
                      "ORDER BY f.\"FechaDocumento\", l.\"IDFacturaLinea\"";
            return Run(qh, q =>
            {
                var rows = Store.Rows(q, sql, ArgsControl(sucursal, desde, hasta, dtoUsuario, dtoPromos, todos));
                // Lines with no SKU are left out of the lookup. Each SKU is fetched once however
                // many lines share it.
                var ids = rows.Select(r => r["IDSKUEmpresa"] as long?).Where(x => x.HasValue).Select(x => x.Value).Distinct().ToArray();
                // No SKU query runs when there are no ids. This query numbers its own parameters
                // from @p0. Each SKU is loaded with product and size and turned into selection
                // data keyed by id.
                var skus = ids.Length == 0 ? new Dictionary<long, SKUEmpresaSelectionData>() :
                    Store.GetAll<SKUEmpresa>(q, true, false, new LambdaExpression[] { (Expression<Func<SKUEmpresa, object>>)(x => x.SKU.Producto), (Expression<Func<SKUEmpresa, object>>)(x => x.SKU.Talle) },
                        "\"IDSKUEmpresa\" = ANY(@p0)", ids).ToDictionary(x => x.ID, x => (SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(x));
                // A line whose SKU id is null or was not loaded gets a null SKUEmpresa.
                return rows.Select(r => new ControlDescuentosPorArticulos
                {
                    ID = (long)r["IDFacturaLinea"], IDDocumento = (long)r["IDFactura"], Fecha = (DateTime)r["FechaDocumento"],
                    Documento = r["SerieInterna"] + "-" + r["NumeroInterno"], Sucursal = r["suc"] as string,
                    Cantidad = Convert.ToDouble(r["Cantidad"]), PrecioUnitario = Convert.ToDouble(r["PrecioUnitario"]),
                    DtoUsuario = Convert.ToDecimal(r["DtoUsuario"]), DtoPromocion = Convert.ToDecimal(r["DtoPromocion"]),
                    IDSKUEmpresa = r["IDSKUEmpresa"] as long?,
                    SKUEmpresa = r["IDSKUEmpresa"] is long id && skus.TryGetValue(id, out var sku) ? sku : null,
                }).ToList();
            });
        }

        /// <summary>Marks the invoice's discounts as audited by the signed-in user, or clears the audit.</summary>
        public void AuditarControlDescuento(EntityID<Documento> documento, bool auditar, QueryHelper qh = null)
        {
            // Only setting an audit needs a signed-in user; clearing one does not.
            if (auditar && CallerUser == null) throw new BusinessException("No hay un usuario en la sesión");
            // Clearing writes null to both the auditor and the date. Zero affected rows means no
            // invoice has that id, which throws. The stamp is the server's local time.
            if (Run(qh, q => Store.Execute(q, "UPDATE \"Factura\" SET \"IDUsuarioAuditado\" = @p0, \"FechaAuditado\" = @p1 WHERE \"IDFactura\" = @p2",
                    auditar ? (object)CallerUser.ID : null, auditar ? (object)DateTime.Now : null, documento.ID)) == 0)
                throw new BusinessException("No existe el documento " + documento.ID);
        }
    }
}
