using System;
using System.Globalization;
using System.Linq;

namespace IPoint.Entities
{
    // Two generations of names for the same kinds stand side by side.
    public enum TipoParametro
    {
        Logico = 0, Decimal = 1, Entero = 2, Entidad = 3, LOV = 4, Texto = 5, Memo = 6, Fecha = 7,
        Booleano = Logico, Codigo = LOV, String = Texto, Text = Memo
    }

    /// <summary>A setting of the program; its values are set per level (group, company, branch...).</summary>
    public partial class Parametro : EntityBase
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public string Categoria { get; set; }
        public TipoParametro TipoParametro { get; set; }
        /// <summary>For entity parameters: SQL returning the columns ID and TEXT.</summary>
        public string Query { get; set; }
        public TrackableCollection<ParametroValor> ValoresPosibles { get; } = new TrackableCollection<ParametroValor>();
        public TrackableCollection<ParametroInst> Instanciaciones { get; } = new TrackableCollection<ParametroInst>();
        public override string ToString() => Codigo;
    }

    /// <summary>A value a list parameter may take.</summary>
    public partial class ParametroValor : EntityBase
    {
        public string Codigo { get; set; }
        public string Valor { get; set; }
        public long? IDParametro { get => Fk(); set => Fk(value); }
        public override string ToString() => Valor;
    }

    /// <summary>The value of a parameter on one level of the structure.</summary>
    public partial class ParametroInst : EntityBase
    {
        string _valor;
        public Entidad Entidad { get; set; }
        public long IDEntidadSistema { get => Fk() ?? 0; set => Fk(value); }
        public string Valor { get => _valor; set => Set(ref _valor, value); }
        public Parametro Parametro { get => Ref<Parametro>(); set => Ref(value); }

        public ParametroInst() { }

        /// <summary>A new value of p on the given level; it joins p's instances.</summary>
        public ParametroInst(Entidad entidad, long idEntidad, Parametro p)
        {
            Entidad = entidad;
            IDEntidadSistema = idEntidad;
            Parametro = p;
            p.Instanciaciones.Add(this);
        }

        TipoParametro Tipo => Parametro?.TipoParametro ?? TipoParametro.Texto;

        /// <summary>The value typed by the parameter's kind; set from an editor's value.</summary>
        public object ValorGenerico
        {
            get
            {
                if (string.IsNullOrEmpty(Valor)) return "";
                switch (Tipo)
                {
                    case TipoParametro.Logico: return GetBoolean();
                    case TipoParametro.Entero: return GetInt();
                    case TipoParametro.Decimal: return GetDecimal();
                    case TipoParametro.Fecha: return GetDate();
                    case TipoParametro.Entidad: return GetIDEntidad();
                    case TipoParametro.LOV: return (object)GetLOV() ?? Valor;
                    default: return Valor;
                }
            }
            set
            {
                switch (value)
                {
                    case null: Valor = null; break;
                    case ParametroValor v: Valor = v.Codigo; break;
                    case DateTime d: Valor = d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); break;
                    case IFormattable f: Valor = f.ToString(null, CultureInfo.InvariantCulture); break;
                    default: Valor = value.ToString(); break;
                }
                OnPropertyChanged(nameof(ValorGenerico));
            }
        }

        public string GetString() => Valor;
        public bool GetBoolean() => bool.TryParse(Valor, out var b) ? b : Valor == "1";
        public int GetInt() => string.IsNullOrEmpty(Valor) ? 0 : int.Parse(Valor, CultureInfo.InvariantCulture);
        public decimal GetDecimal() => string.IsNullOrEmpty(Valor) ? 0 : decimal.Parse(Valor, CultureInfo.InvariantCulture);
        public DateTime? GetDate() => string.IsNullOrEmpty(Valor) ? (DateTime?)null : DateTime.Parse(Valor, CultureInfo.InvariantCulture);
        public long? GetIDEntidad() => string.IsNullOrEmpty(Valor) ? (long?)null : long.Parse(Valor, CultureInfo.InvariantCulture);
        /// <summary>The list value whose code is stored.</summary>
        public ParametroValor GetLOV() => Parametro?.ValoresPosibles.FirstOrDefault(x => x.Codigo == Valor);
    }
}
