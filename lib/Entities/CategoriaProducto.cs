/*
 * Describes a product category: flags about its codes, a deleted flag, a parent link with its key,
 * its child categories and its values.
 */
using System.Linq;

namespace IPoint.Entities
{
    /// <summary>A product category; its values (ValorCategoria) classify products.</summary>
    public partial class CategoriaProducto : CodigoNombreEntity
    {
        int _cantidadDigitos;
        bool _esNumerico, _permiteRepetirCodigos, _borrado;
        /// <summary>
        /// Exposes the base ID under the category's own key name.
        /// </summary>
        public long IDCategoriaProducto { get => ID; set => ID = value; }
        public int CantidadDigitos { get => _cantidadDigitos; set => Set(ref _cantidadDigitos, value); }
        public bool EsNumerico { get => _esNumerico; set => Set(ref _esNumerico, value); }
        public bool PermiteRepetirCodigos { get => _permiteRepetirCodigos; set => Set(ref _permiteRepetirCodigos, value); }
        public bool Borrado { get => _borrado; set => Set(ref _borrado, value); }
        public string MVDescripcion => Nombre;
        public CategoriaProducto CategoriaPadre { get => Ref<CategoriaProducto>(); set => Ref(value); }
        /// <summary>
        /// The parent key is read and written under the name IDCategoriaPadre, which differs from
        /// the property's own name.
        /// </summary>
        public long? IDCatProdpadre { get => GetFK("IDCategoriaPadre"); set => SetFK("IDCategoriaPadre", value); }
        public TrackableCollection<CategoriaProducto> CategoriasHijas { get; } = new TrackableCollection<CategoriaProducto>();
        public TrackableCollection<ValorCategoria> Valores { get; } = new TrackableCollection<ValorCategoria>();
        /// <summary>
        /// True when at least one child is not marked Borrado; false when there are no children.
        /// </summary>
        public bool TieneHijasActivas => CategoriasHijas.Any(x => !x.Borrado);
        /// <summary>The name as a grid column name.</summary>
        public string NombreWithoutSpaces => Nombre?.Replace(" ", "");
    }
}
