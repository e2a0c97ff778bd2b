using System.Collections.Generic;

namespace IPoint.Entities
{
    public partial class SKUEmpresa
    {
        /// <summary>The SKU's stock levels per branch (the rows replenishment and minimum stock read).</summary>
        public TrackableCollection<SKUSucursal> Sucursales { get; } = new TrackableCollection<SKUSucursal>();
    }

    public partial class Sucursal
    {
        string _descripcionAbreviada;
        public string DescripcionAbreviada { get => _descripcionAbreviada; set => Set(ref _descripcionAbreviada, value); }
    }

    public partial class ProductoFilterParam
    {
        /// <summary>Category values the SKUs must have.</summary>
        public List<ValorCategoria> Filters { get; } = new List<ValorCategoria>();
    }
}
