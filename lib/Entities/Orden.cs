/*
 * Models a supplier order: its header data, the ordered SKUs with their quantities, and the
 * partial deliveries that fulfil it. Both lists start empty, so callers can add to them without
 * creating them first.
 */
using System;

namespace IPoint.Entities
{
    public enum TipoOrden { INGRESO = 0 }

    /// <summary>A supplier's order: the SKUs ordered and their partial deliveries.</summary>
    public partial class Orden : EntityBase
    {
        public TipoOrden TipoOrden { get; set; }
        public string NroOrdenProveedor { get; set; }
        public DateTime Fecha { get; set; }
        public DateTime FechaCreacion { get; set; }
        public Proveedor Proveedor { get => Ref<Proveedor>(); set => Ref(value); }
        public long? IDProveedor { get => Fk(); set => Fk(value); }
        public Sucursal SucursalRecepcion { get => Ref<Sucursal>(); set => Ref(value); }
        public TrackableCollection<OrdenSKU> SKUs { get; set; } = new TrackableCollection<OrdenSKU>();
        public TrackableCollection<OrdenEntregaParcial> EntregasParciales { get; } = new TrackableCollection<OrdenEntregaParcial>();
    }

    public partial class OrdenSKU : EntityBase
    {
        public SKUEmpresa SKUEmpresa { get => Ref<SKUEmpresa>(); set => Ref(value); }
        /// <summary>
        /// Reads 0 when Fk gives no key, so an OrdenSKU without a SKU shows IDSKUEmpresa as 0
        /// rather than null.
        /// </summary>
        public long IDSKUEmpresa { get => Fk() ?? 0; set => Fk(value); }
        public double Cantidad { get; set; }
    }
}
