/*
 * Defines the catalogue's reference entities: sizes and size sets, quality, season, type, unit,
 * display place, defect types, stock movement types, and the management-unit tree. It also gives
 * Producto its CodigoNombreEntity base class. UnidadGestion nodes link up through
 * UnidadGestionPadre and down through SubUnidadesGestion, and each node holds its products, stock
 * counts and security permissions.
 */
using System;

namespace IPoint.Entities
{
    public partial class Talle : CodigoNombreEntity
    {
        public long IDTalle { get => ID; set => ID = value; }
        /// <summary>
        /// Orden is a plain int that defaults to 0 and is not checked for duplicates.
        /// </summary>
        public int Orden { get; set; }
    }

    /// <summary>A named set of sizes.</summary>
    public partial class TalleriaProducto : CodigoNombreEntity
    {
        public TrackableCollection<Talle> Talles { get; } = new TrackableCollection<Talle>();
    }

    public partial class Calidad : CodigoNombreEntity { }
    public partial class Temporada : CodigoNombreEntity { public bool Activo { get; set; } = true; }
    public partial class TipoProducto : CodigoNombreEntity { }
    public partial class Unidad : CodigoNombreEntity { }
    public partial class LugarExhibicion : CodigoNombreEntity { }
    public partial class TipoFalla : CodigoNombreEntity { }

    public partial class FallaMercaderia : CodigoNombreEntity
    {
        public TipoFalla TipoFalla { get => Ref<TipoFalla>(); set => Ref(value); }
    }

    public partial class TipoMovimientoStock : EntityBase
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public Signo Signo { get; set; }
        public bool RequiereDocumento { get; set; }
        public bool InternoSistema { get; set; }
    }

    /// <summary>A management unit: a node of the product tree.</summary>
    public partial class UnidadGestion : CodigoNombreEntity
    {
        /// <summary>
        /// Nivel, like the other settings here, is a plain value; this class does not keep it in
        /// step with the parent link.
        /// </summary>
        public int Nivel { get; set; }
        public bool CodigoProducoAutomatico { get; set; }
        public bool UsaTalles { get; set; }
        public int LargoMaxCodProd { get; set; }
        public UnidadGestion UnidadGestionPadre { get => Ref<UnidadGestion>(); set => Ref(value); }
        public TipoProducto TipoProductoDefault { get => Ref<TipoProducto>(); set => Ref(value); }
        public Unidad UnidadMedidaDefault { get => Ref<Unidad>(); set => Ref(value); }
        /// <summary>
        /// Child nodes; the list is get-only and created empty, like the product, stock-count and
        /// permission lists.
        /// </summary>
        public TrackableCollection<UnidadGestion> SubUnidadesGestion { get; } = new TrackableCollection<UnidadGestion>();
        public TrackableCollection<Producto> Productos { get; } = new TrackableCollection<Producto>();
        public TrackableCollection<Inventario> Inventarios { get; } = new TrackableCollection<Inventario>();
        public TrackableCollection<PermisoSeguridad> PermisosSeguridad { get; } = new TrackableCollection<PermisoSeguridad>();
    }

    public partial class Producto : CodigoNombreEntity
    {
        /// <summary>
        /// Declares Producto's base class here, so its Codigo and Nombre come from
        /// CodigoNombreEntity.
        /// </summary>
        public UnidadGestion UnidadGestion { get => Ref<UnidadGestion>(); set => Ref(value); }
    }

    /// <summary>A stock count of a management unit.</summary>
    public partial class Inventario : EntityBase
    {
        public DateTime Fecha { get; set; }
    }
}
