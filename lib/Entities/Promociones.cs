using System;

namespace IPoint.Entities
{
    // The version names of one kind: promotion rules and commission rules.
    public enum TipoPromocionComision { PROMOCIONES = 1, PROMOCION = 1, Promociones = 1, DtoPromociones = 1, COMISIONES = 2, Comisiones = 2, PorcComision = 2, REGLA = 2 }

    /// <summary>How a commission rule's commission joins the others'.</summary>
    public enum TipoReglaComision { SUMA = 1 }

    /// <summary>A promotion or commission rule: a condition, an optional CADA selection of articles and the actions.</summary>
    public partial class Promocion : CodigoNombreEntity
    {
        string _textoCondicion, _textoCADA, _textoAccion, _mensajePantalla, _descripcion, _color;
        bool _habilitada;
        int _tipoPromocion;
        TipoPromocionComision _tipo = TipoPromocionComision.PROMOCIONES;
        TipoReglaComision _tipoComision = TipoReglaComision.SUMA;
        DateTime _vigenciaDesde = DateTime.Now;
        DateTime? _vigenciaHasta;
        public long IDPromocion { get => ID; set => ID = value; }
        public string TextoCondicion { get => _textoCondicion; set => Set(ref _textoCondicion, value); }
        public string TextoCADA { get => _textoCADA; set => Set(ref _textoCADA, value); }
        public string TextoAccion { get => _textoAccion; set => Set(ref _textoAccion, value); }
        public string MensajePantalla { get => _mensajePantalla; set => Set(ref _mensajePantalla, value); }
        public bool Habilitada { get => _habilitada; set => Set(ref _habilitada, value); }
        public string Descripcion { get => _descripcion; set => Set(ref _descripcion, value); }
        public int TipoPromocion { get => _tipoPromocion; set => Set(ref _tipoPromocion, value); }
        /// <summary>"A;R;G;B" (or "R;G;B"); the screens read it as a WPF colour through RealColor.</summary>
        public string Color { get => _color; set => Set(ref _color, value); }
        public TipoReglaComision TipoComision { get => _tipoComision; set => Set(ref _tipoComision, value); }
        public DateTime VigenciaDesde { get => _vigenciaDesde; set => Set(ref _vigenciaDesde, value); }
        public DateTime? VigenciaHasta { get => _vigenciaHasta; set => Set(ref _vigenciaHasta, value); }
        public TipoPromocionComision TipoPromocionComision { get => _tipo; set => Set(ref _tipo, value); }
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
        public long? IDEmpresa { get => GetFK("IDEmpresa"); set => SetFK("IDEmpresa", value); }
        public TrackableCollection<PromocionEnGrupo> PromocionesEnGrupo { get; } = new TrackableCollection<PromocionEnGrupo>();
    }

    /// <summary>A group of rules run together, in the order of its members, at its branches while in force.</summary>
    public partial class PromocionesGrupo : CodigoNombreEntity
    {
        TipoPromocionComision _tipo = TipoPromocionComision.PROMOCIONES;
        string _descripcion;
        DateTime _vigenciaDesde = DateTime.Now;
        DateTime? _vigenciaHasta;
        public long IDPromocionesGrupo { get => ID; set => ID = value; }
        public TipoPromocionComision TipoPromocionComision { get => _tipo; set => Set(ref _tipo, value); }
        public string Descripcion { get => _descripcion; set => Set(ref _descripcion, value); }
        public DateTime VigenciaDesde { get => _vigenciaDesde; set => Set(ref _vigenciaDesde, value); }
        public DateTime? VigenciaHasta { get => _vigenciaHasta; set => Set(ref _vigenciaHasta, value); }
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
        public long? IDEmpresa { get => GetFK("IDEmpresa"); set => SetFK("IDEmpresa", value); }
        public TrackableCollection<Sucursal> Sucursales { get; } = new TrackableCollection<Sucursal>();
        public TrackableCollection<PromocionEnGrupo> PromocionesEnGrupo { get; } = new TrackableCollection<PromocionEnGrupo>();
    }

    /// <summary>
    /// A rule in a group. A promotion may disable later members, card plans and financial
    /// promotions; a commission member pays PtajeComision (of which PtajePagaTercero is paid by a
    /// third party) to the employees of a type.
    /// </summary>
    public partial class PromocionEnGrupo : EntityBase
    {
        int _orden;
        int? _cuotasMayor;
        bool _conDtoFactura;
        double _ptajeComision, _ptajePagaTercero;
        public long IDPromocionEnGrupo { get => ID; set => ID = value; }
        public int Orden { get => _orden; set => Set(ref _orden, value); }
        public Promocion Promocion { get => Ref<Promocion>(); set => Ref(value); }
        public long IDPromocion { get => GetFK("IDPromocion") ?? 0; set => SetFK("IDPromocion", value); }
        public PromocionesGrupo PromocionesGrupo { get => Ref<PromocionesGrupo>(); set => Ref(value); }
        public bool DeshabilitarPlanPagosConDtoFactura { get => _conDtoFactura; set => Set(ref _conDtoFactura, value); }
        public int? DeshabilitarPlanPagosCuotasMayor { get => _cuotasMayor; set => Set(ref _cuotasMayor, value); }
        public TipoEmpleado TipoEmpleado { get => Ref<TipoEmpleado>(); set => Ref(value); }
        public long? IDTipoEmpleado { get => GetFK("IDTipoEmpleado"); set => SetFK("IDTipoEmpleado", value); }
        public double PtajeComision { get => _ptajeComision; set => Set(ref _ptajeComision, value); }
        public double PtajePagaTercero { get => _ptajePagaTercero; set => Set(ref _ptajePagaTercero, value); }
        public double Comision => PtajeComision;
        /// <summary>The later members that stop running once this one gives an action.</summary>
        // A copy of a member is made with null here: it disables nothing.
        public TrackableCollection<PromocionEnGrupo> PromocionesDeshabilita { get => _deshabilita; set => _deshabilita = value ?? new TrackableCollection<PromocionEnGrupo>(); }
        TrackableCollection<PromocionEnGrupo> _deshabilita = new TrackableCollection<PromocionEnGrupo>();
        public TrackableCollection<PlanPagos> PlanesPagosDeshabilita { get; } = new TrackableCollection<PlanPagos>();
        public TrackableCollection<PromocionFinanciera> PromocionesFinancieraDeshabilita { get; } = new TrackableCollection<PromocionFinanciera>();
        // What the grid's checked-combo cells edit (not stored); the screen copies them into the collections on save.
        public object PromocionesDeshabilitaAux { get; set; }
        public object PlanesPagosDeshabilitaAux { get; set; }
        public object PromocionesFinancieraDeshabilitaAux { get; set; }
    }
}
