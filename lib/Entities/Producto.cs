/*
 * Holds the main product data: description, technical data, flags, dates, units, season, size set,
 * main image and substitute product. It also holds the product's SKUs, company rows, category
 * values, gallery and related products. Scalar values go through Set, references go through Ref,
 * and keys go through Fk. Derived members such as TieneSKUs, the related-product list and the
 * display string are recomputed from the collections and codes on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    /// <summary>A product: its sizes and category values make its SKUs; each company that sells it has a ProductoEmpresa.</summary>
    public partial class Producto
    {
        string _descripcion, _datosTecnicos;
        bool _requiereTalle, _temporadaANivelProducto;
        DateTime? _fechaCreacion, _fechaModificacion;

        /// <summary>
        /// IDProducto and CodigoInterno are both aliases, for ID and Codigo respectively.
        /// </summary>
        public long IDProducto { get => ID; set => ID = value; }
        /// <summary>The product's own code (stored as Codigo).</summary>
        public string CodigoInterno { get => Codigo; set => Codigo = value; }
        public string Descripcion { get => _descripcion; set => Set(ref _descripcion, value); }
        public bool RequiereTalle { get => _requiereTalle; set => Set(ref _requiereTalle, value); }
        /// <summary>Whether the season is set on the product (true) or on each SKU.</summary>
        public bool TemporadaANivelProducto { get => _temporadaANivelProducto; set => Set(ref _temporadaANivelProducto, value); }
        /// <summary>
        /// FechaCreacion and FechaModificacion are nullable and are not filled in by this class.
        /// </summary>
        public DateTime? FechaCreacion { get => _fechaCreacion; set => Set(ref _fechaCreacion, value); }
        public DateTime? FechaModificacion { get => _fechaModificacion; set => Set(ref _fechaModificacion, value); }

        public TipoProducto TipoProducto { get => Ref<TipoProducto>(); set => Ref(value); }
        public Temporada Temporada { get => Ref<Temporada>(); set => Ref(value); }
        public long? IDTemporada { get => Fk(); set => Fk(value); }
        public Unidad UnidadMedida { get => Ref<Unidad>(); set => Ref(value); }
        public TalleriaProducto Talleria { get => Ref<TalleriaProducto>(); set => Ref(value); }
        public long? IDTalleria { get => Fk(); set => Fk(value); }
        public Imagen ImagenPrincipal { get => Ref<Imagen>(); set => Ref(value); }
        public long? IDImagenPrincipal { get => Fk(); set => Fk(value); }
        /// <summary>
        /// Maps 0 to "no key" in both directions: setting 0 stores null, and a missing key reads as
        /// 0, so IDUnidadGestion is never null. Setting 42 stores 42.
        /// </summary>
        public long IDUnidadGestion { get => Fk() ?? 0; set => Fk(value == 0 ? (long?)null : value); }

        /// <summary>
        /// Get-only and created empty; TieneSKUs reads this list.
        /// </summary>
        public TrackableCollection<SKU> SKUs { get; } = new TrackableCollection<SKU>();
        /// <summary>
        /// Unlike SKUs, this property is settable, so the whole list can be replaced.
        /// </summary>
        public TrackableCollection<ProductoEmpresa> ProductosEmpresa { get; set; } = new TrackableCollection<ProductoEmpresa>();
        string _urlVideo;
        /// <summary>
        /// These bool fields back the flags below; a new Producto starts with all of them false.
        /// </summary>
        bool _habilitadoCanalesWeb, _cambiarDescripcion, _cambiarPrecio, _usaLote, _stockANivelProducto;
        TemporalidadProducto _temporalidad;
        public string DatosTecnicos { get => _datosTecnicos; set => Set(ref _datosTecnicos, value); }
        public string URLVideo { get => _urlVideo; set => Set(ref _urlVideo, value); }
        public bool HabilitadoCanalesWeb { get => _habilitadoCanalesWeb; set => Set(ref _habilitadoCanalesWeb, value); }
        public bool CambiarDescripcion { get => _cambiarDescripcion; set => Set(ref _cambiarDescripcion, value); }
        public bool CambiarPrecio { get => _cambiarPrecio; set => Set(ref _cambiarPrecio, value); }
        public bool UsaLote { get => _usaLote; set => Set(ref _usaLote, value); }
        public bool StockANivelProducto { get => _stockANivelProducto; set => Set(ref _stockANivelProducto, value); }
        public TemporalidadProducto Temporalidad { get => _temporalidad; set => Set(ref _temporalidad, value); }
        /// <summary>
        /// UsrCreacion is a plain long that defaults to 0, while UsrModificacion may be null.
        /// </summary>
        public long UsrCreacion { get; set; }
        public long? UsrModificacion { get; set; }
        /// <summary>
        /// The TipoProducto key is nullable and goes through Fk, like the keys of the other
        /// references.
        /// </summary>
        public long? IDTipoProducto { get => Fk(); set => Fk(value); }
        public long? IDUnidadMedida { get => Fk(); set => Fk(value); }
        /// <summary>
        /// The default units for stock and for sales are set separately from UnidadMedida.
        /// </summary>
        public Unidad UnidadStockDefecto { get => Ref<Unidad>(); set => Ref(value); }
        public long? IDUnidadStockDefecto { get => Fk(); set => Fk(value); }
        public Unidad UnidadVtaDefecto { get => Ref<Unidad>(); set => Ref(value); }
        public long? IDUnidadVtaDefecto { get => Fk(); set => Fk(value); }
        /// <summary>
        /// ProductoSustituto points to another Producto and has no key property here.
        /// </summary>
        public Producto ProductoSustituto { get => Ref<Producto>(); set => Ref(value); }
        /// <summary>
        /// True as soon as SKUs holds any item; it is recomputed on every read.
        /// </summary>
        public bool TieneSKUs => SKUs.Any();
        /// <summary>The category values of the product (join table ProductoValorCategoria).</summary>
        public TrackableCollection<ValorCategoria> ValoresCategoria { get; set; } = new TrackableCollection<ValorCategoria>();
        /// <summary>
        /// Gallery entries, each with its own NroImagen.
        /// </summary>
        public TrackableCollection<ProductoImagen> Imagenes { get; set; } = new TrackableCollection<ProductoImagen>();
        /// <summary>Links from this product (ProductoOrigen) to others.</summary>
        public TrackableCollection<ProductoRelacionado> ProductosRelacionadosOrigen { get; } = new TrackableCollection<ProductoRelacionado>();
        /// <summary>The products this one links to.</summary>
        public List<Producto> ProductosRelacionadosDestino => ProductosRelacionadosOrigen.Select(x => x.ProductoDestino).Where(x => x != null).ToList();

        /// <summary>The season's name when it is set on the product, else "by SKU".</summary>
        public string tTemporalidad => TemporadaANivelProducto ? Temporada?.Nombre : null;

        /// <summary>The product's value of the category, or null.</summary>
        public ValorCategoria GetValorCategoria(EntityID<CategoriaProducto> categoria)
            => ValoresCategoria.FirstOrDefault(x => categoria != null && x.IDCategoria == categoria.ID);

        /// <summary>
        /// Joins the code and the name with a space, then trims the result. Codigo A1 with Nombre
        /// Remera gives "A1 Remera", and a null Nombre gives just "A1", because null concatenates
        /// as empty.
        /// </summary>
        public override string ToString() => (CodigoInterno + " " + Nombre).Trim();
    }
}
