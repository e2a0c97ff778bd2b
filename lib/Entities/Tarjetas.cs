/*
 * Card payments: a card with its type, issuer, cost per transaction and instalment plans. Each
 * plan sets instalments, interest, and how that interest is split among bank, company and
 * customer. Bank promotions sit on a plan for given weekdays, dates and amounts. Scalar fields
 * change through Set. The customer's share is derived, and a change in either other share
 * announces it too. IsUsed and CuotasAux are screen state the entities only carry.
 */
using System;
using System.Collections.Generic;

namespace IPoint.Entities
{
    /// <summary>
    /// NONE (0) is what an unset TipoTarjeta field holds.
    /// </summary>
    public enum TipoTarjeta { NONE = 0, CREDIT = 1, DEBIT = 2 }

    /// <summary>The company that issues or processes a card.</summary>
    public partial class Financiera : CodigoNombreEntity { }

    public partial class TarjetaCredito
    {
        TipoTarjeta _tipoTarjeta;
        decimal _costoTransaccion;
        /// <summary>
        /// The card's key, mapped onto ID.
        /// </summary>
        public long IDTarjetaCredito { get => ID; set => ID = value; }
        public TipoTarjeta TipoTarjeta { get => _tipoTarjeta; set => Set(ref _tipoTarjeta, value); }
        public decimal CostoTransaccion { get => _costoTransaccion; set => Set(ref _costoTransaccion, value); }
        public Imagen Imagen { get => Ref<Imagen>(); set => Ref(value); }
        public Financiera Financiera { get => Ref<Financiera>(); set => Ref(value); }
        /// <summary>
        /// Plans of this card; PlanPagos also carries a TarjetaCredito reference of its own.
        /// </summary>
        public TrackableCollection<PlanPagos> PlanesPagos { get; } = new TrackableCollection<PlanPagos>();
    }

    /// <summary>A card's instalment plan for a company: instalments, interest and who absorbs it.</summary>
    public partial class PlanPagos : EntityBase
    {
        int _cuotas, _diasParaCobro;
        double _interes, _absBanco, _absEmpresa;
        decimal? _importeDesde, _importeHasta;
        bool _mostrarComoPromo;
        public long IDPlanPagos { get => ID; set => ID = value; }
        /// <summary>
        /// TarjetaCredito and Empresa are references, and only the company also exposes its key,
        /// IDEmpresa.
        /// </summary>
        public TarjetaCredito TarjetaCredito { get => Ref<TarjetaCredito>(); set => Ref(value); }
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
        /// <summary>
        /// The company key, read and written by name through GetFK and SetFK.
        /// </summary>
        public long? IDEmpresa { get => GetFK("IDEmpresa"); set => SetFK("IDEmpresa", value); }
        public Impuesto ImpuestoIvaInteres { get => Ref<Impuesto>(); set => Ref(value); }
        /// <summary>
        /// Cuotas and DiasParaCobro are plain ints, 0 when unset.
        /// </summary>
        public int Cuotas { get => _cuotas; set => Set(ref _cuotas, value); }
        public int DiasParaCobro { get => _diasParaCobro; set => Set(ref _diasParaCobro, value); }
        public double Interes { get => _interes; set => Set(ref _interes, value); }
        public decimal? ImporteDesde { get => _importeDesde; set => Set(ref _importeDesde, value); }
        public decimal? ImporteHasta { get => _importeHasta; set => Set(ref _importeHasta, value); }
        public bool MostrarComoPromo { get => _mostrarComoPromo; set => Set(ref _mostrarComoPromo, value); }
        /// <summary>
        /// Set's result gates the extra notification, so only a real change in the bank share also
        /// announces the derived customer share. Example: bank 30 and company 50 leave the customer
        /// 20. Nothing clamps the result, so 70 and 50 give -20.
        /// </summary>
        public double PorcentajeInteresAbsorcionBanco { get => _absBanco; set { if (Set(ref _absBanco, value)) OnPropertyChanged(nameof(PorcentajeInteresAbsorcionCliente)); } }
        /// <summary>
        /// Same rule for the company share.
        /// </summary>
        public double PorcentajeInteresAbsorcionEmpresa { get => _absEmpresa; set { if (Set(ref _absEmpresa, value)) OnPropertyChanged(nameof(PorcentajeInteresAbsorcionCliente)); } }
        /// <summary>What the bank and the company do not absorb.</summary>
        public double PorcentajeInteresAbsorcionCliente => 100 - PorcentajeInteresAbsorcionBanco - PorcentajeInteresAbsorcionEmpresa;
        public TrackableCollection<PromocionFinanciera> PromocionesFinancieras { get; } = new TrackableCollection<PromocionFinanciera>();
        /// <summary>Set by the facade: another stored row refers to the plan. Not stored.</summary>
        public bool IsUsed { get; set; }
    }

