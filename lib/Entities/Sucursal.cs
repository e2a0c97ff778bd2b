/*
 * The branch entity, declared in several partial blocks. It holds references to its zone, depots,
 * images and address, plus its coordinates. It also has tracked child collections for data, staff,
 * price lists, registers, accepted payment methods, card plans, bank promotions and the branches
 * whose vouchers it accepts. Every collection is get-only and created with the object, so it is
 * never null and changes only through its contents.
 */
using System;

namespace IPoint.Entities
{
    public partial class Sucursal
    {
        /// <summary>
        /// The branch's depots; DepositosOrdenadosPorNombre reads a sorted copy of this list.
        /// </summary>
        public TrackableCollection<Deposito> Depositos { get; } = new TrackableCollection<Deposito>();
        public Zona Zona { get => Ref<Zona>(); set => Ref(value); }
        public Deposito DepositoVentas { get => Ref<Deposito>(); set => Ref(value); }
        public Deposito DepositoTransferencias { get => Ref<Deposito>(); set => Ref(value); }
        public Imagen Imagen { get => Ref<Imagen>(); set => Ref(value); }
        public Imagen ImagenReportes { get => Ref<Imagen>(); set => Ref(value); }
        public Direccion Direccion { get => Ref<Direccion>(); set => Ref(value); }
        decimal? _lat, _lon;
        /// <summary>
        /// Coordinates as nullable decimals: null until set, and changed through Set like the other
        /// scalar fields.
        /// </summary>
        public decimal? UbicacionLatitud { get => _lat; set => Set(ref _lat, value); }
        public decimal? UbicacionLongitud { get => _lon; set => Set(ref _lon, value); }
        /// <summary>
        /// Datos, EmpleadosFijos and EmpleadosVar are child rows of the branch, tracked like the
        /// other collections.
        /// </summary>
        public TrackableCollection<SucursalDatos> Datos { get; } = new TrackableCollection<SucursalDatos>();
        public TrackableCollection<SucursalEmpleadosFijos> EmpleadosFijos { get; } = new TrackableCollection<SucursalEmpleadosFijos>();
        public TrackableCollection<SucursalEmpleadosVar> EmpleadosVar { get; } = new TrackableCollection<SucursalEmpleadosVar>();
        public TrackableCollection<ListaPrecioSucursal> ListasPrecios { get; } = new TrackableCollection<ListaPrecioSucursal>();
        public TrackableCollection<Caja> Cajas { get; } = new TrackableCollection<Caja>();
        /// <summary>The other branches whose vouchers this branch accepts.</summary>
        public TrackableCollection<Sucursal> AutorizaVales2 { get; } = new TrackableCollection<Sucursal>();
    }
}

namespace IPoint.Entities
{
    public partial class Sucursal
    {
        /// <summary>The payment methods the branch accepts.</summary>
        public TrackableCollection<TipoMedioPago> TiposMediosPagoHabilitados { get; } = new TrackableCollection<TipoMedioPago>();
    }
}

namespace IPoint.Entities
{
    public partial class Sucursal
    {
        /// <summary>The card instalment plans and the bank promotions enabled in the branch.</summary>
        public TrackableCollection<PlanPagos> PlanesPagos { get; } = new TrackableCollection<PlanPagos>();
        /// <summary>
        /// Promotions are enabled per branch in their own list, apart from the plans they point to.
        /// </summary>
        public TrackableCollection<PromocionFinanciera> PromocionesFinancieras { get; } = new TrackableCollection<PromocionFinanciera>();
    }
}

namespace IPoint.Entities
{
    public partial class Sucursal
    {
        bool _borrado;
        /// <summary>A branch taken out of use: kept for history, left out of new configuration.</summary>
        public bool Borrado { get => _borrado; set => Set(ref _borrado, value); }
    }
}
