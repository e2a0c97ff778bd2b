using System.Collections.Generic;

namespace IPoint.Entities
{
    /// <summary>The stock levels of a company SKU at one branch.</summary>
    public partial class SKUEmpresaSucursal : EntityBase
    {
        double? _puntoPedido, _stockMinimo, _stockMaximo;
        public long IDSKUEmpresaSucursal { get => ID; set => ID = value; }
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
        public double? PuntoPedido { get => _puntoPedido; set => Set(ref _puntoPedido, value); }
        public double? StockMinimo { get => _stockMinimo; set => Set(ref _stockMinimo, value); }
        public double? StockMaximo { get => _stockMaximo; set => Set(ref _stockMaximo, value); }
    }

    public partial class SKUEmpresa
    {
        public TrackableCollection<SKUEmpresaSucursal> Sucursales { get; } = new TrackableCollection<SKUEmpresaSucursal>();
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