    /// <summary>A bank's promotion on a card plan: discounts, absorptions, days and period it applies.</summary>
    public partial class PromocionFinanciera : EntityBase
    {
        string _nombre;
        /// <summary>
        /// Unlike the plan's doubles, these are nullable and start null.
        /// </summary>
        double? _absBanco, _absEmpresa, _absPromo, _descFactura, _descEstado;
        int? _diasParaCobro;
        /// <summary>
        /// VigenciaDesde is a plain DateTime, so an unset one reads DateTime.MinValue, while
        /// VigenciaHasta may be null.
        /// </summary>
        DateTime _vigenciaDesde;
        DateTime? _vigenciaHasta;
        decimal? _importeDesde, _importeHasta, _topeReintegro;
        /// <summary>
        /// One flag per weekday, read together by DisponibleTrue.
        /// </summary>
        bool _dom, _lun, _mar, _mie, _jue, _vie, _sab;
        public long IDPromocionFinanciera { get => ID; set => ID = value; }
        public string Nombre { get => _nombre; set => Set(ref _nombre, value); }
        public PlanPagos PlanPagos { get => Ref<PlanPagos>(); set => Ref(value); }
        /// <summary>
        /// The plan key, read by name through GetFK beside the PlanPagos reference; IDBanco does
        /// the same for the bank.
        /// </summary>
        public long? IDPlanPagos { get => GetFK("IDPlanPagos"); set => SetFK("IDPlanPagos", value); }
        public Banco Banco { get => Ref<Banco>(); set => Ref(value); }
        public long? IDBanco { get => GetFK("IDBanco"); set => SetFK("IDBanco", value); }
        public double? PorcentajeInteresAbsorcionBanco { get => _absBanco; set => Set(ref _absBanco, value); }
        public double? PorcentajeInteresAbsorcionEmpresa { get => _absEmpresa; set => Set(ref _absEmpresa, value); }
        public double? PorcentajeAbosrcionPromo { get => _absPromo; set => Set(ref _absPromo, value); }
        public double? DescuentoEnFactura { get => _descFactura; set => Set(ref _descFactura, value); }
        public double? DescuentoEstadoCuenta { get => _descEstado; set => Set(ref _descEstado, value); }
        public int? DiasParaCobro { get => _diasParaCobro; set => Set(ref _diasParaCobro, value); }
        public DateTime VigenciaDesde { get => _vigenciaDesde; set => Set(ref _vigenciaDesde, value); }
        public DateTime? VigenciaHasta { get => _vigenciaHasta; set => Set(ref _vigenciaHasta, value); }
        public decimal? ImporteDesde { get => _importeDesde; set => Set(ref _importeDesde, value); }
        public decimal? ImporteHasta { get => _importeHasta; set => Set(ref _importeHasta, value); }
        public decimal? TopeReintegro { get => _topeReintegro; set => Set(ref _topeReintegro, value); }
        public bool DisponibleDomingo { get => _dom; set => Set(ref _dom, value); }
        public bool DisponibleLunes { get => _lun; set => Set(ref _lun, value); }
        public bool DisponibleMartes { get => _mar; set => Set(ref _mar, value); }
        public bool DisponibleMiercoles { get => _mie; set => Set(ref _mie, value); }
        public bool DisponibleJueves { get => _jue; set => Set(ref _jue, value); }
        public bool DisponibleViernes { get => _vie; set => Set(ref _vie, value); }
        public bool DisponibleSabado { get => _sab; set => Set(ref _sab, value); }

        /// <summary>The days it applies, as the grid's day list edits them.</summary>
        public List<object> DisponibleTrue
        {
            get
            {
                // Builds a new list on every read, in DayOfWeek order from Sunday: Monday and
                // Friday set give [Monday, Friday]. The days are boxed as object, and the property
                // has no setter, so days are changed through the seven flags.
                var d = new List<object>();
                if (DisponibleDomingo) d.Add(DayOfWeek.Sunday);
                if (DisponibleLunes) d.Add(DayOfWeek.Monday);
                if (DisponibleMartes) d.Add(DayOfWeek.Tuesday);
                if (DisponibleMiercoles) d.Add(DayOfWeek.Wednesday);
                if (DisponibleJueves) d.Add(DayOfWeek.Thursday);
                if (DisponibleViernes) d.Add(DayOfWeek.Friday);
                if (DisponibleSabado) d.Add(DayOfWeek.Saturday);
                return d;
            }
        }

        // Screen state, not stored.
        public int CuotasAux { get; set; }
        /// <summary>
        /// Not stored, like CuotasAux.
        /// </summary>
        public bool IsUsed { get; set; }
    }
}
