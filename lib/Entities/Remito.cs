using System;

namespace IPoint.Entities
{
    public enum EstadoRemito { Enviado = 0, Recibido = 1 }

    /// <summary>What a remito is opened for: to look at or edit it, or to receive it at its destination.</summary>
    public enum AccionRemito { Ver = 0, Editar = 1, Recibir = 2 }

    /// <summary>A stock transfer document: its lines leave DepositoOrigen when it is sent and enter DepositoDestino when it is received.</summary>
    public partial class Remito : EntityBase
    {
        public DateTime Fecha { get; set; }
        public DateTime? FechaRecepcion { get; set; }
        public EstadoRemito EstadoRemito { get; set; }
        public string Observaciones { get; set; }
        public TipoDocumento TipoDocumento { get => Ref<TipoDocumento>(); set => Ref(value); }
        public long IDTipoDocumento { get => Fk() ?? 0; set => Fk(value); }
        public Deposito DepositoOrigen { get => Ref<Deposito>(); set => Ref(value); }
        public Deposito DepositoDestino { get => Ref<Deposito>(); set => Ref(value); }
        public TrackableCollection<RemitoLinea> Lineas { get; } = new TrackableCollection<RemitoLinea>();
        public override string ToString() => "Remito " + ID;
    }

    public partial class RemitoLinea : EntityBase
    {
        public long IDSKUEmpresa { get => Fk() ?? 0; set => Fk(value); }
        public double Cantidad { get; set; }
    }
}
