/*
 * Models a stored SQL query: its text, group and subgroup, flags, server connection kind,
 * parameters, result views and the roles allowed to run it. Each ConsultaSQLParam keeps its type
 * as an int in tTipo, with Tipo as the typed view. It keeps its default as a string in
 * ValorDefecto, and ValorDefectoObj converts to and from the parameter's type in the current
 * culture. Changing tTipo or ValorDefecto also raises the change of the derived property, so
 * bindings to either form stay in step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IPoint.Entities
{
    /// <summary>A stored SQL query with its parameters, run from the queries screen.</summary>
    public partial class ConsultaSQL : NombreEntity
    {
        /// <summary>
        /// Group names offered for Grupo; Grupo itself is a free string and is not checked against
        /// them.
        /// </summary>
        public static readonly List<string> GRUPOS = new List<string> { "VENTAS", "STOCK", "COMPRAS", "PRODUCTOS", "CLIENTES", "CAJA", "OTROS" };
        public string Descripcion { get; set; }
        public string Grupo { get; set; }
        public string SubGrupo { get; set; }
        public bool EsPrincipal { get; set; }
        public bool EsReadonly { get; set; }
        public string Query { get; set; }
        public int TipoConexionServidor { get; set; }
        public TrackableCollection<ConsultaSQLParam> Parametros { get; } = new TrackableCollection<ConsultaSQLParam>();
        public TrackableCollection<ConsultaSQLView> Views { get; } = new TrackableCollection<ConsultaSQLView>();
        public TrackableCollection<Rol> RolesAutorizados { get; } = new TrackableCollection<Rol>();
    }

    public partial class ConsultaSQLParam : EntityBase
    {
        string _nombre, _entidad, _valorDefecto, _dato4;
        int _orden, _tTipo;
        public string Nombre { get => _nombre; set => Set(ref _nombre, value); }
        /// <summary>The stored value of Tipo.</summary>
        public int tTipo { get => _tTipo; set { if (Set(ref _tTipo, value)) OnPropertyChanged(nameof(Tipo)); } }
        /// <summary>
        /// The cast keeps any stored int. A number that matches no TipoParametroConsultaSQL member
        /// falls to the default branch of ValorDefectoObj and is handled as text.
        /// </summary>
        public TipoParametroConsultaSQL Tipo { get => (TipoParametroConsultaSQL)tTipo; set => tTipo = (int)value; }
        /// <summary>An EntidadParametroConsultaSQL name, for entity parameters.</summary>
        public string Entidad { get => _entidad; set => Set(ref _entidad, value); }
        /// <summary>
        /// Set returns whether the value changed, so ValorDefectoObj is raised only on a real
        /// change.
        /// </summary>
        public string ValorDefecto { get => _valorDefecto; set { if (Set(ref _valorDefecto, value)) OnPropertyChanged(nameof(ValorDefectoObj)); } }
        public bool IsNulleable { get; set; }
        public int Orden { get => _orden; set => Set(ref _orden, value); }
        public string Dato4 { get => _dato4; set => Set(ref _dato4, value); }
        public ConsultaSQL ConsultaSQL { get => Ref<ConsultaSQL>(); set => Ref(value); }
        /// <summary>What an entity default shows (not stored).</summary>
        public string ValorDefectoToShow { get; set; }

        /// <summary>ValorDefecto read and written as a value of the parameter's type.</summary>
        public object ValorDefectoObj
        {
            // Blank or whitespace gives null; otherwise the text is parsed for Tipo, and a failed
            // parse also gives null instead of throwing. Numbers use NumberStyles.Any in the
            // current culture, so under a culture with comma decimals, "1.234,5" as Decimal gives
            // 1234.5. Bool uses bool.TryParse, which accepts only True or False in any case and
            // ignores culture. Other types return the string unchanged.
            get
            {
                var v = ValorDefecto;
                if (string.IsNullOrWhiteSpace(v)) return null;
                var c = CultureInfo.CurrentCulture; // typed by the user
                switch (Tipo)
                {
                    case TipoParametroConsultaSQL.Int: return int.TryParse(v, NumberStyles.Any, c, out var i) ? (object)i : null;
                    case TipoParametroConsultaSQL.Long: return long.TryParse(v, NumberStyles.Any, c, out var l) ? (object)l : null;
                    case TipoParametroConsultaSQL.Decimal: return decimal.TryParse(v, NumberStyles.Any, c, out var d) ? (object)d : null;
                    case TipoParametroConsultaSQL.Bool: return bool.TryParse(v, out var b) ? (object)b : null;
                    case TipoParametroConsultaSQL.Fecha:
                    case TipoParametroConsultaSQL.FechaHora: return DateTime.TryParse(v, c, DateTimeStyles.None, out var f) ? (object)f : null;
                    default: return v;
                }
            }
            // Writes with the current culture, so the getter parses the text back the same way.
            // Assigning 1234.5m under a comma-decimal culture stores "1234,5"; assigning null
            // clears the default.
            set => ValorDefecto = value == null ? null : Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    public partial class ConsultaSQLView : NombreEntity
    {
        public TipoViewConsultaSQL TipoView { get; set; }
    }
}
