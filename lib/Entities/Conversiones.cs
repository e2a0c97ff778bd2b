/*
 * Defines the conversion factor between two units and a table that maps this system's card and
 * bank codes to an external system's codes. It also gives banks and credit cards their Codigo.
 */
namespace IPoint.Entities
{
    /// <summary>How many destination units one origin unit makes.</summary>
    public partial class ConversionUnidad : EntityBase
    {
        decimal _conversion;
        public Unidad UnidadOrigen { get => Ref<Unidad>(); set => Ref(value); }
        public Unidad UnidadDestino { get => Ref<Unidad>(); set => Ref(value); }
        /// <summary>
        /// The factor multiplies origin quantities: with Conversion 12, 3 origin units make 36
        /// destination units.
        /// </summary>
        public decimal Conversion { get => _conversion; set => Set(ref _conversion, value); }
    }

    /// <summary>
    /// Tells which kind of code a mapping row holds: a card code or a bank code.
    /// </summary>
    public enum MapeCodigosSistemaTipoEntidad { Tarjetas = 1, Bancos = 2 }

    /// <summary>An external system's code for one of this system's codes.</summary>
    public partial class MapeoCodigosSistema : EntityBase
    {
        string _codigoExterno, _codigoIPoint;
        MapeCodigosSistemaTipoEntidad _entidad;
        public SistemaExterno SistemaExterno { get => Ref<SistemaExterno>(); set => Ref(value); }
        public MapeCodigosSistemaTipoEntidad Entidad { get => _entidad; set => Set(ref _entidad, value); }
        public string CodigoExterno { get => _codigoExterno; set => Set(ref _codigoExterno, value); }
        public string CodigoIPoint { get => _codigoIPoint; set => Set(ref _codigoIPoint, value); }
    }

    public partial class Banco
    {
        string _codigo;
        public string Codigo { get => _codigo; set => Set(ref _codigo, value); }
    }

    public partial class TarjetaCredito
    {
        string _codigo;
        public string Codigo { get => _codigo; set => Set(ref _codigo, value); }
    }
}
