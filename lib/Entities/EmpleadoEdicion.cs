using System;

namespace IPoint.Entities
{
    public partial class Usuario
    {
        string _codigoBarras;
        /// <summary>The password as stored (Clave).</summary>
        public string Password { get => Clave; set => Clave = value; }
        /// <summary>The barcode the user may log in with.</summary>
        public string CodigoBarras { get => _codigoBarras; set => Set(ref _codigoBarras, value); }
        public TrackableCollection<Minutiae> Minutiaes { get; } = new TrackableCollection<Minutiae>();
    }

    /// <summary>A fingerprint template of a user.</summary>
    public partial class Minutiae : EntityBase
    {
        public byte[] Datos { get; set; }
    }

    public partial class Empleado
    {
        DateTime _fechaInicio;
        public DateTime FechaInicioTrabajo { get => _fechaInicio; set => Set(ref _fechaInicio, value); }
        public TipoDocumentoIdentidad TipoDocIdentidad { get => Ref<TipoDocumentoIdentidad>(); set => Ref(value); }
        public CategoriaClienteRetail CategoriaClienteRetail { get => Ref<CategoriaClienteRetail>(); set => Ref(value); }
        /// <summary>The branch the employee was given when created (its last post).</summary>
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
        /// <summary>Set when the employee sells to wholesale customers.</summary>
        public VendedorMayorista Vendedor { get => Ref<VendedorMayorista>(); set => Ref(value); }
        public TrackableCollection<FidelizacionCliente> Fidelizaciones { get; } = new TrackableCollection<FidelizacionCliente>();
        public TrackableCollection<Area> Areas { get; } = new TrackableCollection<Area>();
    }

    public partial class VendedorMayorista
    {
        public Zona Zona { get => Ref<Zona>(); set => Ref(value); }
    }

    public partial class TipoDocumentoIdentidad
    {
        /// <summary>The input mask of the document number.</summary>
        public string Mascara { get; set; }
    }

    public partial class FidelizacionCliente
    {
        /// <summary>Set when the card belongs to an employee.</summary>
        public long? IDEmpleado { get => Fk(); set => Fk(value); }
    }
}
