/*
 * A flat search row for a company's product. It mixes product fields such as code, description,
 * type and season with company fields such as the flags and the company name, plus an optional
 * thumbnail.
 */
namespace IPoint.Entities
{
    /// <summary>A row of a product search at company level; repeats the product's fields.</summary>
    public partial class ProductoEmpresaSelectionData : EntitySelectionData<ProductoEmpresa>
    {
        public long IDProducto { get; set; }
        public UnidadGestion UnidadGestion { get; set; }
        /// <summary>
        /// CodigoInterno reads and writes Codigo, as it does on Producto.
        /// </summary>
        public string CodigoInterno { get => Codigo; set => Codigo = value; }
        public string Descripcion { get; set; }
        public string TipoProducto { get; set; }
        public string Temporada { get; set; }
        public string tTemporalidad { get; set; }
        public bool HabilitadoVenta { get; set; }
        public bool Activo { get; set; }
        public string Empresa { get; set; }
        public long? IDEmpresa { get; set; }
        public bool ALiquidar { get; set; }
        /// <summary>
        /// These are named SaldoANivelProducto and TemporadaNivelProducto here, unlike
        /// SaldoNivelProducto and TemporadaANivelProducto on the entities, so any mapping between
        /// them must bridge the names.
        /// </summary>
        public bool SaldoANivelProducto { get; set; }
        public bool EsSaldo { get; set; }
        public bool EsSaldoOriginal { get; set; }
        public bool TemporadaNivelProducto { get; set; }
        public bool TagOn { get; set; }
        public long? IDImagen { get; set; }
        public byte[] Thumbnail { get; set; }
    }
}
