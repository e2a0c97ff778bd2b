/*
 * One entry of a POS menu: the POS, a document type and a currency, each held as a reference plus
 * its key, with Orden placing the entry. POS.TiposDocumentoUsuarios collects the entries.
 */
namespace IPoint.Entities
{
    /// <summary>A document type offered in the menu of a POS, in a currency, in its order.</summary>
    public partial class ConfiguracionMenuPOS : EntityBase
    {
        int _orden;
        public POS POS { get => Ref<POS>(); set => Ref(value); }
        public long? IDPOS { get => Fk(); set => Fk(value); }
        public TipoDocumento TipoDocumento { get => Ref<TipoDocumento>(); set => Ref(value); }
        public long? IDTipoDocumento { get => Fk(); set => Fk(value); }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        public long? IDMoneda { get => Fk(); set => Fk(value); }
        /// <summary>
        /// A plain int, 0 when unset.
        /// </summary>
        public int Orden { get => _orden; set => Set(ref _orden, value); }
    }

    public partial class POS
    {
        public TrackableCollection<ConfiguracionMenuPOS> TiposDocumentoUsuarios { get; } = new TrackableCollection<ConfiguracionMenuPOS>();
    }
}
