/*
 * Models a price list for views as plain data: the list keeps its SKU prices in a dictionary keyed
 * by SKU key, each price refers back to its list, and ListaPrecioBase can point to another list's
 * row of this same type.
 */
using IPoint.Commons.Utils;
using System.Collections.Generic;

namespace IPoint.Entities
{
    /// <summary>A price list with its SKU prices, by SKU key.</summary>
    public partial class ListaPrecioSelectionData
    {
        public string Descripcion { get; set; }
        public TipoListaPrecios TipoListaPrecios { get; set; }
        public TipoPreciosLista TipoPreciosLista { get; set; }
        public string Moneda { get; set; }
        public string MonedaSimbolo { get; set; }
        public ListaPrecioSelectionData ListaPrecioBase { get; set; }
        public string ListaPrecioBaseNombre { get; set; }
        /// <summary>
        /// Keyed by SKU key, so a list holds at most one price per SKU; Add throws on a repeated
        /// key.
        /// </summary>
        public Dictionary<long, PrecioSKUSelectionData> Precios { get; } = new Dictionary<long, PrecioSKUSelectionData>();
    }

    /// <summary>A SKU's price in a list; an inherited one comes from the list's base.</summary>
    public partial class PrecioSKUSelectionData
    {
        public long ID { get; set; }
        public long IDListaPrecio { get; set; }
        public long IDSKUEmpresa { get; set; }
        public ListaPrecioSelectionData ListaPrecio { get; set; }
        public decimal Precio { get; set; }
        public decimal OriginalPrecio { get; set; }
        public double Porcentaje { get; set; }
        public double OriginalPorcentaje { get; set; }
        public bool EsHeredado { get; set; }
    }
}
