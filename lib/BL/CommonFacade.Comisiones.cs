/*
 * Lists commission recalculation runs for display, each with the names of its user, branch, seller
 * and employee type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.ParamObjects;
using IPoint.Common.BL.Utils;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The commission recalculations, newest first; only the given one when an ID is passed.</summary>
        public List<RecalculoComisionSelectionData> GetRecalculoComisiones(long? idRecalculo, QueryHelper qh = null)
        {
            // Every join is LEFT, so a run with no branch, seller or employee type still appears,
            // with null names. Usuario is joined twice: u is the user who ran it and v the seller.
            // The cast lets a null @p0 be typed, and null turns the key filter off.
            var sql = "SELECT r.\"IDRecalculoComision\", r.\"Fecha\", r.\"FechaDesde\", r.\"FechaHasta\", r.\"CantidadComisiones\", " +
                      "u.\"NombreUsuario\" AS \"Usuario\", s.\"Nombre\" AS \"Sucursal\", v.\"NombreUsuario\" AS \"Vendedor\", t.\"Nombre\" AS \"TipoEmpleado\" " +
                      "FROM \"RecalculoComision\" r LEFT JOIN \"Usuario\" u ON u.\"IDUsuario\" = r.\"IDUsuario\" " +
                      "LEFT JOIN \"Sucursal\" s ON s.\"IDSucursal\" = r.\"IDSucursal\" LEFT JOIN \"Usuario\" v ON v.\"IDUsuario\" = r.\"IDVendedor\" " +
                      "LEFT JOIN \"TipoEmpleado\" t ON t.\"IDTipoEmpleado\" = r.\"IDTipoEmpleado\" " +
                      "WHERE (@p0::bigint IS NULL OR r.\"IDRecalculoComision\" = @p0) ORDER BY r.\"Fecha\" DESC, r.\"IDRecalculoComision\" DESC";
            // The direct casts and conversions require non-null dates and count, while the name
            // columns use as string, so a missing name becomes null.
            return Run(qh, q => Store.Rows(q, sql, idRecalculo)).Select(r => new RecalculoComisionSelectionData
            {
                IDRecalculo = Convert.ToInt64(r["IDRecalculoComision"]),
                Fecha = (DateTime)r["Fecha"],
                FechaDesde = (DateTime)r["FechaDesde"],
                FechaHasta = (DateTime)r["FechaHasta"],
                CantidadComisiones = Convert.ToInt32(r["CantidadComisiones"]),
                Usuario = r["Usuario"] as string,
                Sucursal = r["Sucursal"] as string,
                Vendedor = r["Vendedor"] as string,
                TipoEmpleado = r["TipoEmpleado"] as string
            }).ToList();
        }
    }
}
