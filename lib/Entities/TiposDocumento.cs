/*
 * The settings of a document type as its edit screen sets them. They cover flags for taxes, stock,
 * cash, sales and accounting, the print layout and copies, and the destination of delivery notes.
 * They also cover linked document and movement types, and the roles allowed to issue the type.
 * Scalar fields change through Set, and the destination is stored as an int and read through an
 * enum view.
 */
namespace IPoint.Entities
{
    /// <summary>
    /// Members have explicit values, so reordering them keeps the numbers that fields hold.
    /// </summary>
    public enum ModoTipoDocumento { Automatico = 0, Manual = 1 }
    public enum ModoImpresion { Texto_AlineadoConTipoLetraFormulario = 0, Formulario_SoloDatos = 1, Charter = 2, VENTA = 3 }
    /// <summary>Where the goods of a delivery note go.</summary>
    public enum TipoDocumentoRemitoDestino { Sucursal = 0, Cliente = 1, Proveedor = 2 }
    public enum CondicionIVA { ConsumidorFinal = 0, ResponsableInscripto = 1, Exento = 2 }

    // The document type as its edit screen configures it.
    public partial class TipoDocumento
    {
        /// <summary>
        /// Backing fields. Defaults are false, 0, null, and each enum's zero member: Automatico,
        /// Texto_AlineadoConTipoLetraFormulario and ConsumidorFinal.
        /// </summary>
        bool _admiteCancelacion, _calculaImpuestos, _esContado, _esDevolucion, _internoSistema, _manual, _mueveStock, _ventas, _generaAsiento, _reqFactura;
        int _cantLineasFormulario, _cantViasImprimir, _diasVencimiento, _tTipoDocDestino;
        string _prefijo, _textoVias;
        ModoTipoDocumento _modo;
        ModoImpresion _modoImpresion;
        CondicionIVA _condicionIVA;

        /// <summary>
        /// The key, mapped onto ID.
        /// </summary>
        public long IDTipoDocumento { get => ID; set => ID = value; }
        public string Prefijo { get => _prefijo; set => Set(ref _prefijo, value); }
        public bool AdmiteCancelacion { get => _admiteCancelacion; set => Set(ref _admiteCancelacion, value); }
        public bool CalculaImpuestos { get => _calculaImpuestos; set => Set(ref _calculaImpuestos, value); }
        public bool EsContado { get => _esContado; set => Set(ref _esContado, value); }
        public bool EsDevolucion { get => _esDevolucion; set => Set(ref _esDevolucion, value); }
        /// <summary>A type the system itself uses: its key settings cannot be changed.</summary>
        public bool InternoSistema { get => _internoSistema; set => Set(ref _internoSistema, value); }
        public bool Manual { get => _manual; set => Set(ref _manual, value); }
        public bool MueveStock { get => _mueveStock; set => Set(ref _mueveStock, value); }
        public bool Ventas { get => _ventas; set => Set(ref _ventas, value); }
        public bool GeneraAsiento { get => _generaAsiento; set => Set(ref _generaAsiento, value); }
        /// <summary>
        /// These flags are independent bools, and no property here ties one to another.
        /// </summary>
        public bool ReqFactura { get => _reqFactura; set => Set(ref _reqFactura, value); }
        public int CantLineasFormulario { get => _cantLineasFormulario; set => Set(ref _cantLineasFormulario, value); }
        public int CantViasImprimir { get => _cantViasImprimir; set => Set(ref _cantViasImprimir, value); }
        public int DiasVencimiento { get => _diasVencimiento; set => Set(ref _diasVencimiento, value); }
        /// <summary>The copies' captions, separated by ';' (one per copy printed).</summary>
        public string TextoVias { get => _textoVias; set => Set(ref _textoVias, value); }
        /// <summary>
        /// Modo chooses Automatico or Manual, while the Manual flag above is a separate bool.
        /// </summary>
        public ModoTipoDocumento Modo { get => _modo; set => Set(ref _modo, value); }
        public ModoImpresion ModoImpresion { get => _modoImpresion; set => Set(ref _modoImpresion, value); }
        public CondicionIVA CondicionIVA { get => _condicionIVA; set => Set(ref _condicionIVA, value); }
        /// <summary>Stored value of TipoDocumentoRemitoDestino.</summary>
        public int tTipoDocDestino { get => _tTipoDocDestino; set => Set(ref _tTipoDocDestino, value); }
        /// <summary>
        /// Casts tTipoDocDestino both ways: 1 reads as Cliente, and setting Proveedor stores 2. A
        /// stored value outside 0-2 casts without error to an unnamed enum value. Writes go through
        /// the tTipoDocDestino setter, so the int is the only store.
        /// </summary>
        public TipoDocumentoRemitoDestino TipoDocumentoRemitoDestino
        {
            get => (TipoDocumentoRemitoDestino)tTipoDocDestino;
            set => tTipoDocDestino = (int)value;
        }
        public Imagen ImagenMenu { get => Ref<Imagen>(); set => Ref(value); }
        /// <summary>
        /// Two references to other document types, held like any other reference through Ref.
        /// </summary>
        public TipoDocumento TipoDocContraDoc { get => Ref<TipoDocumento>(); set => Ref(value); }
        public TipoDocumento TipoDocGeneracionVale { get => Ref<TipoDocumento>(); set => Ref(value); }
        public TipoMovimientoCaja TipoMovimientoCaja { get => Ref<TipoMovimientoCaja>(); set => Ref(value); }
        /// <summary>
        /// Separate stock movement types for entry and for exit.
        /// </summary>
        public TipoMovimientoStock TipoMovimientoStockEntrada { get => Ref<TipoMovimientoStock>(); set => Ref(value); }
        public TipoMovimientoStock TipoMovimientoStockSalida { get => Ref<TipoMovimientoStock>(); set => Ref(value); }
        /// <summary>The roles allowed to issue documents of this type.</summary>
        public TrackableCollection<Rol> RolesAutorizados { get; } = new TrackableCollection<Rol>();
    }
}
