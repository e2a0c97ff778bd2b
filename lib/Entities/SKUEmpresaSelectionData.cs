/*
 * The search row of a company SKU. CreateSelectionDataFromEntity copies a SKUEmpresa loaded with
 * its SKU, product and company product into flat fields, then returns the same object, so each row
 * needs its own instance. Keys that cannot be found become 0, and texts that cannot be found stay
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    /// <summary>A row of the SKU searches: one SKU of a company with its product, size, quality and bar codes.</summary>
    public partial class SKUEmpresaSelectionData : EntitySelectionData<SKUEmpresa>
    {
        public long IDSKU { get; set; }
        public long IDProducto { get; set; }
        public long IDProductoEmpresa { get; set; }
        public long? IDTalle { get; set; }
        public long? IDCalidad { get; set; }
        public long? IDTemporada { get; set; }
        public long IDUnidadGestion { get; set; }
        public DateTime? FechaInicioVenta { get; set; }
        /// <summary>The product's name.</summary>
        public string Producto { get; set; }
        public string ProductoCodigo { get; set; }
        /// <summary>The SKU's internal bar code.</summary>
        public string CodigoInterno { get => Codigo; set => Codigo = value; }
        public Talle Talle { get; set; }
        public string Calidad { get; set; }
        public string CalidadCod { get; set; }
        public string TemporadaNombre { get; set; }
        public string Proveedor { get; set; }
        public bool EsSaldo { get; set; }
        public bool Activo { get; set; }
        public bool TagOn { get; set; }
        public bool Importado { get; set; }
        public EstadoSKU EstadoSKU { get; set; }
        /// <summary>Bar codes: (code, is internal, key).</summary>
        public List<Tuple<string, bool, long>> CodigosBarra { get; set; } = new List<Tuple<string, bool, long>>();

        /// <summary>The row of a SKU of a company loaded with its SKU, product and company product.</summary>
        public EntitySelectionData CreateSelectionDataFromEntity(SKUEmpresa e)
        {
            // The product comes from the SKU first, then from the company product. With neither,
            // every field read from p stays null or 0.
            Producto p = e.SKU?.Producto ?? e.ProductoEmpresa?.Producto;
            ID = e.ID;
            IDSKU = e.IDSKU ?? 0;
            IDProductoEmpresa = e.GetFK("IDProductoEmpresa") ?? 0;
            // Loaded product's key first, then the company product's stored key, then 0.
            IDProducto = p?.ID ?? e.ProductoEmpresa?.IDProducto ?? 0;
            Producto = p?.Nombre;
            Nombre = p?.Nombre;
            ProductoCodigo = p?.CodigoInterno;
            IDUnidadGestion = p?.IDUnidadGestion ?? 0;
            Talle = e.SKU?.Talle;
            IDTalle = e.SKU?.IDTalle;
            IDCalidad = e.IDCalidad;
            Calidad = e.Calidad?.Nombre;
            CalidadCod = e.Calidad?.Codigo;
            // The season comes from the product when the product sets it at product level,
            // otherwise from the SKU. With no season, both season fields stay null.
            Temporada t = p != null && p.TemporadaANivelProducto ? p.Temporada : e.SKU?.Temporada;
            IDTemporada = t?.ID;
            TemporadaNombre = t?.Nombre;
            EsSaldo = e.EsSaldo;
            Activo = e.Activo;
            EstadoSKU = e.EstadoSKU;
            TagOn = e.ProductoEmpresa?.TagOn ?? false;
            // The rate is converted to double, and is 0 when the company product or its VAT tax is
            // missing.
            ImpuestoTasa = (double)(e.ProductoEmpresa?.ImpuestoIVA?.Tasa ?? 0);
            CodigoInterno = e.CodigoInterno?.CodigoBarras;
            // One tuple per bar code, in the entity's order.
            CodigosBarra = e.CodigosBarras.Select(c => Tuple.Create(c.CodigoBarras, c.EsInterno, c.ID)).ToList();
            // The first supplier name in bar-code order: codes [no supplier, supplier X] give X,
            // and no supplier at all gives null.
            Proveedor = e.CodigosBarras.Select(c => c.Proveedor?.Nombre).FirstOrDefault(n => n != null);
            return this;
        }
    }
}
