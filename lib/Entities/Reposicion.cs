using System;
using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    public partial class CurvaTalles
    {
        /// <summary>The products (of those asked for) that use the curve; filled by the query, not stored through the curve.</summary>
        public List<Producto> Productos { get; } = new List<Producto>();
    }

    public partial class Sucursal
    {
        int _prioridadRepo;
        /// <summary>Order in which the branch is listed as a replenishment destination.</summary>
        public int PrioridadRepo { get => _prioridadRepo; set => Set(ref _prioridadRepo, value); }
    }

    public partial class Talle : IComparable<Talle>
    {
        /// <summary>Sizes sort by their order, then by code.</summary>
        public int CompareTo(Talle other)
            => other == null ? 1 : Orden != other.Orden ? Orden.CompareTo(other.Orden) : string.Compare(Codigo, other.Codigo, StringComparison.Ordinal);
    }

    public partial class ParametroInst
    {
        /// <summary>The typed value, or null when none is set.</summary>
        public object ValorObj => string.IsNullOrEmpty(Valor) ? null : ValorGenerico;
    }

    public partial class ConsultaStock
    {
        public long IDSucursal => Sucursal.ID;
        public double CantDeposito => CantidadDeposito;
        public double CantPedida => CantidadPedida;
        public double CantARemitir => CantidadARemitir;
        public double CantReservada => CantidadReservada;
        public double CantDisponibleTeorica => CantidadTeorica;
    }

    public partial class SKUEmpresaSelectionData
    {
        public string NombreSinCalidad => string.Join(" ", new[] { Nombre, Talle?.Nombre }.Where(x => !string.IsNullOrEmpty(x)));
        public string CodigoInternoTalleYColor => string.Join(" ", new[] { ProductoCodigo, Talle?.Nombre }.Where(x => !string.IsNullOrEmpty(x)));
        public string CodigoYNombreProducto => ProductoCodigo + " - " + Producto;
    }
}
