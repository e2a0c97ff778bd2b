using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>Simulated invoices dated within the days given, by internal series and number when given.</summary>
        public List<FacturaSimulacionSelectionData> GetFacturasSimulacion(DateTime desde, DateTime hasta, string serie, int? numero)
            => Filter<Factura>(null, true, "\"EsSimulacion\" AND \"FechaDocumento\"::date BETWEEN @p0::date AND @p1::date" +
                                           " AND (@p2::text IS NULL OR \"SerieInterna\" = @p2) AND (@p3::int IS NULL OR \"NumeroInterno\" = @p3)",
                                desde, hasta, string.IsNullOrWhiteSpace(serie) ? null : serie.Trim(), numero)
               .OrderBy(x => x.FechaDocumento).Select(x => new FacturaSimulacionSelectionData { Factura = x }).ToList();
    }
}
