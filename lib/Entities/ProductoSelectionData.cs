/*
 * A search row for a product, with display fields, an optional thumbnail or image URL, and the
 * product's company rows nested inside.
 */
using System.Collections.Generic;

namespace IPoint.Entities
{
    /// <summary>A row of the product search: the product with its company rows.</summary>
    public partial class ProductoSelectionData : EntitySelectionData<Producto>
    {
        public UnidadGestion UnidadGestion { get; set; }
        public string CodigoInterno { get => Codigo; set => Codigo = value; }
        public string Descripcion { get; set; }
        public string TipoProducto { get; set; }
        public string Temporada { get; set; }
        public long? IDImagenPrincipal { get; set; }
        public byte[] Thumbnail { get; set; }
        public string ImageURL { get; set; }
        /// <summary>
        /// Starts as an empty list, so rows without company data still give a non-null list.
        /// </summary>
        public List<ProductoEmpresaSelectionData> ProductosEmpresa { get; set; } = new List<ProductoEmpresaSelectionData>();
    }
}
