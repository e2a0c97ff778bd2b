using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The next supplier code: one above the highest numeric code.</summary>
        public string GetNextNumeroProveedor() => NextNumero("Codigo");

        /// <summary>The next supplier accounting number: one above the highest numeric one.</summary>
        public string GetNextNumeroProveedorContabilidad() => NextNumero("NroContabilidad");

        static string NextNumero(string columna)
            => Convert.ToString(Run(null, q => Store.Scalar(q, "SELECT coalesce(max(" + Store.Q(columna) + "::numeric), 0) + 1 FROM \"Proveedor\" WHERE " +
                Store.Q(columna) + " ~ '^[0-9]+$'")));

        /// <summary>The client's statement: invoices (debit) and sale receipts (credit) by date, with the running balance.</summary>
        public List<EstadoCuentaLinea> GetEstadoCuentaCliente(long idCliente)
        {
            var rows = Run(null, q => Store.Rows(q,
                "SELECT \"FechaDocumento\" AS f, coalesce(\"SerieInterna\", '') || ' ' || coalesce(\"NumeroInterno\"::text, '') AS d, \"TotalFinalIVAInc\" AS debe, 0::numeric AS haber " +
                "FROM \"Factura\" WHERE \"IDCliente\" = @p0 AND NOT \"EsSimulacion\" UNION ALL " +
                "SELECT \"Fecha\", 'Recibo ' || coalesce(\"Serie\", '') || ' ' || coalesce(\"Numero\"::text, ''), 0, \"Total\" FROM \"Recibo\" WHERE \"IDCliente\" = @p0 AND NOT \"EsCompra\" " +
                "ORDER BY 1", idCliente));
            decimal saldo = 0;
            return rows.Select(r =>
            {
                var l = new EstadoCuentaLinea { Fecha = (DateTime)r["f"], Documento = ((string)r["d"]).Trim(), Debe = (decimal)r["debe"], Haber = (decimal)r["haber"] };
                l.Saldo = saldo += l.Debe - l.Haber;
                return l;
            }).ToList();
        }
    }
}
