/*
 * Describes a product variant with its code, size, season and its own category values.
 * GetValorCategoria returns null for a null category; otherwise it looks among the SKU's own
 * values first and, when none matches, asks the product.
 */
using System.Linq;

namespace IPoint.Entities
{
    /// <summary>A variant of a product: one size (and the product's category values).</summary>
    public partial class SKU : EntityBase
    {
        string _codigo;
        /// <summary>
        /// Another name for the inherited ID: setting it changes ID.
        /// </summary>
        public long IDSKU { get => ID; set => ID = value; }
        public string Codigo { get => _codigo; set => Set(ref _codigo, value); }
        public Producto Producto { get => Ref<Producto>(); set => Ref(value); }
        public Talle Talle { get => Ref<Talle>(); set => Ref(value); }
        public long? IDTalle { get => Fk(); set => Fk(value); }
        public Temporada Temporada { get => Ref<Temporada>(); set => Ref(value); }
        public TrackableCollection<ValorCategoria> Valores { get; } = new TrackableCollection<ValorCategoria>();

        /// <summary>The SKU's value of the category, else the product's.</summary>
        public ValorCategoria GetValorCategoria(CategoriaProducto categoria)
            => categoria == null ? null : Valores.FirstOrDefault(x => x.IDCategoria == categoria.ID) ?? Producto?.GetValorCategoria(categoria.GetEntityID());

        /// <summary>
        /// When Codigo is null, the base class's text is shown instead.
        /// </summary>
        public override string ToString() => Codigo ?? base.ToString();
    }
}
