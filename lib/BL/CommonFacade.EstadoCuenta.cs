/*
 * Builds a customer's account statement by reading issued invoices and sales receipts in one SQL
 * union, sorted by date. It then walks the rows in that order and keeps a running balance, so each
 * item carries the balance after it.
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
        /// The customer's issued invoices (debit; credit notes credit) and sales receipts (credit) in the currency, oldest first,
        /// each with the balance after it.
        /// </summary>
        public List<EstadoCuentaClienteItem> GetEstadoCuentaCliente(EntityID<Cliente> cliente, long? idMoneda, QueryHelper qh = null)
        {
            // The @p1 cast lets a null currency skip that filter. Credit-note types (@p2) move the
            // invoice total from Debe to Haber. ORDER BY 1 sorts by the date column shared by both
            // branches of the union.
            var sql = "SELECT f.\"FechaDocumento\" AS \"Fecha\", 'Factura ' || coalesce(f.\"SerieInterna\", '') || ' ' || coalesce(f.\"NumeroInterno\"::text, '') AS \"Documento\", " +
                      "CASE WHEN t.\"Tipo\" = @p2 THEN 0 ELSE f.\"TotalFinalIVAInc\" END AS \"Debe\", CASE WHEN t.\"Tipo\" = @p2 THEN f.\"TotalFinalIVAInc\" ELSE 0 END AS \"Haber\" " +
                      "FROM \"Factura\" f LEFT JOIN \"TipoDocumento\" t ON t.\"IDTipoDocumento\" = f.\"IDTipoDocumento\" " +
                      "WHERE NOT f.\"EsSimulacion\" AND NOT f.\"Suspendida\" AND f.\"IDCliente\" = @p0 AND (@p1::bigint IS NULL OR f.\"IDMoneda\" = @p1) " +
                      "UNION ALL SELECT r.\"Fecha\", 'Recibo ' || coalesce(r.\"Serie\", '') || ' ' || coalesce(r.\"Numero\"::text, ''), 0, r.\"Total\" FROM \"Recibo\" r " +
                      "WHERE NOT r.\"EsCompra\" AND r.\"IDCliente\" = @p0 AND (@p1::bigint IS NULL OR r.\"IDMoneda\" = @p1) ORDER BY 1";
            // The projection below captures this variable and adds to it row by row, so the
            // balance depends on the date order above. For example, an invoice of 100 followed by
            // a receipt of 40 gives balances of 100 and then 60.
            decimal saldo = 0;
            return Run(qh, q => Store.Rows(q, sql, cliente.ID, idMoneda, (int)TipoDoc.NotaCrédito)).Select(r =>
            {
                var i = new EstadoCuentaClienteItem { Fecha = (DateTime)r["Fecha"], Documento = ((string)r["Documento"]).Trim(), Debe = Convert.ToDecimal(r["Debe"]), Haber = Convert.ToDecimal(r["Haber"]) };
                saldo += i.Debe - i.Haber;
                i.Saldo = saldo;
                return i;
            }).ToList();
        }
    }
}
