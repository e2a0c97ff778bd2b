using System;

namespace IPoint.Entities
{
    /// <summary>A quality transfer: units of a company SKU moved at one location to the same SKU in another quality, with the defects found.</summary>
    public partial class PasajeCalidadSKU : EntityBase
    {
        DateTime? _fecha;
        int _cantidad;
        public long IDPasajeCalidadSKU { get => ID; set => ID = value; }
        public DateTime? Fecha { get => _fecha; set => Set(ref _fecha, value); }
        public int Cantidad { get => _cantidad; set => Set(ref _cantidad, value); }
        public long? IDSKUEmpresaOrigen { get => Fk(); set => Fk(value); }
        public long? IDSKUEmpresaDestino { get => Fk(); set => Fk(value); }
        public long? IDDepositoUbicacion { get => Fk(); set => Fk(value); }
        public TrackableCollection<FallaMercaderia> Fallas { get; } = new TrackableCollection<FallaMercaderia>();
    }

    public partial class FallaMercaderia
    {
        public long IDFallaSKU { get => ID; set => ID = value; }
    }
}
