using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    /// <summary>A row of the bar code maintenance: a SKU of a company and its bar codes, edited in place.</summary>
    public partial class SKUEmpresaCodigo
    {
        public SKUEmpresaSelectionData SKUEmpresa { get; set; }
        public long IDSKUEmpresa { get; set; }
        public long IDProducto { get; set; }
        public string Producto { get; set; }
        public string ProductoCodigo { get; set; }
        public string Talle { get; set; }
        public string Calidad { get; set; }
        public bool EsSaldo { get; set; }
        public string TemporadaNombre { get; set; }
        public string Proveedor { get; set; }
        public List<SKUEmpresaCodigoCodigoBarras> CodigosBarra { get; set; } = new List<SKUEmpresaCodigoCodigoBarras>();
        /// <summary>The codes that hold a value.</summary>
        public IEnumerable<SKUEmpresaCodigoCodigoBarras> CodigosBarraNotNull => CodigosBarra.Where(x => !string.IsNullOrWhiteSpace(x.CodigoBarras));
        bool _isModified;
        /// <summary>Whether a code of the row changed; false clears the codes' marks too.</summary>
        public bool IsModified
        {
            get => _isModified || CodigosBarra.Any(x => x.IsModified);
            set { _isModified = value; if (!value) CodigosBarra.ForEach(x => x.IsModified = false); }
        }
    }

    /// <summary>One bar code of a SKUEmpresaCodigo row; IDCodigoBarras 0 is a code not stored yet.</summary>
    public partial class SKUEmpresaCodigoCodigoBarras
    {
        public long IDCodigoBarras { get; set; }
        public string CodigoBarras { get; set; }
        public bool EsInterno { get; set; }
        public bool IsModified { get; set; }
    }
}
