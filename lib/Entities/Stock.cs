using System;
using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    public enum EstadoPedido { Nuevo = 0, Pendiente = 1, Confirmado = 2, Cancelado = 3 }

    public enum MostrarSKURotStock { Codigo, Nombre, Completo, PorCodigoSku, PorNombreSku, PorTalleColor }

    /// <summary>One stock movement of a SKU at a location; Cantidad carries the sign of its type.</summary>
    public partial class MovimientoStock : EntityBase
    {
        public long? IDDocumento { get; set; }
        public long IDSKUEmpresa { get => Fk() ?? 0; set => Fk(value); }
        public DepositoUbicacion DepositoUbicacion { get => Ref<DepositoUbicacion>(); set => Ref(value); }
        public long? IDDepositoUbicacion { get => Fk(); set => Fk(value); }
    }

    /// <summary>An order of goods that SucursalOrigen sends to SucursalDestino.</summary>
    public partial class Pedido : EntityBase
    {
        public DateTime Fecha { get; set; }
        public EstadoPedido EstadoPedido { get; set; }
        public Sucursal SucursalOrigen { get => Ref<Sucursal>(); set => Ref(value); }
        public Sucursal SucursalDestino { get => Ref<Sucursal>(); set => Ref(value); }
        public long? IDSucursalOrigen { get => Fk(); set => Fk(value); }
        public long? IDSucursalDestino { get => Fk(); set => Fk(value); }
        public TrackableCollection<PedidoLinea> Lineas { get; } = new TrackableCollection<PedidoLinea>();
        public override string ToString() => "Pedido " + ID;
    }

    public partial class PedidoLinea : EntityBase
    {
        public long IDSKUEmpresa { get => Fk() ?? 0; set => Fk(value); }
        public double Cantidad { get; set; }
    }

    /// <summary>An order built by the replenishment and rotation screens, before it is saved.</summary>
    public partial class PedidoSelectionData
    {
        public long ID { get; set; }
        public EstadoPedido EstadoPedido { get; set; }
        public Sucursal SucursalOrigen { get; set; }
        public Sucursal SucursalDestino { get; set; }
        public List<PedidoLineaSelectionData> Lineas { get; } = new List<PedidoLineaSelectionData>();

        public override string ToString() => (SucursalOrigen?.Nombre ?? "") + " -> " + (SucursalDestino?.Nombre ?? "");

        public partial class PedidoLineaSelectionData
        {
            public PedidoSelectionData PedidoData { get; set; }
            /// <summary>The order the line belongs to, as the preview groups it.</summary>
            public string Pedido => PedidoData?.ToString();
            public long IDSKUEmpresa { get; set; }
            public double Cantidad { get; set; }
        }
    }
}
