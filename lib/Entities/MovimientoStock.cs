using System;

namespace IPoint.Entities
{
    /// <summary>A stock movement of a SKU in a deposit; a held one waits for its audit.</summary>
    public partial class MovimientoStock : EntityBase
    {
        public DateTime Fecha { get; set; }
        public decimal Cantidad { get; set; }
        public bool EsHold { get; set; }
        public bool Auditado { get; set; }
        public string Observaciones { get; set; }
        public TipoMovimientoStock TipoMovimientoStock { get => Ref<TipoMovimientoStock>(); set => Ref(value); }
        public Deposito Deposito { get => Ref<Deposito>(); set => Ref(value); }
        public SKUEmpresa SKUEmpresa { get => Ref<SKUEmpresa>(); set => Ref(value); }
        /// <summary>The held movement this one resolves.</summary>
        public MovimientoStock MovimientoHold { get => Ref<MovimientoStock>(); set => Ref(value); }
    }

    /// <summary>A row of the held movements audit: the movement with its names for the grid.</summary>
    public partial class MovimientoStockSelectionData : MovimientoStock
    {
        public string Codigo { get; set; }
        public string Producto { get; set; }
        public string DepositoNombre { get; set; }
        public string TipoMovimiento { get; set; }
    }
}
