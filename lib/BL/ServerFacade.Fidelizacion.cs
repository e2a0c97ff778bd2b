/*
 * Supplies the base class with the current user and company IDs, and lists the loyalty cards of
 * one card type, optionally filtered by customer and points range, together with the total of
 * their points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>
        /// These are null when no caller user or company is set.
        /// </summary>
        protected override long? IDUsuarioActual => CallerUser?.ID;
        protected override long? IDEmpresaActual => Empresa?.ID;

        /// <summary>The loyalty cards of the card type (of the customer, within the points range), and their total points.</summary>
        public Tuple<List<FidelizacionClienteSelectionData>, decimal> GetFidelizacionesClientes(EntityID<TarjetaFidelizacion> tarjeta,
            EntityID<ClienteRetail> cliente, decimal? puntosDesde, decimal? puntosHasta, QueryHelper qh = null)
        {
            // Each optional filter left null is bound as a typed null, so its IS NULL test
            // switches that condition off. The LEFT JOIN keeps cards that have no customer.
            var sql = "SELECT f.\"IDFidelizacionCliente\", f.\"Numero\", f.\"Puntos\", c.\"Nombre\", c.\"Apellido\" FROM \"FidelizacionCliente\" f " +
                      "LEFT JOIN \"ClienteRetail\" c ON c.\"IDClienteRetail\" = f.\"IDClienteRetail\" WHERE f.\"IDTarjetaFidelizacion\" = @p0 " +
                      "AND (@p1::bigint IS NULL OR f.\"IDClienteRetail\" = @p1) AND (@p2::numeric IS NULL OR f.\"Puntos\" >= @p2) " +
                      "AND (@p3::numeric IS NULL OR f.\"Puntos\" <= @p3) ORDER BY f.\"Numero\"";
            // A card with no customer gets a null Cliente. Otherwise name and surname are joined
            // and trimmed, so a missing surname leaves just the name.
            var rows = Run(qh, q => Store.Rows(q, sql, tarjeta.ID, cliente?.ID, puntosDesde, puntosHasta)).Select(r => new FidelizacionClienteSelectionData
            {
                ID = Convert.ToInt64(r["IDFidelizacionCliente"]),
                NumeroTarjeta = Convert.ToInt64(r["Numero"]),
                Puntos = Convert.ToDecimal(r["Puntos"]),
                Cliente = r["Nombre"] == null ? null : ((string)r["Nombre"] + " " + r["Apellido"]).Trim()
            }).ToList();
            // The total is summed over the returned rows, so it follows the same filters. An empty
            // result gives 0.
            return Tuple.Create(rows, rows.Sum(x => x.Puntos));
        }
    }
}
