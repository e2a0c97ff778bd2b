/*
 * Adds monthly purchase limits to employees: an overall limit in amount and in units, plus unit
 * limits per management unit, each paired with a remaining value. The overall limits can be
 * imported from a file keyed by employee number. The import row keeps units as a decimal, while
 * Empleado stores them as int.
 */
namespace IPoint.Entities
{
    public partial class Empleado
    {
        decimal _limiteMonto, _montoRestante;
        int _limiteUnidades, _unidadesRestantes;
        /// <summary>
        /// Limit and remaining are separate fields, and nothing here derives one from the other.
        /// </summary>
        public decimal LimiteMesMonto { get => _limiteMonto; set => Set(ref _limiteMonto, value); }
        public decimal MontoRestanteMes { get => _montoRestante; set => Set(ref _montoRestante, value); }
        public int LimiteMesUnidades { get => _limiteUnidades; set => Set(ref _limiteUnidades, value); }
        public int UnidadesRestantesMes { get => _unidadesRestantes; set => Set(ref _unidadesRestantes, value); }
        /// <summary>The monthly unit limits per level-1 management unit.</summary>
        public TrackableCollection<EmpleadoLimitesUG> EMPLEADO_LIMITES_UG { get; } = new TrackableCollection<EmpleadoLimitesUG>();
    }

    public partial class UnidadGestion
    {
        /// <summary>
        /// An alias of ID, so IDUnidadGestion and ID always agree.
        /// </summary>
        public long IDUnidadGestion { get => ID; set => ID = value; }
    }

    /// <summary>An employee's monthly purchase limit, in units, for one management unit.</summary>
    public partial class EmpleadoLimitesUG : EntityBase
    {
        int _limite, _restantes;
        /// <summary>
        /// Each link is held twice, as a key through Fk and as an object through Ref, for Empleado
        /// and for UnidadGestion.
        /// </summary>
        public long? IDEmpleado { get => Fk(); set => Fk(value); }
        public long? IDUnidadGestion { get => Fk(); set => Fk(value); }
        public Empleado Empleado { get => Ref<Empleado>(); set => Ref(value); }
        public UnidadGestion UnidadGestion { get => Ref<UnidadGestion>(); set => Ref(value); }
        public int LimiteMesUnidades { get => _limite; set => Set(ref _limite, value); }
        public int UnidadesRestantesMes { get => _restantes; set => Set(ref _restantes, value); }
    }

    /// <summary>A line of the employees' limits file.</summary>
    public partial class LimitesEmpleadoDTO : EntitySelectionData
    {
        public long NroEmpleado { get; set; }
        public decimal LimiteMesMonto { get; set; }
        public decimal LimiteMesUnidades { get; set; }
    }
}

namespace IPoint.Entities.Utils.DataImportFormatTypes
{
    using System.Collections.Generic;

    /// <summary>Employees' monthly limits: employee number, amount and units.</summary>
    public partial class LimitesEmpleadosDataImportFormat : DataImportFormatType
    {
        public override List<DataImportFormatField> GetFields() => new List<DataImportFormatField>
        {
            new DataImportFormatField("NroEmpleado", "NroEmpleado", true),
            new DataImportFormatField("LimiteMesMonto", "LimiteMesMonto", true),
            new DataImportFormatField("LimiteMesUnidades", "LimiteMesUnidades", true),
        };

        public override EntitySelectionData CreateRow(IDictionary<string, string> v) => new LimitesEmpleadoDTO
        {
            NroEmpleado = (long)Decimal(v, "NroEmpleado").Value,
            LimiteMesMonto = Decimal(v, "LimiteMesMonto").Value,
            LimiteMesUnidades = Decimal(v, "LimiteMesUnidades").Value,
        };
    }
}
