using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        public T GetObjectByID<T>(long id, QueryHelper QueryHelper) where T : EntityBase => GetObjectByID<T>(id, QueryHelper, false);

        /// <summary>
        /// Users by user name (code, exact, any case) and employee name / number; without allRecords
        /// the users of deleted employees are left out.
        /// </summary>
        public List<UsuarioSelectionData> GetUsuariosByFilters(string nombre = null, string code = null, string nombreEmpleado = null,
            int? numeroEmpleado = null, bool allRecords = false, QueryHelper queryHelper = null)
        {
            return GetAllEmptyObject<Usuario>(queryHelper, false, x => x.Empleado)
                .Where(u => string.IsNullOrWhiteSpace(code) || string.Equals(u.NombreUsuario, code.Trim(), StringComparison.OrdinalIgnoreCase))
                .Where(u => string.IsNullOrWhiteSpace(nombre) || (u.NombreUsuario ?? "").IndexOf(nombre.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                .Where(u => string.IsNullOrWhiteSpace(nombreEmpleado) || (u.Empleado?.Nombre ?? "").IndexOf(nombreEmpleado.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                .Where(u => numeroEmpleado == null || u.Empleado?.NumeroEmpleado == numeroEmpleado)
                .Where(u => allRecords || u.Empleado == null || u.Empleado.EmpleadoHabilitado)
                .OrderBy(u => u.NombreUsuario)
                .Select(u => (UsuarioSelectionData)new UsuarioSelectionData().CreateSelectionDataFromEntity(u)).ToList();
        }
    }
}

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        #region Permisos de seguridad

        /// <summary>The permission level of a node of the structure.</summary>
        public static Entidad EstructuraToEntidad(ISTEntity e)
        {
            if (e is GrupoComercial) return Entidad.GrupoComercial;
            if (e is Empresa) return Entidad.Empresa;
            if (e is Sucursal) return Entidad.Sucursal;
            if (e is Deposito) return Entidad.Deposito;
            throw new ErrorDeProgramacionException("No es un nivel de permisos: " + e);
        }

        static bool En(PermisoSeguridad p, Entidad entidad, long? id) => id.HasValue && p.Entidad == entidad && p.IDEntidad == id.Value;

        /// <summary>The permissions given on exactly this node.</summary>
        public static List<PermisoSeguridad> GetPermisosEntidad(ISTEntity e, List<PermisoSeguridad> permisos)
            => permisos.Where(p => En(p, EstructuraToEntidad(e), e.ID)).ToList();

        /// <summary>The permissions given on the nodes above this one (company, commercial group).</summary>
        public static List<PermisoSeguridad> GetPermisosHeredadosEntidad(ISTEntity e, List<PermisoSeguridad> permisos)
        {
            var superiores = new List<(Entidad, long?)>();
            if (e is Deposito d) superiores.Add((Entidad.Sucursal, d.IDSucursal));
            var suc = (e as Sucursal)?.IDEmpresa ?? (e as Deposito)?.Sucursal?.IDEmpresa;
            if (suc.HasValue) superiores.Add((Entidad.Empresa, suc));
            if (!(e is GrupoComercial)) superiores.Add((Entidad.GrupoComercial, null));
            return permisos.Where(p => superiores.Any(s => s.Item2 == null ? p.Entidad == s.Item1 : En(p, s.Item1, s.Item2))).ToList();
        }

        /// <summary>The functions the roles of these permissions grant on the node (its own and inherited ones).</summary>
        public static List<Funcion> GetFunciones(List<PermisoSeguridad> permisos, ISTEntity e)
            => GetPermisosEntidad(e, permisos).Concat(GetPermisosHeredadosEntidad(e, permisos))
                .Where(p => p.Rol != null).SelectMany(p => p.Rol.Funciones).Distinct().OrderBy(f => f.Nombre).ToList();

        /// <summary>Deletes the removed permissions and inserts the new ones, in one transaction.</summary>
        public void SavePermisosSeguridad(List<long> idsEliminados, List<PermisoSeguridad> nuevos)
        {
            Run(null, q => Store.InTransaction(q, () =>
            {
                if (idsEliminados?.Count > 0)
                    Store.Execute(q, "DELETE FROM \"PermisoSeguridad\" WHERE \"IDPermisoSeguridad\" = ANY(@p0)", idsEliminados.ToArray());
                foreach (var p in nuevos)
                {
                    if (p.IDUsuario == null || p.IDRol == null)
                        throw new BusinessException("Falta el usuario o el rol del permiso.", ExceptionType.BusinessRulesViolatedException);
                    SaveObject(p, q);
                }
            }));
        }

        #endregion

        #region Depósitos

        /// <summary>The deposit with this code, else (no code) with this name; null when none.</summary>
        public Deposito GetDeposito(string codigo = null, string nombre = null, QueryHelper queryHelper = null)
        {
            if (codigo == null && nombre == null) return null;
            return codigo != null
                ? Filter<Deposito>(queryHelper, true, "upper(\"Codigo\") = upper(@p0)", codigo.Trim()).FirstOrDefault()
                : Filter<Deposito>(queryHelper, true, "upper(\"Nombre\") = upper(@p0)", nombre.Trim()).FirstOrDefault();
        }

        /// <summary>Deposits whose name and code contain the given texts, of the branch when given.</summary>
        public List<DepositoSelectionData> SearchDepositosByFields(string nombre, string codigo, EntityID<Sucursal> idSucursal, QueryHelper qh = null)
        {
            var args = new List<object> { "%" + (nombre ?? "").Trim() + "%", "%" + (codigo ?? "").Trim() + "%" };
            var where = "coalesce(\"Nombre\", '') ILIKE @p0 AND coalesce(\"Codigo\", '') ILIKE @p1";
            if (idSucursal != null)
            {
                args.Add(idSucursal.ID);
                where += " AND \"IDSucursal\" = @p2";
            }
            return Run(qh, q => Store.GetAll<Deposito>(q, false, false, new System.Linq.Expressions.Expression<Func<Deposito, object>>[] { x => x.Sucursal }, where, args.ToArray()))
                .OrderBy(x => x.Codigo)
                .Select(d => new DepositoSelectionData
                {
                    ID = d.ID, Codigo = d.Codigo, Nombre = d.Nombre, Sucursal = d.Sucursal?.Nombre,
                    EsLogico = d.EsLogico, HabilitadoOMS = d.HabilitadoOMS, EnvioWeb = d.EnvioWeb
                }).ToList();
        }

        /// <summary>Saves the deposit with its aisles, racks, shelves and locations.</summary>
        public void SaveDeposito(Deposito e)
        {
            if (string.IsNullOrWhiteSpace(e.Codigo) || string.IsNullOrWhiteSpace(e.Nombre))
                throw new BusinessException("El depósito debe tener código y nombre.", ExceptionType.BusinessRulesViolatedException);
            Run(null, q => Store.InTransaction(q, () =>
            {
                // A new default location points back at the deposit: store the deposit first.
                var def = e.UbicacionDefault;
                if (def != null && def.ID == 0)
                {
                    e.UbicacionDefault = null;
                    Store.Save(q, e);
                    e.UbicacionDefault = def;
                }
                Store.Save(q, e);
            }));
        }

        /// <summary>Adds to the deposit an aisle with its racks on each side, each with its shelves and a location per shelf.</summary>
        public static DepositoPasillo NewPasillo(Deposito deposito, string nombre, int orden, int cantEstanteriasDer, int cantEstanteriasIzq, int cantEstantes)
        {
            var pasillo = new DepositoPasillo { Nombre = nombre, Orden = orden, Activo = true, Deposito = deposito };
            foreach (var (lado, cant) in new[] { (Lado.Derecha, cantEstanteriasDer), (Lado.Izquierda, cantEstanteriasIzq) })
                for (int i = 0; i < cant; i++)
                {
                    var estanteria = AddEstanteria(deposito, pasillo, lado, pasillo.Estanterias.Count + 1);
                    for (int j = 1; j <= cantEstantes; j++) AddUbicacion(deposito, AddEstante(deposito, pasillo, estanteria, j));
                }
            return pasillo;
        }

        /// <summary>A new rack on a side of the aisle.</summary>
        public static DepositoEstanteria AddEstanteria(Deposito deposito, DepositoPasillo pasillo, Lado lado, int orden)
        {
            if (pasillo == null) throw new BusinessException(string.Format(Commons.Properties.Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(nameof(DepositoPasillo))));
            return new DepositoEstanteria { Nombre = pasillo.Nombre + " " + (lado == Lado.Derecha ? "D" : "I") + orden, Orden = orden, Lado = lado, Pasillo = pasillo };
        }

        /// <summary>A new shelf on the rack.</summary>
        public static DepositoEstante AddEstante(Deposito deposito, DepositoPasillo pasillo, DepositoEstanteria estanteria, int orden)
        {
            if (estanteria == null) throw new BusinessException(string.Format(Commons.Properties.Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(nameof(DepositoEstanteria))));
            return new DepositoEstante { Nombre = estanteria.Nombre + "-" + orden, Orden = orden, Estanteria = estanteria };
        }

        static DepositoUbicacion AddUbicacion(Deposito deposito, DepositoEstante estante) => new DepositoUbicacion
        {
            CodigoBarras = estante.Nombre, Deposito = deposito, Pasillo = estante.Estanteria.Pasillo, Estanteria = estante.Estanteria, Estante = estante
        };

        #endregion

        #region Sucursales

        /// <summary>Saves the branches (their own columns), in one transaction.</summary>
        public void SaveSucursalList(List<Sucursal> sucursales)
            => Run(null, q => Store.InTransaction(q, () => sucursales.ForEach(s => SaveObject(s, q))));

        /// <summary>Saves the monthly and period targets of the branches; targets are not negative.</summary>
        public void SaveObjetivosSucursal(List<ObjetivoSucursal> mensuales, List<ObjetivoSucursal> periodos)
        {
            var todos = mensuales.Concat(periodos).ToList();
            if (todos.Any(o => o.ObjetivoMonto < 0 || o.ObjetivoUnidades < 0 || o.GetFK("IDSucursal") == null))
                throw new BusinessException("Los objetivos deben tener sucursal y no ser negativos.", ExceptionType.BusinessRulesViolatedException);
            Run(null, q => Store.InTransaction(q, () => todos.ForEach(o => SaveObject(o, q))));
        }

        #endregion

        #region Empleados

        /// <summary>Saves the employees with their users (discount caps, limits), in one transaction.</summary>
        public void SaveEmpleadoList(List<Empleado> empleados)
        {
            Run(null, q => Store.InTransaction(q, () =>
            {
                foreach (var e in empleados)
                {
                    if (e.User != null) SaveObject(e.User, q);
                    SaveObject(e, q);
                }
            }));
        }

        #endregion

        #region Cambios de tipo de empleado

        /// <summary>Saves the changes of employee type; each needs two different types and a positive number of days.</summary>
        public void SaveCambioTipoEmpleado(List<CambioTipoEmpleado> cambios)
        {
            foreach (var c in cambios)
                if (c.IDTipoEmpleadoDesde == null || c.IDTipoEmpleadoDesde == c.IDTipoEmpleadoHasta || c.DiasCambio <= 0 || (c.TipoSucursal && c.IDSucursal == null))
                    throw new BusinessException("El cambio de tipo de empleado no es válido.", ExceptionType.BusinessRulesViolatedException);
            Run(null, q => Store.InTransaction(q, () => cambios.ForEach(c => SaveObject(c, q))));
        }

        public void DeleteCambioTipoEmpleado(long id)
            => Run(null, q => Store.Execute(q, "DELETE FROM \"CambioTipoEmpleado\" WHERE \"IDCambioTipoEmpleado\" = @p0", id));

        /// <summary>The changes of employee type, with their types and branch (all branches when none).</summary>
        public List<CambioTipoEmpleadoSelectionData> GetCambiosTipoEmpleado(QueryHelper qh = null)
            => GetAllObject<CambioTipoEmpleado>(qh)
                .OrderBy(c => c.TipoEmpleadoDesde?.Nombre).ThenBy(c => c.Sucursal?.Nombre)
                .Select(c => new CambioTipoEmpleadoSelectionData
                {
                    ID = c.ID, Nombre = c.TipoEmpleadoDesde?.Nombre + " > " + c.TipoEmpleadoHasta?.Nombre,
                    TipoEmpleadoDesde = c.TipoEmpleadoDesde?.Nombre, TipoEmpleadoHasta = c.TipoEmpleadoHasta?.Nombre,
                    Sucursal = c.Sucursal?.Nombre, DiasCambio = c.DiasCambio
                }).ToList();

        #endregion

        #region Tipos de documento

        /// <summary>Saves the document type with its authorized roles; code and name are required and the code is unique.</summary>
        public void SaveTipoDocumento(TipoDocumento e)
        {
            if (string.IsNullOrWhiteSpace(e.Codigo) || string.IsNullOrWhiteSpace(e.Nombre))
                throw new BusinessException(string.Format(Commons.Properties.Messages.Validation_Empty, Commons.Properties.EntitiesFields.Property_Codigo),
                    ExceptionType.BusinessRulesViolatedException);
            if (Filter<TipoDocumento>(null, false, "upper(\"Codigo\") = upper(@p0) AND \"IDTipoDocumento\" <> @p1", e.Codigo.Trim(), e.ID).Any())
                throw new BusinessException("Ya existe un tipo de documento con el código " + e.Codigo + ".", ExceptionType.BusinessRulesViolatedException);
            SaveObject(e);
        }

        #endregion

        #region Variables de negocio

        /// <summary>Every value (company and start date) of the variable with this name.</summary>
        public List<VariableNegocio> GetValoresVariablesNegocio(string nombre, QueryHelper qh = null)
            => Run(qh, q => Store.GetAll<VariableNegocio>(q, false, true, new System.Linq.Expressions.Expression<Func<VariableNegocio, object>>[] { x => x.Empresa },
                "\"Nombre\" = @p0", nombre ?? "")).OrderBy(x => x.GetFK("IDEmpresa")).ThenBy(x => x.ValidoDesde).ToList();

        /// <summary>Saves the values of a variable and deletes the removed ones.</summary>
        public void SaveValoresVariableNegocio(List<VariableNegocio> valores, List<VariableNegocio> eliminados)
        {
            Run(null, q => Store.InTransaction(q, () =>
            {
                foreach (var v in eliminados.Where(x => x.ID != 0)) DeleteObject(v, q);
                foreach (var v in valores)
                {
                    if (string.IsNullOrWhiteSpace(v.Nombre) || v.GetFK("IDEmpresa") == null)
                        throw new BusinessException("La variable debe tener nombre y empresa.", ExceptionType.BusinessRulesViolatedException);
                    SaveObject(v, q);
                }
            }));
        }

        /// <summary>Deletes every value of the variable.</summary>
        public void DeleteVariableNegocio(string nombre)
            => Run(null, q => Store.Execute(q, "DELETE FROM \"VariableNegocio\" WHERE \"Nombre\" = @p0", nombre));

        #endregion
    }
}
