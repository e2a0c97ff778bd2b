using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>
        /// Simulated invoices dated within the days given, by internal series and number when given; the lines
        /// come with their SKU (size, category values) for the simulation screen that opens one.
        /// </summary>
        public List<FacturaSimulacionSelectionData> GetFacturasSimulacion(DateTime desde, DateTime hasta, string serie, int? numero)
            => Run(null, q => Store.GetAll<Factura>(q, true, false, new Expression<Func<Factura, object>>[] { x => x.Lineas[0].SKUEmpresa.SKU.Talle,
                    x => x.Lineas[0].SKUEmpresa.SKU.Valores, x => x.Lineas[0].SKUEmpresa.SKU.Producto.ValoresCategoria }, "\"EsSimulacion\" AND \"FechaDocumento\"::date BETWEEN @p0::date AND @p1::date" +
                                           " AND (@p2::text IS NULL OR \"SerieInterna\" = @p2) AND (@p3::int IS NULL OR \"NumeroInterno\" = @p3)",
                                desde, hasta, string.IsNullOrWhiteSpace(serie) ? null : serie.Trim(), numero)
               .OrderBy(x => x.FechaDocumento).Select(x => new FacturaSimulacionSelectionData { Factura = x }).ToList());
    }
}
