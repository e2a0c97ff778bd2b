/*
 * Links a product to one image, with its position number and an optional category value for a
 * variant.
 */
namespace IPoint.Entities
{
    /// <summary>An image of a product's gallery, optionally tied to a category value (variant).</summary>
    public partial class ProductoImagen : EntityBase
    {
        int _nroImagen;
        public long IDProductoImagen { get => ID; set => ID = value; }
        public Producto Producto { get => Ref<Producto>(); set => Ref(value); }
        public Imagen Imagen { get => Ref<Imagen>(); set => Ref(value); }
        /// <summary>
        /// As with Producto.IDUnidadGestion, 0 means no key: setting 0 stores null, and a missing
        /// key reads as 0.
        /// </summary>
        public long IDImagen { get => Fk() ?? 0; set => Fk(value == 0 ? (long?)null : value); }
        public int NroImagen { get => _nroImagen; set => Set(ref _nroImagen, value); }
        public ValorCategoria CategoriaVariante { get => Ref<ValorCategoria>(); set => Ref(value); }
        public long? IDCategoriaVariante { get => Fk(); set => Fk(value); }
    }
}
