using System.Linq;

namespace IPoint.Entities
{
    public enum TipoRegistroImpositivo { RUT = 0, CUIT = 1, RU = 2 }
    public enum TipoDireccion { Principal = 0, Facturacion = 1, Entrega = 2, Domicilio = 3 }

    public partial class Empresa
    {
        /// <summary>The kind of tax ID the company's suppliers and clients carry.</summary>
        public TipoRegistroImpositivo TipoDocumentoRegImpositivoDefault { get; set; }
    }

    /// <summary>The legal data of a company that deals with us (a supplier).</summary>
    public partial class DatosEmpresa : EntityBase
    {
        string _razonSocial, _numReg;
        public string RazonSocial { get => _razonSocial; set => Set(ref _razonSocial, value); }
        public string NumeroRegistroImpositivo { get => _numReg; set => Set(ref _numReg, value); }
        public DatosEmpresaContacto Contacto { get => Ref<DatosEmpresaContacto>(); set => Ref(value); }
        public TrackableCollection<DatosEmpresaDireccion> Direcciones { get; } = new TrackableCollection<DatosEmpresaDireccion>();
        public Direccion DireccionPrincipal => Direcciones.FirstOrDefault(x => x.TipoDireccion == TipoDireccion.Principal)?.Direccion;
    }

    public partial class DatosEmpresaContacto : EntityBase
    {
        string _nombre, _telefono, _email;
        public string Nombre { get => _nombre; set => Set(ref _nombre, value); }
        public string Telefono { get => _telefono; set => Set(ref _telefono, value); }
        public string Email { get => _email; set => Set(ref _email, value); }
    }

    public partial class DatosEmpresaDireccion : EntityBase
    {
        public TipoDireccion TipoDireccion { get; set; }
        public Direccion Direccion { get => Ref<Direccion>(); set => Ref(value); }
    }

    public partial class Proveedor
    {
        string _nroContabilidad;
        public string NroContabilidad { get => _nroContabilidad; set => Set(ref _nroContabilidad, value); }
        public long? IDEmpresa { get => Fk(); set => Fk(value); }
        public DatosEmpresa DatosEmpresa { get => Ref<DatosEmpresa>(); set => Ref(value); }
    }
}

namespace IPoint.Entities
{
    /// <summary>A line of a client's statement.</summary>
    public partial class EstadoCuentaLinea
    {
        public System.DateTime Fecha { get; set; }
        public string Documento { get; set; }
        public decimal Debe { get; set; }
        public decimal Haber { get; set; }
        public decimal Saldo { get; set; }
    }
}
