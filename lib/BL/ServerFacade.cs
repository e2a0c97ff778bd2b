/*
 * Holds a signed-in session's user, company, branch and commercial group, and serves the screens'
 * reads and saves for that session. The constructor checks the credentials and reloads the chosen
 * company and branch with one helper; the permission query then filters by those levels. Most
 * maintenance members pass the entity straight to the inherited SaveObject, DeleteObject or
 * GetAllObject. The others build parameterized SQL or assemble trees in memory.
 */
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL;
using IPoint.Common.BL.Model;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    /// <summary>The facade of a signed-in user, on a company and branch or on the commercial group.</summary>
    public partial class ServerFacade : CommonFacade
    {
        /// <summary>
        /// Set only by the constructor; a failed login throws before the object exists, so later
        /// members use CallerUser without a null check.
        /// </summary>
        public Usuario CallerUser { get; private set; }
        public Sucursal Sucursal { get; private set; }
        public GrupoComercial GrupoComercial { get; private set; }

        /// <summary>Signs the user in; a null company means the whole commercial group.</summary>
        public ServerFacade(string usuario, string password, Empresa empresa, Sucursal sucursal, bool registrarLogin, long? idPOS)
        {
            // One helper serves all the lookups and is disposed before the login is logged.
            using (var qh = new QueryHelper())
            {
                // Wrong credentials end construction with a business-rules exception.
                CallerUser = FindUsuario(usuario, password, qh)
                    ?? throw new BusinessException(Messages.Login_UsuarioInvalido, ExceptionType.BusinessRulesViolatedException);
                // The passed company and branch are used only for their IDs; the stored rows
                // replace them.
                Empresa = empresa == null ? null : GetObjectByID<Empresa>(empresa.ID, qh);
                Sucursal = sucursal == null ? null : GetObjectByID<Sucursal>(sucursal.ID, qh);
                // Without a company the session is on the commercial group, taken as the first one
                // read.
                GrupoComercial = Empresa?.GrupoComercial ?? GetAllEmptyObject<GrupoComercial>(qh).FirstOrDefault();
            }
            // Logged only after every lookup succeeds, so a failed sign-in records no login.
            if (registrarLogin) LogHelper.LogLogin(CallerUser.IDUsuario, CallerUser.NombreUsuario);
        }

        /// <summary>
        /// Static, so it needs no session; it returns the first group read, or null when none
        /// exists.
        /// </summary>
        public static GrupoComercial GetGrupoComercial() => Filter<GrupoComercial>(null, false, null).FirstOrDefault();

        public Usuario GetUsuario(string username, string password) => FindUsuario(username, password);

        /// <summary>
        /// The functions the user's roles grant on the session's level and the levels above it
        /// (commercial group, company, branch).
        /// </summary>
        public List<PermisoFuncionUsuario> GetAllPermisosUsuario()
        {
            // Levels are collected from the top down; each one present adds one OR'd condition.
            var niveles = new List<(Entidad, long)>();
            if (GrupoComercial != null) niveles.Add((Entidad.GrupoComercial, GrupoComercial.ID));
            if (Empresa != null) niveles.Add((Entidad.Empresa, Empresa.ID));
            if (Sucursal != null) niveles.Add((Entidad.Sucursal, Sucursal.ID));
            // With no level the OR group would be empty and the SQL invalid, so the method answers
            // an empty list without a query.
            if (niveles.Count == 0) return new List<PermisoFuncionUsuario>();
            // @p0 is the user; each level then adds two parameters, its entity kind as an integer
            // and its ID.
            var args = new List<object> { CallerUser.ID };
            var nivelSql = niveles.Select(n =>
            {
                args.Add((int)n.Item1);
                args.Add(n.Item2);
                // After the two adds, Count-2 and Count-1 index them: with group and company, the
                // text is (... @p1 ... @p2) OR (... @p3 ... @p4).
                return "(p.\"Entidad\" = @p" + (args.Count - 2) + " AND p.\"IDEntidad\" = @p" + (args.Count - 1) + ")";
            }).ToList();
            // DISTINCT keeps a function once when several roles or levels grant it.
            var sql = "SELECT DISTINCT f.\"IDFuncion\", f.\"Nombre\" FROM \"PermisoSeguridad\" p " +
                      "JOIN \"RolFuncion\" rf ON rf.\"IDRol\" = p.\"IDRol\" JOIN \"Funcion\" f ON f.\"IDFuncion\" = rf.\"IDFuncion\" " +
                      "WHERE p.\"IDUsuario\" = @p0 AND (" + string.Join(" OR ", nivelSql) + ") ORDER BY f.\"Nombre\"";
            return Run(null, q => Store.Rows(q, sql, args.ToArray()))
                .Select(r => new PermisoFuncionUsuario { IDFuncion = (long)r["IDFuncion"], NombreFuncion = (string)r["Nombre"] }).ToList();
        }

        #region Maintenance screens

        /// <summary>
        /// Sorted in memory, by Orden and then by Codigo among sizes with the same order.
        /// </summary>
        public List<Talle> GetAllTalles(bool startTracking, QueryHelper qh = null)
            => GetAllObject<Talle>(qh, startTracking).OrderBy(x => x.Orden).ThenBy(x => x.Codigo).ToList();
        public void SaveTalle(Talle e) => SaveObject(e);
        public void DeleteTalle(Talle e) => DeleteObject(e);

        public void SaveTalleriaProducto(TalleriaProducto e) => SaveObject(e);
        public void DeleteTalleriaProducto(TalleriaProducto e) => DeleteObject(e);

        public void SaveCanalVenta(CanalVenta e) => SaveObject(e);

        public List<Banco> GetBancos(bool startTracking, QueryHelper qh = null)
            => GetAllObject<Banco>(qh, startTracking).OrderBy(x => x.Nombre).ToList();

        public List<TipoMovimientoCaja> GetAllTipoMovimientoCaja(bool startTracking, QueryHelper qh = null)
            => GetAllObject<TipoMovimientoCaja>(qh, startTracking).OrderBy(x => x.Codigo).ToList();
        public void SaveTipoMovimientoCaja(TipoMovimientoCaja e) => SaveObject(e);

        public void SaveTipoMovimientoStock(TipoMovimientoStock e) => SaveObject(e);
        public void DeleteTipoMovimientoStock(TipoMovimientoStock e) => DeleteObject(e);

        /// <summary>Payment methods with their company settings (company and currency loaded).</summary>
        public List<TipoMedioPago> GetAllTiposMedioPago(QueryHelper qh)
            => GetAllObject<TipoMedioPago>(qh, true, x => x.TiposMediosPagoEmpresa[0].Empresa, x => x.TiposMediosPagoEmpresa[0].Moneda);
        public void SaveTipoMedioPago(TipoMedioPago e) => SaveObject(e);

        /// <summary>Whether a cash movement of the company's branches used this payment method and currency.</summary>
        public bool TipoMPagoHasMovCaja(TipoMedioPagoEmpresa e)
        {
            // A setting not yet saved answers false without a query.
            if (e.ID == 0) return false;
            // EXISTS stops at the first match; the join to Sucursal limits the movements to
            // branches of the setting's company.
            return Run(null, q => (bool)Store.Scalar(q,
                "SELECT EXISTS (SELECT 1 FROM \"MovimientoCaja\" m JOIN \"Sucursal\" s ON s.\"IDSucursal\" = m.\"IDSucursal\" " +
                "WHERE m.\"IDTipoMedioPago\" = @p0 AND m.\"IDMoneda\" = @p1 AND s.\"IDEmpresa\" = @p2)",
                e.GetFK("IDTipoMedioPago"), e.GetFK("IDMoneda"), e.GetFK("IDEmpresa")));
        }

        public void DeleteTipoMPEmpresa(TipoMedioPagoEmpresa e) => DeleteObject(e);

        /// <summary>Price lists whose code starts with (or, exacto, equals) codigo and whose name contains nombre.</summary>
        public List<ListaPrecioSelectionData> GetListasPreciosByFilters(string codigo, string nombre, bool exacto = false, QueryHelper qh = null)
        {
            // Each condition's parameter number is the index of the arg just added, so with both
            // filters codigo is @p0 and nombre is @p1.
            var conds = new List<string>();
            var args = new List<object>();
            if (!string.IsNullOrWhiteSpace(codigo))
            {
                // A codigo of " AB" becomes "AB%" for a case-insensitive prefix match, or "AB" for
                // an exact, case-sensitive one.
                args.Add(exacto ? codigo.Trim() : codigo.Trim() + "%");
                conds.Add((exacto ? "\"Codigo\" = @p" : "\"Codigo\" ILIKE @p") + (args.Count - 1));
            }
            if (!string.IsNullOrWhiteSpace(nombre))
            {
                // The name is wrapped in % so it matches anywhere in the name, case-insensitively.
                args.Add("%" + nombre.Trim() + "%");
                conds.Add("\"Nombre\" ILIKE @p" + (args.Count - 1));
            }
            // Only ID, code and name leave the method.
            return Filter<ListaPrecio>(qh, false, conds.Count == 0 ? null : string.Join(" AND ", conds), args.ToArray())
                .OrderBy(x => x.Codigo)
                .Select(x => new ListaPrecioSelectionData { ID = x.ID, Codigo = x.Codigo, Nombre = x.Nombre }).ToList();
        }

        /// <summary>The function groups with no parent; each holds its child groups and functions in Hijos.</summary>
        public List<FuncionAgrupador> GetAllFuncionAgrupadorRoot(QueryHelper qh)
        {
            return Run(qh, q =>
            {
                // Sorting here fixes the order of every Hijos list built below.
                var grupos = GetAllEmptyObject<FuncionAgrupador>(q).OrderBy(x => x.Orden).ThenBy(x => x.Descripcion).ToList();
                var porId = grupos.ToDictionary(x => x.ID);
                // Hijos is emptied first, so objects that already hold children don't get them
                // twice.
                grupos.ForEach(x => x.Hijos.Clear());
                // A group whose parent ID isn't among those read keeps Padre null and is returned
                // as a root.
                foreach (var g in grupos)
                    if (g.GetFK("IDPadre") is long padre && porId.TryGetValue(padre, out var p))
                    {
                        g.Padre = p;
                        p.Hijos.Add(g);
                    }
                // Functions are added after all the groups, so in each Hijos the child groups come
                // before the functions; a function whose group wasn't read is left out.
                foreach (var f in GetAllEmptyObject<Funcion>(q).OrderBy(x => x.Descripcion))
                    if (f.GetFK("IDFuncionAgrupador") is long grupo && porId.TryGetValue(grupo, out var g))
                    {
                        f.FuncionAgrupador = g;
                        g.Hijos.Add(f);
                    }
                return grupos.Where(x => x.Padre == null).ToList();
            });
        }

        public void SaveRol(Rol e) => SaveObject(e);

        /// <summary>Saves the company with its address (a new address is inserted with it).</summary>
        public void SaveEmpresa(Empresa e)
        {
            // Both saves share one transaction: if the company's save fails, the address change is
            // rolled back too.
            Run(null, q => Store.InTransaction(q, () =>
            {
                // Only an address that is already stored is saved here; the company's own save
                // follows.
                if (e.Direccion != null && e.Direccion.ID != 0) SaveObject(e.Direccion, q);
                SaveObject(e, q);
            }));
        }

        public void SaveArea(Area e) => SaveObject(e);
        public void SaveCalidad(Calidad e) => SaveObject(e);
        public void SaveCategoriaClienteRetail(CategoriaClienteRetail e) => SaveObject(e);
        public void SaveConsultaSQL(ConsultaSQL e) => SaveObject(e);
        public void SaveCotizacionIntercancaria(CotizacionInterbancaria e) => SaveObject(e);
        public void SaveCuentaContable(CuentaContable e) => SaveObject(e);
        public void DeleteCuentaContable(CuentaContable e) => DeleteObject(e);
        public void SaveFallaMercaderia(FallaMercaderia e) => SaveObject(e);
        public void SaveGrupoSucursales(GrupoSucursales e) => SaveObject(e);
        public void SaveIdentificacionTarjetaBanco(IdentificacionTarjetaBanco e) => SaveObject(e);
        public void SaveImpuesto(Impuesto e) => SaveObject(e);
        public void SaveLugarExhibicion(LugarExhibicion e) => SaveObject(e);
        public void SaveMoneda(Moneda e) => SaveObject(e);
        public void SaveMotivoReimpresionDocumento(MotivoReimpresionDocumento e) => SaveObject(e);
        public void SaveSistemaExterno(SistemaExterno e) => SaveObject(e);
        public void SaveTarjetaFidelizacion(TarjetaFidelizacion e) => SaveObject(e);
        public void SaveTemporada(Temporada e) => SaveObject(e);
        public void SaveTerminoPago(TerminoPago e) => SaveObject(e);
        public void SaveTipoAsuntoCliente(TipoAsuntoCliente e) => SaveObject(e);
        public void SaveTipoEmpleado(TipoEmpleado e) => SaveObject(e);
        public void SaveTipoFalla(TipoFalla e) => SaveObject(e);
        public void SaveTipoProducto(TipoProducto e) => SaveObject(e);
        public void SaveUnidad(Unidad e) => SaveObject(e);
        public void SaveUnidadGestion(UnidadGestion e) => SaveObject(e);
        public void DeleteUnidadGestion(UnidadGestion e) => DeleteObject(e);
        public void SaveZona(Zona e) => SaveObject(e);

        #endregion
    }
}
