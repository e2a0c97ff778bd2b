/*
 * Saves a price list with its edited prices inside one Store.InTransaction call. The list is saved
 * first, then deletions run by ID but only within this list. Finally each price selected by
 * GuardarPrecio is upserted, keyed by list and company SKU.
 */
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Common.BL.ParamObjects;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        // Saves the list, its new or changed prices (an inherited price changed here becomes the list's own) and removes its deleted prices.
        public void SaveListaPrecios(ListaPrecio lista, List<PrecioSKUObject> precios, List<long> preciosDeleted, QueryHelper qh = null)
            => Run(qh, q => Store.InTransaction(q, () =>
            {
                Store.Save(q, lista);
                if (preciosDeleted != null && preciosDeleted.Count > 0)
                    Store.Execute(q, "DELETE FROM \"PrecioSKU\" WHERE \"IDListaPrecio\" = @p0 AND \"IDPrecioSKU\" = ANY(@p1)", lista.ID, preciosDeleted.ToArray());
                // The Where index i is the position in precios, which keeps the filter test
                // aligned with the projected price.
                foreach (var p in precios.Select(x => x.Precio).Where((x, i) => GuardarPrecio(precios[i])))
                    Store.Execute(q, "INSERT INTO \"PrecioSKU\" (\"IDListaPrecio\", \"IDSKUEmpresa\", \"Precio\", \"Porcentaje\") VALUES (@p0, @p1, @p2, @p3) " +
                        "ON CONFLICT (\"IDListaPrecio\", \"IDSKUEmpresa\") DO UPDATE SET \"Precio\" = @p2, \"Porcentaje\" = @p3",
                        lista.ID, p.IDSKUEmpresa, p.Precio, p.Porcentaje);
            }));

        static bool GuardarPrecio(PrecioSKUObject o)
        {
            var p = o.Precio;
            var cambiado = o.Modificado || p.Precio != p.OriginalPrecio || p.Porcentaje != p.OriginalPorcentaje;
            // An inherited price is saved only when it has changed. A price of the list's own is
            // also saved when it has never been stored, which is when its ID is 0.
            return p.EsHeredado ? cambiado : cambiado || p.ID == 0;
        }
    }
}
