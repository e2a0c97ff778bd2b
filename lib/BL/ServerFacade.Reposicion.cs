using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;
using IPoint.Server.BL.Model.ReportsDTO;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>Unidades: amounts at list price; Neto: amounts less the line discounts.</summary>
        public enum TipoReporteVentas { Unidades, Neto }
    }
}

namespace IPoint.Server.BL
{
    // Branch replenishment and stock rotation: stock, size curves and sales of the chosen products at the chosen branches.
    public partial class ServerFacade
    {
        /// <summary>Stock of every SKU of the products (company rows of the session company) at each of the branches.</summary>
        public List<ConsultaStock> GetConsultaStockSKUsEmpresa(List<long> idsProductos, List<long> idsSucursales, bool esTeorico, QueryHelper qh = null)
            => Run(qh, q => idsProductos.Distinct().Select(x => GetProductoEmpresa(new EntityID<Producto>(x), q)).Where(x => x != null)
                .SelectMany(x => ConsultaStockProducto(x.ID, esTeorico, idsSucursales, false, q)).ToList());

        /// <summary>The size curves of the products, each with its items and the products (of those given) that use it.</summary>
        public List<CurvaTalles> GetCurvasTallesProductos(List<long> idsProductos, QueryHelper qh = null)
            => Run(qh, q =>
            {
                var productos = Store.GetAll<Producto>(q, false, false, null, "\"IDProducto\" = ANY(@p0) AND \"IDCurvaTalles\" IS NOT NULL", idsProductos.ToArray());
                var curvas = Store.GetAll<CurvaTalles>(q, true, false, null, "\"IDCurvaTalles\" = ANY(@p0)",
                    productos.Select(x => x.GetFK("IDCurvaTalles").Value).Distinct().ToArray());
                foreach (var c in curvas) c.Productos.AddRange(productos.Where(x => x.GetFK("IDCurvaTalles") == c.ID));
                return curvas;
            });

        /// <summary>Units and amount sold of each SKU at each branch between the dates (invoices that are not simulations or suspended).</summary>
        public List<RptVentasPorArticulo> GetVentasPorArticulo(List<SKUEmpresaSelectionData> skus, List<long> idsSucursales, DateTime desde, DateTime hasta,
            TipoReporteVentas tipo, QueryHelper qh = null)
            => Run(qh, q => Store.Rows(q,
                "SELECT l.\"IDSKUEmpresa\" AS k, f.\"IDSucursal\" AS s, sum(l.\"Cantidad\") AS u, " +
                "sum(l.\"Cantidad\" * l.\"PrecioUnitario\" - CASE WHEN @p4 THEN l.\"DtoUsuario\" + l.\"DtoPromocion\" + l.\"DtoTarjeta\" ELSE 0 END) AS i " +
                "FROM \"FacturaLinea\" l JOIN \"Factura\" f ON f.\"IDFactura\" = l.\"IDFactura\" WHERE l.\"IDSKUEmpresa\" = ANY(@p0) AND f.\"IDSucursal\" = ANY(@p1) " +
                "AND f.\"FechaDocumento\" >= @p2 AND f.\"FechaDocumento\" < @p3 AND NOT f.\"EsSimulacion\" AND NOT f.\"Suspendida\" GROUP BY 1, 2",
                skus.Select(x => x.ID).Distinct().ToArray(), idsSucursales.ToArray(), desde, hasta, tipo == TipoReporteVentas.Neto)
                .Select(r => new RptVentasPorArticulo { IDSkuEmpresa = (long)r["k"], IDSucursal = (long)r["s"], Unidades = Convert.ToDouble(r["u"]), Importe = Convert.ToDouble(r["i"]) })
                .ToList());
    }
}
