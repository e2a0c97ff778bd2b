using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.ParamObjects;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // Add-product wizard: its saves of the product, the SKUs of its sizes and colours.
    public partial class ServerFacade
    {
        /// <summary>Saves the product (see the full overload), without removed pictures.</summary>
        public void SaveProducto(Producto producto, List<SKUPrecioEdit> precios, bool esSaldo, Costo costo, bool crearSKUs)
            => SaveProducto(producto, precios, esSaldo, costo, crearSKUs, null);

        /// <summary>Saves the product and the edited prices.</summary>
        public void SaveProducto(Producto producto, List<SKUPrecioEdit> precios)
            => SaveProducto(producto, precios, false, null, false, null);

        public void SaveProducto(Producto producto) => SaveProducto(producto, null, false, null, false, null);

        /// <summary>
        /// One SKU per size and value (the values of every SKU category count as one dimension, e.g. colours):
        /// sizes x values, or only one of them when the other has none. Each SKU takes the season and whether it moves stock.
        /// </summary>
        public List<SKU> GenerateSKUsFromCombinations(int cantidad, int cantidadValores, List<ISTEntity> valores, bool contabilizaStock, EntityID<Temporada> temporada)
        {
            var talles = valores.OfType<Talle>().ToList();
            var variantes = valores.OfType<ValorCategoria>().ToList();
            if (cantidadValores == 0 || talles.Count == 0 && variantes.Count == 0) return new List<SKU>();
            var skus = (talles.Count == 0 ? new List<Talle> { null } : talles)
                .SelectMany(t => (variantes.Count == 0 ? new List<ValorCategoria> { null } : variantes).Select(v =>
                {
                    var sku = new SKU { Talle = t, IDTemporada = temporada?.ID, ContabilizaStock = contabilizaStock };
                    if (v != null) sku.Valores.Add(v);
                    return sku;
                })).ToList();
            if (skus.Count != cantidad)
                throw new BusinessException("Se esperaban " + cantidad + " combinaciones y resultan " + skus.Count);
            return skus;
        }

        // Before the product is stored: new SKUs without a code take the product's code, then their size's and value's codes.
        static void CodificarSKUs(Producto producto)
        {
            foreach (var s in producto.SKUs.Where(x => x.ID == 0 && string.IsNullOrEmpty(x.Codigo)))
                s.Codigo = producto.CodigoInterno + (s.Talle != null ? "-" + s.Talle.Codigo : "") + (s.Variante != null ? "-" + s.Variante.Codigo : "");
        }

        // A new SKU's company records move stock as the SKU says, else as the product's default.
        static bool ContabilizaStock(Producto producto, long idSku)
            => producto.SKUs.FirstOrDefault(x => x.ID == idSku)?.ContabilizaStock ?? producto.ContabilizaStockDefecto;
    }
}
