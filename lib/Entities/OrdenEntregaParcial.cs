/*
 * Models one partial delivery of a supplier order. It holds the expected and received dates, the
 * supplier's document, the receiving location, and the expected and delivered quantity for each
 * SKU. A slimmer selection row carries the fields shown in lists.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>A partial delivery of a supplier's order: the SKUs expected and those delivered into DepositoUbicacionIngreso.</summary>
    public partial class OrdenEntregaParcial : EntityBase
    {
        public DateTime FechaEstimadaEntrega { get; set; }
        public DateTime? FechaRecepcionReal { get; set; }
        public DateTime? FechaDocProveedor { get; set; }
        public string NroDocProveedor { get; set; }
        public bool Recibida { get; set; }
        public DepositoUbicacion DepositoUbicacionIngreso { get => Ref<DepositoUbicacion>(); set => Ref(value); }
        public TrackableCollection<OrdenEntregaParcialSKU> SKUs { get; set; } = new TrackableCollection<OrdenEntregaParcialSKU>();
        /// <summary>
        /// Falls back to the ID only when NroDocProveedor is null; for example, a delivery with ID
        /// 15 and no document number prints 15.
        /// </summary>
        public override string ToString() => NroDocProveedor ?? ID.ToString();
    }

    public partial class OrdenEntregaParcialSKU : EntityBase
    {
        public SKUEmpresa SKUEmpresa { get => Ref<SKUEmpresa>(); set => Ref(value); }
        /// <summary>
        /// As with OrdenSKU, a missing key reads as 0.
        /// </summary>
        public long IDSKUEmpresa { get => Fk() ?? 0; set => Fk(value); }
        public double CantEstimada { get; set; }
        public double CantEntregada { get; set; }
    }

    public partial class OrdenEntregaParcialSelectionData : EntitySelectionData<OrdenEntregaParcial>
    {
        public string NroDocProveedor { get; set; }
        public DateTime FechaEstimadaEntrega { get; set; }
        public bool Recibida { get; set; }
    }
}
