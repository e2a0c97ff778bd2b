/*
 * Carries the criteria of a product or SKU search: single and listed IDs, barcodes, codes, name
 * text, tree node, type, season, quality, and two options. IsEmpty tells whether any criterion is
 * set, and ToString turns the set criteria into one readable line.
 */
using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    /// <summary>What a product/SKU search asks for; empty members do not filter.</summary>
    public partial class ProductoFilterParam
    {
        public ProductoFilterParam() { }
        /// <summary>
        /// These shortcut constructors each fill a single list and leave every other criterion
        /// unset.
        /// </summary>
        public ProductoFilterParam(List<long> idsSKUEmpresa) { IDsSKUEmpresa = idsSKUEmpresa; }
        public ProductoFilterParam(List<string> codigosBarras) { CodigosBarras = codigosBarras; }

        public long? IDProducto { get; set; }
        public List<long> IDsProducto { get; set; }
        public List<string> CodigosBarras { get; set; }
        public List<string> CodigosInternoProducto { get; set; }
        /// <summary>Start of the product code.</summary>
        public string CodigoInterno { get; set; }
        /// <summary>Text contained in the product's name or description.</summary>
        public string Nombre { get; set; }
        public UnidadGestion UnidadGestion { get; set; }
        public TipoProducto TipoProducto { get; set; }
        public Temporada Temporada { get; set; }
        public Calidad Calidad { get; set; }
        public bool SoloActivos { get; set; }
        public bool IncluirImagen { get; set; }

        /// <summary>
        /// SoloActivos and IncluirImagen are not checked, so a filter with only those set to true
        /// is still empty. Whitespace-only text counts as unset.
        /// </summary>
        public bool IsEmpty() =>
            IDProducto == null && (IDsProducto == null || !IDsProducto.Any()) && (IDsSKUEmpresa == null || !IDsSKUEmpresa.Any()) && (CodigosBarras == null || !CodigosBarras.Any())
            && (CodigosInternoProducto == null || !CodigosInternoProducto.Any()) && string.IsNullOrWhiteSpace(CodigoInterno)
            && string.IsNullOrWhiteSpace(Nombre) && UnidadGestion == null && TipoProducto == null && Temporada == null && Calidad == null;

        /// <summary>The filter in words, for printed reports.</summary>
        public override string ToString()
        {
            // Lists only the code, name, tree node, type, season, quality and barcodes; the ID
            // criteria never appear. Code AB plus a season named Verano gives "Código: AB;
            // Temporada: Verano", and a filter with none of these criteria gives an empty string.
            var parts = new List<string>();
            if (!string.IsNullOrWhiteSpace(CodigoInterno)) parts.Add("Código: " + CodigoInterno);
            if (!string.IsNullOrWhiteSpace(Nombre)) parts.Add("Nombre: " + Nombre);
            if (UnidadGestion != null) parts.Add("Unidad de gestión: " + UnidadGestion.Nombre);
            if (TipoProducto != null) parts.Add("Tipo: " + TipoProducto.Nombre);
            if (Temporada != null) parts.Add("Temporada: " + Temporada.Nombre);
            if (Calidad != null) parts.Add("Calidad: " + Calidad.Nombre);
            if (CodigosBarras != null && CodigosBarras.Any()) parts.Add("Códigos de barras: " + string.Join(", ", CodigosBarras));
            return string.Join("; ", parts);
        }
    }
}
