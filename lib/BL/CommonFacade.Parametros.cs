using System.Collections.Generic;
using System.Data;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using Npgsql;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The parameters with these codes (all of them for none) with their list values and instances.</summary>
        public List<Parametro> GetParametros(QueryHelper qh, params string[] codigos)
        {
            var list = Run(qh, q => Store.GetAll<Parametro>(q, true, false, null,
                codigos == null || codigos.Length == 0 ? null : "\"Codigo\" = ANY(@p0)", new object[] { codigos }));
            // Each value knows its parameter, so list values (GetLOV) resolve.
            foreach (var p in list)
                foreach (var i in p.Instanciaciones.Where(x => x.Parametro == null)) i.Parametro = p;
            return list;
        }

        public ParametroInst GetValorParametro(ISTEntity entidad, string codigo, bool heredar = true)
            => GetValorParametro(entidad, codigo, heredar, (QueryHelper)null);

        // Read on its own connection: re-reading through the screen's helper would overwrite the
        // values the screen holds unsaved.
        public ParametroInst GetValorParametro(ISTEntity entidad, string codigo, bool heredar, QueryHelper qh)
            => GetValorParametro(entidad, codigo, heredar, GetParametros(null, codigo));

        /// <summary>
        /// The value of the parameter on the entity's level; with heredar, the nearest value set on
        /// it or on a level above (branch, company, commercial group). Null when none is set or the
        /// parameter is not in the list.
        /// </summary>
        public ParametroInst GetValorParametro(ISTEntity entidad, string codigo, bool heredar, List<Parametro> parametros)
        {
            var p = parametros?.FirstOrDefault(x => x.Codigo == codigo);
            return p == null ? null : GetValorParametro(p, entidad, heredar);
        }

        public ParametroInst GetValorParametro(Parametro param, ISTEntity entidad, bool heredar)
        {
            if (entidad == null) return null;
            (Entidad, long)? nivel = (entidad.EstructuraToEntidad(), entidad.ID);
            var padre = entidad.ParentEstructura() ?? (entidad.ID != 0 ? ParentNivel(nivel.Value) : null);
            while (nivel != null)
            {
                var inst = param.Instanciaciones.FirstOrDefault(x => x.Entidad == nivel.Value.Item1 && x.IDEntidadSistema == nivel.Value.Item2);
                if (inst != null || !heredar) return inst;
                nivel = padre;
                padre = nivel == null ? null : ParentNivel(nivel.Value);
            }
            return null;
        }

        // The level above a stored level, read from its table's key column.
        static (Entidad, long)? ParentNivel((Entidad, long) nivel)
        {
            string tabla, columna;
            switch (nivel.Item1)
            {
                case Entidad.Empresa: tabla = "Empresa"; columna = "IDGrupoComercial"; break;
                case Entidad.Sucursal: tabla = "Sucursal"; columna = "IDEmpresa"; break;
                case Entidad.POS: tabla = "POS"; columna = "IDSucursal"; break;
                default: return null;
            }
            var id = Run(null, q => Store.Scalar(q, "SELECT " + Store.Q(columna) + " FROM " + Store.Q(tabla) + " WHERE " + Store.Q("ID" + tabla) + " = @p0", nivel.Item2));
            if (id == null || id is System.DBNull) return null;
            return (nivel.Item1 == Entidad.Empresa ? Entidad.GrupoComercial : nivel.Item1 == Entidad.Sucursal ? Entidad.Empresa : Entidad.Sucursal, (long)id);
        }

        /// <summary>Runs a stored query with the given values for its parameters, stored as {name} (or written @name); a parameter that may not be null must have one.</summary>
        public DataTable ExecuteConsulta(ConsultaSQL consulta, Dictionary<string, object> valores)
        {
            var falta = consulta.Parametros.FirstOrDefault(p => !p.IsNulleable && (valores == null || !valores.TryGetValue(p.Nombre, out var v) || v == null));
            if (falta != null)
                throw new BusinessException("Falta un valor válido para el parámetro " + falta.Nombre + ".", ExceptionType.BusinessRulesViolatedException);
            return Run(null, q =>
            {
                if (valores == null || valores.Count == 0) return Store.Table(q, consulta.Query);
                var dt = new DataTable();
                using (var cmd = new NpgsqlCommand(System.Text.RegularExpressions.Regex.Replace(consulta.Query, @"\{(\w+)\}", "@$1"), q.Connection, q.Transaction))
                {
                    foreach (var v in valores) cmd.Parameters.AddWithValue(v.Key, v.Value ?? System.DBNull.Value);
                    using (var r = cmd.ExecuteReader()) dt.Load(r);
                }
                return dt;
            });
        }
    }
}
