/*
 * Stores a directed link from one product to another, with a free-text description, as entity
 * references on the shared base.
 */
namespace IPoint.Entities
{
    /// <summary>A link from a product (origin) to another product (destination).</summary>
    public partial class ProductoRelacionado : EntityBase
    {
        string _descripcion;
        /// <summary>
        /// Another name for the inherited ID: setting either one sets the other.
        /// </summary>
        public long IDProductoRelacionado { get => ID; set => ID = value; }
        public Producto ProductoOrigen { get => Ref<Producto>(); set => Ref(value); }
        public Producto ProductoDestino { get => Ref<Producto>(); set => Ref(value); }
        public string Descripcion { get => _descripcion; set => Set(ref _descripcion, value); }
    }
}
