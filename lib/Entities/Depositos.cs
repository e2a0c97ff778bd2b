/*
 * Models a warehouse as a tree of aisles, racks and shelves, plus a flat list of barcoded
 * locations that can point into that tree. Also models business variables whose values are kept
 * per company and valid from a date. The child-side parent setters also add the child to the
 * parent's collection, so building from either end gives the same tree.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>
    /// Izquierdo and Derecho hold the same values as Izquierda and Derecha, so they compare equal.
    /// Which of the two names ToString prints for 0 or 1 is not guaranteed.
    /// </summary>
    public enum Lado { Izquierda = 0, Derecha = 1, Izquierdo = Izquierda, Derecho = Derecha }
    /// <summary>
    /// No explicit values, so the members are 0, 1 and 2 in order; inserting a member shifts the
    /// later numbers.
    /// </summary>
    public enum TipoVariableNegocio { TEXTO, NUMERO, FECHA }

    public partial class Deposito
    {
        bool _habilitado, _conInterfaz;
        /// <summary>
        /// An alias of ID, so setting either one changes both.
        /// </summary>
        public long IDDeposito { get => ID; set => ID = value; }
        public bool Habilitado { get => _habilitado; set => Set(ref _habilitado, value); }
        public bool DepositoConInterfazStock { get => _conInterfaz; set => Set(ref _conInterfaz, value); }
        public bool EsLogico { get; set; }
        public bool HabilitadoOMS { get; set; }
        public bool EnvioWeb { get; set; }
        public long? IDSucursal { get => Fk(); set => Fk(value); }
        public Direccion Direccion { get => Ref<Direccion>(); set => Ref(value); }
        public DepositoUbicacion UbicacionDefault { get => Ref<DepositoUbicacion>(); set => Ref(value); }
        // Aisles before locations: saving stores the aisles' racks and shelves before the locations that point at them.
        public TrackableCollection<DepositoPasillo> Pasillos { get; } = new TrackableCollection<DepositoPasillo>();
        public TrackableCollection<DepositoUbicacion> Ubicaciones { get; } = new TrackableCollection<DepositoUbicacion>();
    }

    // Setting the parent of a new part adds it to the parent's list, as the screens expect.
    public partial class DepositoPasillo : NombreEntity
    {
        int _orden; bool _activo;
        public int Orden { get => _orden; set => Set(ref _orden, value); }
        public bool Activo { get => _activo; set => Set(ref _activo, value); }
        public Deposito Deposito
        {
            get => Ref<Deposito>();
            // The Contains check keeps a second assignment of the same deposito from adding the
            // aisle twice. A null value skips the add.
            set { Ref(value); if (value != null && !value.Pasillos.Contains(this)) value.Pasillos.Add(this); }
        }
        public TrackableCollection<DepositoEstanteria> Estanterias { get; } = new TrackableCollection<DepositoEstanteria>();
    }

    public partial class DepositoEstanteria : NombreEntity
    {
        int _orden; Lado _lado;
        public int Orden { get => _orden; set => Set(ref _orden, value); }
        public Lado Lado { get => _lado; set => Set(ref _lado, value); }
        public DepositoPasillo Pasillo
        {
            get => Ref<DepositoPasillo>();
            // Same pattern one level down: the rack joins its aisle's Estanterias only once.
            set { Ref(value); if (value != null && !value.Estanterias.Contains(this)) value.Estanterias.Add(this); }
        }
        public TrackableCollection<DepositoEstante> Estantes { get; } = new TrackableCollection<DepositoEstante>();
    }

    public partial class DepositoEstante : NombreEntity
    {
        int _orden;
        public int Orden { get => _orden; set => Set(ref _orden, value); }
        public DepositoEstanteria Estanteria
        {
            get => Ref<DepositoEstanteria>();
            // The shelf joins its rack's Estantes, with the same guard against duplicates.
            set { Ref(value); if (value != null && !value.Estantes.Contains(this)) value.Estantes.Add(this); }
        }
    }

    public partial class DepositoUbicacion : EntityBase
    {
        string _codigoBarras;
        public string CodigoBarras { get => _codigoBarras; set => Set(ref _codigoBarras, value); }
        public Deposito Deposito
        {
            get => Ref<Deposito>();
            // The location joins its deposito's Ubicaciones, guarded by Contains like the aisle
            // setter.
            set { Ref(value); if (value != null && !value.Ubicaciones.Contains(this)) value.Ubicaciones.Add(this); }
        }
        /// <summary>
        /// Unlike Deposito, these three setters add the location to no collection; they only store
        /// the reference.
        /// </summary>
        public DepositoPasillo Pasillo { get => Ref<DepositoPasillo>(); set => Ref(value); }
        public DepositoEstanteria Estanteria { get => Ref<DepositoEstanteria>(); set => Ref(value); }
        public DepositoEstante Estante { get => Ref<DepositoEstante>(); set => Ref(value); }
        /// <summary>
        /// Lists show the location by its bar code, which is null when none was set.
        /// </summary>
        public override string ToString() => CodigoBarras;
    }

    public partial class DepositoSelectionData : EntitySelectionData<Deposito>
    {
        public string Sucursal { get; set; }
        public bool EsLogico { get; set; }
        public bool HabilitadoOMS { get; set; }
        public bool EnvioWeb { get; set; }
    }

    /// <summary>A value of a business variable for a company, valid from a date on.</summary>
    public partial class VariableNegocio : NombreEntity
    {
        string _valorStr; decimal? _valorNum; DateTime? _valorFecha; DateTime _validoDesde;
        /// <summary>
        /// An alias of ID, so both always hold the same value.
        /// </summary>
        public long IDVariableNegocio { get => ID; set => ID = value; }
        public string ValorStr { get => _valorStr; set => Set(ref _valorStr, value); }
        public decimal? ValorNum { get => _valorNum; set => Set(ref _valorNum, value); }
        public DateTime? ValorFecha { get => _valorFecha; set => Set(ref _valorFecha, value); }
        public DateTime ValidoDesde { get => _validoDesde; set => Set(ref _validoDesde, value); }
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
        public long? IDEmpresa { get => Fk(); set => Fk(value); }
        /// <summary>The value, whichever kind it is.</summary>
        public object Valor => (object)ValorFecha ?? (object)ValorNum ?? ValorStr;
    }

    public partial class VariableNegocioSelectionData : EntitySelectionData<VariableNegocio>
    {
        public string Empresa { get; set; }
        public string Promociones { get; set; }
    }
}

