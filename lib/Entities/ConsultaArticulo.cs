using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    // Members the article enquiry (ConsultaArticulo) reads.
    public partial class Producto
    {
        public string TemporadaString => Temporada?.Nombre;
    }

    public partial class CategoriaProducto
    {
        /// <summary>The management units' structures that use the category.</summary>
        public TrackableCollection<EstructuraUnidadGestion> EstructurasUnidadGestion { get; } = new TrackableCollection<EstructuraUnidadGestion>();
    }

    public partial class ProductoFilterParam
    {
        /// <summary>Company SKUs (SKUEmpresa keys) to list.</summary>
        public List<long> IDsSKUEmpresa { get; set; }
    }
}
