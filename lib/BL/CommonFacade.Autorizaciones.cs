/*
 * Reads the authorizations recorded against one invoice as display rows, with the name of the user
 * who gave each one.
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
        /// <summary>The authorizations given on the invoice (document) with this key, oldest first.</summary>
        public List<AutorizacionSelectionData> GetAutorizacionesFactura(long idDocumento, QueryHelper qh = null)
        {
            // Authorizations are stored by entity name and key, so the fixed name Factura selects
            // invoice rows. The LEFT JOIN keeps an authorization with no matching user, giving it
            // a null Usuario, and IDAutorizacion orders rows that share a date.
            var sql = "SELECT a.\"IDAutorizacion\", a.\"Fecha\", a.\"Funcion\", a.\"Motivo\", u.\"NombreUsuario\" FROM \"Autorizacion\" a " +
                      "LEFT JOIN \"Usuario\" u ON u.\"IDUsuario\" = a.\"IDUsuario\" " +
                      "WHERE a.\"Entidad\" = @p0 AND a.\"IDEntidad\" = @p1 ORDER BY a.\"Fecha\", a.\"IDAutorizacion\"";
            return Run(qh, q => Store.Rows(q, sql, "Factura", idDocumento)).Select(r => new AutorizacionSelectionData
            {
                ID = Convert.ToInt64(r["IDAutorizacion"]),
                Fecha = (DateTime)r["Fecha"],
                Funcion = r["Funcion"] as string,
                Motivo = r["Motivo"] as string,
                Usuario = r["NombreUsuario"] as string
            }).ToList();
        }
    }
}
