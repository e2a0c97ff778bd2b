/*
 * Product lookups and searches, built mostly as SQL condition strings with positional @pN
 * parameters. CondicionesProducto turns a ProductoFilterParam into conditions on a Producto alias
 * p. It appends each value to a shared args list, so a value's index in that list is its
 * placeholder number. GetSKUsEmpresaByFilter and GetProductosByFilter add their own conditions to
 * the same list and wrap them all in one EXISTS subquery tied to the outer table's row.
 * GetProductosEmpresaByFilter reuses GetProductosByFilter, flattens its company rows and fills
 * their clearance flags with a second query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The company whose products the searches show; null = every company.</summary>
        protected virtual long? EmpresaSesion => null;

        /// <summary>Defects whose description contains the text (all for an empty one), with their type.</summary>
        public List<FallaMercaderiaSelectionData> GetFallasByFilters(string falla)
            => GetAllObject<FallaMercaderia>()
                .Where(x => Contiene(x.Falla, falla))
                .OrderBy(x => x.Falla)
                .Select(x => new FallaMercaderiaSelectionData { ID = x.ID, Codigo = x.Codigo, Falla = x.Falla, Tipo = x.TipoFalla?.Nombre }).ToList();

        /// <summary>Size sets whose name and code contain the texts (an empty text matches all), with their sizes.</summary>
        public List<TalleriaSelectionData> GetTalleriasByFilters(string nombre, string codigo)
            => GetAllObject<TalleriaProducto>()
                .Where(x => Contiene(x.Nombre, nombre) && Contiene(x.Codigo, codigo))
                .OrderBy(x => x.Nombre)
                .Select(x => new TalleriaSelectionData { ID = x.ID, Codigo = x.Codigo, Nombre = x.Nombre, Talles = x.Talles.OrderBy(t => t.Orden).ToList() }).ToList();

        /// <summary>
        /// Case-insensitive substring test for the in-memory searches above. A null or blank filter
        /// matches everything, a null text counts as empty, and only the filter is trimmed.
        /// Example: Contiene("Rotura de costura", " costura ") is true, while Contiene(null, "x")
        /// is false.
        /// </summary>
        static bool Contiene(string texto, string filtro)
            => string.IsNullOrWhiteSpace(filtro) || (texto ?? "").ToUpper().Contains(filtro.Trim().ToUpper());

        /// <summary>The T whose Codigo is the code (ignoring case and blanks), or null.</summary>
        public T GetObjectByCode<T>(string code, QueryHelper QueryHelper = null, bool startTracking = false) where T : EntityBase
        {
            // A blank code returns null before any query is run.
            if (string.IsNullOrWhiteSpace(code)) return null;
            // upper() is applied to both sides in SQL, so a stored code that differs only in case
            // still matches. Only the argument is trimmed. When several rows match, the first one
            // returned is taken.
            T e = Filter<T>(QueryHelper, true, "upper(\"Codigo\") = upper(@p0)", code.Trim()).FirstOrDefault();
            // Tracking starts only when asked and only on a found entity; the null-conditional
            // keeps a miss from throwing.
            if (startTracking) e?.StartTracking();
            return e;
        }

        /// <summary>The T with this code (any case), only its own columns plus the includes; null for none.</summary>
        public T GetEmptyObjectByCode<T>(string code, QueryHelper qh = null, bool startTracking = false, params Expression<Func<T, object>>[] includes) where T : EntityBase
        {
            if (string.IsNullOrWhiteSpace(code)) return null;
            // Unlike GetObjectByCode, this goes to Store.GetAll directly. It passes false as the
            // second argument, hands startTracking straight to the store and adds the caller's
            // includes.
            return Run(qh, q => Store.GetAll<T>(q, false, startTracking, includes, "upper(\"Codigo\") = upper(@p0)", code.Trim()).FirstOrDefault());
        }

        #region Product searches
        // Keys of the management units and all units below them.
        static long[] ConDescendientes(QueryHelper q, IEnumerable<long> ids)
            => Store.Rows(q, "WITH RECURSIVE u AS (SELECT \"IDUnidadGestion\" FROM \"UnidadGestion\" WHERE \"IDUnidadGestion\" = ANY(@p0) " +
                             "UNION SELECT c.\"IDUnidadGestion\" FROM \"UnidadGestion\" c JOIN u ON c.\"IDUnidadGestionPadre\" = u.\"IDUnidadGestion\") " +
                             "SELECT \"IDUnidadGestion\" FROM u", ids.ToArray())
                .Select(r => (long)r["IDUnidadGestion"]).ToArray();

        /// <summary>SQL condition on Producto p (and SKU s when conSKU) for the filter; values go into args.</summary>
        static List<string> CondicionesProducto(QueryHelper q, ProductoFilterParam f, List<UnidadGestion> unidades, List<object> args, bool conSKU)
        {
            // Local helper that adds a value to args and returns its placeholder, so placeholders
            // always match positions in args. If args already holds two values, the next call
            // returns @p2. The callers below append their own values to the same list after this
            // method returns.
            string P(object v) { args.Add(v); return "@p" + (args.Count - 1); }
            var c = new List<string>();
            if (f.IDProducto.HasValue) c.Add("p.\"IDProducto\" = " + P(f.IDProducto.Value));
            // An empty ID list adds no condition, the same as null.
            if (f.IDsProducto != null && f.IDsProducto.Any()) c.Add("p.\"IDProducto\" = ANY(" + P(f.IDsProducto.ToArray()) + ")");
            // Codes are trimmed and upper-cased in C# and compared with upper() of the stored
            // code, so the match ignores case; the stored value is not trimmed.
            if (f.CodigosInternoProducto != null && f.CodigosInternoProducto.Any())
                c.Add("upper(p.\"Codigo\") = ANY(" + P(f.CodigosInternoProducto.Select(x => x.Trim().ToUpper()).ToArray()) + ")");
            // Prefix match on the code, ignoring case through ILIKE. Example: "AB1" becomes
            // "AB1%", which matches AB100 and ab12 but not XAB1.
            if (!string.IsNullOrWhiteSpace(f.CodigoInterno)) c.Add("p.\"Codigo\" ILIKE " + P(f.CodigoInterno.Trim() + "%"));
            if (!string.IsNullOrWhiteSpace(f.Nombre))
            {
                // One placeholder serves both columns, so the name filter adds a single value to
                // args. The text matches anywhere in the name or in the description.
                string n = P("%" + f.Nombre.Trim() + "%");
                c.Add("(p.\"Nombre\" ILIKE " + n + " OR p.\"Descripcion\" ILIKE " + n + ")");
            }
            // The chosen management unit is widened to itself plus every unit below it. The
            // recursive query runs right away, before the main query, and its array of keys
            // becomes one parameter.
            if (f.UnidadGestion != null) c.Add("p.\"IDUnidadGestion\" = ANY(" + P(ConDescendientes(q, new[] { f.UnidadGestion.ID })) + ")");
            // A non-null list restricts to exactly those units, without their descendants. An
            // empty list gives ANY of an empty array and so matches no product, while null adds no
            // condition. When both this and UnidadGestion are given, both must hold.
            if (unidades != null) c.Add("p.\"IDUnidadGestion\" = ANY(" + P(unidades.Select(x => x.ID).ToArray()) + ")");
            if (f.TipoProducto != null) c.Add("p.\"IDTipoProducto\" = " + P(f.TipoProducto.ID));
            // With the SKU joined, the season comes from the product when TemporadaANivelProducto
            // is set and from the SKU otherwise. Without the alias s, only the product's season
            // can be tested.
            if (f.Temporada != null)
                c.Add(conSKU ? "(CASE WHEN p.\"TemporadaANivelProducto\" THEN p.\"IDTemporada\" ELSE s.\"IDTemporada\" END) = " + P(f.Temporada.ID)
                             : "p.\"IDTemporada\" = " + P(f.Temporada.ID));
            return c;
        }

        /// <summary>
        /// The SKUs of the companies (the session's only, when it has one) matching the filter, in the qualities
        /// and management units given (null = all); listAll includes inactive SKUs and products.
        /// </summary>
        public List<SKUEmpresaSelectionData> GetSKUsEmpresaByFilter(ProductoFilterParam prodNew, List<Calidad> calidades = null,
            List<UnidadGestion> unidadesGestion = null, bool listAll = false, bool incluirPrecios = false, EntityID<ListaPrecio> listaPrecio = null,
            bool withServicesData = false, EntityID<Empresa> empresa = null, QueryHelper queryHelper = null, bool incluirCategorias = false, bool incluirStock = false)
        {
            return Run(queryHelper, q =>
            {
                // A null filter acts as an empty one, so then only the company, active-state,
                // quality and unit arguments constrain the result.
                var f = prodNew ?? new ProductoFilterParam();
                var args = new List<object>();
                string P(object v) { args.Add(v); return "@p" + (args.Count - 1); }
                // conSKU is true because the subquery built below joins SKU as s, which the season
                // condition refers to.
                var c = CondicionesProducto(q, f, unidadesGestion, args, true);
                // Ties the subquery to the outer SKUEmpresa row that Store.GetAll loads. Without
                // it, EXISTS would be true for every row as soon as any SKU matched.
                c.Add("se.\"IDSKUEmpresa\" = \"SKUEmpresa\".\"IDSKUEmpresa\"");
                // An explicit company argument wins over EmpresaSesion. When both are null, no
                // company condition is added and every company's SKUs are returned.
                long? idEmpresa = empresa?.ID ?? EmpresaSesion;
                if (idEmpresa.HasValue) c.Add("pe.\"IDEmpresa\" = " + P(idEmpresa.Value));
                // Unless listAll is set, both the company SKU and its company product must be
                // active.
                if (!listAll) c.Add("se.\"Activo\" AND pe.\"Activo\"");
                if (f.Calidad != null) c.Add("se.\"IDCalidad\" = " + P(f.Calidad.ID));
                if (f.IDsSKUEmpresa != null && f.IDsSKUEmpresa.Any()) c.Add("se.\"IDSKUEmpresa\" = ANY(" + P(f.IDsSKUEmpresa.ToArray()) + ")");
                // A category value filters the SKUs that have it (on the SKU or, failing that, on the product).
                foreach (var v in f.Filters)
                {
                    // Each selected category value gets its own parameter and its own condition.
                    // Several values must therefore all be present, each on the SKU itself or on
                    // its product.
                    string pv = P(v.ID);
                    c.Add("(EXISTS (SELECT 1 FROM \"SKUValorCategoria\" sv WHERE sv.\"IDSKU\" = s.\"IDSKU\" AND sv.\"IDValorCategoria\" = " + pv +
                          ") OR EXISTS (SELECT 1 FROM \"ProductoValorCategoria\" pv WHERE pv.\"IDProducto\" = p.\"IDProducto\" AND pv.\"IDValorCategoria\" = " + pv + "))");
                }
                // f.Calidad and calidades can both apply; they are combined with AND.
                if (calidades != null) c.Add("se.\"IDCalidad\" = ANY(" + P(calidades.Select(x => x.ID).ToArray()) + ")");
                // Bar codes are trimmed and upper-cased on both sides, so this match ignores case
                // and surrounding blanks.
                if (f.CodigosBarras != null && f.CodigosBarras.Any())
                    c.Add("EXISTS (SELECT 1 FROM \"CodigoBarra\" cb WHERE cb.\"IDSKUEmpresa\" = se.\"IDSKUEmpresa\" AND upper(trim(cb.\"CodigoBarras\")) = ANY(" +
                          P(f.CodigosBarras.Select(x => x.Trim().ToUpper()).ToArray()) + "))");
                // All conditions are joined with AND inside one EXISTS over the SKU, company
                // product and product joins. The list always holds the correlation condition, so
                // the WHERE is never empty.
                string where = "EXISTS (SELECT 1 FROM \"SKUEmpresa\" se JOIN \"ProductoEmpresa\" pe ON pe.\"IDProductoEmpresa\" = se.\"IDProductoEmpresa\" " +
                               "JOIN \"SKU\" s ON s.\"IDSKU\" = se.\"IDSKU\" JOIN \"Producto\" p ON p.\"IDProducto\" = s.\"IDProducto\" WHERE " + string.Join(" AND ", c) + ")";
                // The lambda array names the related objects loaded with each row: the product's
                // season, the size, the SKU's season and the bar codes' suppliers.
                var skus = Store.GetAll<SKUEmpresa>(q, true, false, new LambdaExpression[]
                {
                    (Expression<Func<SKUEmpresa, object>>)(x => x.SKU.Producto.Temporada), (Expression<Func<SKUEmpresa, object>>)(x => x.SKU.Talle),
                    (Expression<Func<SKUEmpresa, object>>)(x => x.SKU.Temporada), (Expression<Func<SKUEmpresa, object>>)(x => x.CodigosBarras[0].Proveedor)
                }, where, args.ToArray());
                // Rows are ordered by product code, then by the size's Orden (0 when there is no
                // size), then size name, then quality. This keeps one product's sizes in their
                // defined order.
                var res = skus.Select(x => (SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(x))
                    .OrderBy(x => x.ProductoCodigo).ThenBy(x => x.Talle?.Orden ?? 0).ThenBy(x => x.Talle?.Nombre).ThenBy(x => x.Calidad).ToList();
                // Category values are loaded only when asked, after sorting, onto the same objects
                // that are returned.
                if (incluirCategorias) CargarValoresTupla(q, res);
                // Stored prices are without VAT (a SKU the list does not price keeps none); GetPreciosSKU also sets each row's VAT rate.
                if (incluirPrecios && listaPrecio != null && res.Count > 0)
                    foreach (var p in GetPreciosSKU(res, new List<EntityID<ListaPrecio>> { listaPrecio }, q).Where(x => x.IDPrecioSKU != 0))
                        p.SKU.PrecioIVAInc = p.Precio * (1 + (decimal)p.SKU.ImpuestoTasa / 100);
                // PrecioIVAInc is set only when incluirPrecios is set, a list is given and there
                // are rows; rows whose price has IDPrecioSKU 0 keep theirs untouched. Example:
                // Precio 100 with ImpuestoTasa 22 gives 100 × (1 + 22/100) = 122.
                return res;
            });
        }

        /// <summary>Products matching the filter in the management units given (null = all), with their company rows; thumbnails when the filter asks for images.</summary>
        public List<ProductoSelectionData> GetProductosByFilter(ProductoFilterParam filter, List<UnidadGestion> unidadesGestion, QueryHelper queryHelper = null)
        {
            return Run(queryHelper, q =>
            {
                // A null filter acts as an empty one, which leaves only the management-unit
                // restriction.
                var f = filter ?? new ProductoFilterParam();
                var args = new List<object>();
                // conSKU is false because this subquery aliases only Producto, so a season filter
                // tests only the product's season.
                var c = CondicionesProducto(q, f, unidadesGestion, args, false);
                if (f.CodigosBarras != null && f.CodigosBarras.Any())
                {
                    // The bar-code array is appended by hand and its index is read right after,
                    // which keeps it in step with the placeholders already used. Here codes are
                    // trimmed but compared exactly, including case.
                    args.Add(f.CodigosBarras.Select(x => x.Trim()).ToArray());
                    c.Add("p.\"IDProducto\" IN (SELECT s.\"IDProducto\" FROM \"SKU\" s JOIN \"SKUEmpresa\" se ON se.\"IDSKU\" = s.\"IDSKU\" " +
                          "JOIN \"CodigoBarra\" cb ON cb.\"IDSKUEmpresa\" = se.\"IDSKUEmpresa\" WHERE cb.\"CodigoBarras\" = ANY(@p" + (args.Count - 1) + "))");
                }
                // Ties the subquery to the outer Producto row, as in the SKU search.
                c.Add("p.\"IDProducto\" = \"Producto\".\"IDProducto\"");
                string where = "EXISTS (SELECT 1 FROM \"Producto\" p WHERE " + string.Join(" AND ", c) + ")";
                // Each product is loaded with its company rows and each row's company, which the
                // loop below reads for the company name.
                var includes = new List<LambdaExpression> { (Expression<Func<Producto, object>>)(x => x.ProductosEmpresa[0].Empresa) };
                var productos = Store.GetAll<Producto>(q, true, false, includes.ToArray(), where, args.ToArray());
                // Company rows are filtered in memory rather than in SQL. A product with no row
                // for the session company is still listed, with no company rows, unless
                // SoloActivos drops it.
                long? idEmpresa = EmpresaSesion;
                var res = new List<ProductoSelectionData>();
                // Sorting by CodigoInterno happens in memory after loading.
                foreach (var p in productos.OrderBy(x => x.CodigoInterno))
                {
                    var empresas = p.ProductosEmpresa.Where(x => idEmpresa == null || x.IDEmpresa == idEmpresa).ToList();
                    // With SoloActivos, a product stays only when at least one of its remaining
                    // company rows is active; its inactive rows are still listed.
                    if (f.SoloActivos && !empresas.Any(x => x.Activo)) continue;
                    // Thumbnail is null unless IncluirImagen is set, and falls back to the full
                    // image when the main image has no thumbnail.
                    res.Add(new ProductoSelectionData
                    {
                        ID = p.ID, Nombre = p.Nombre, CodigoInterno = p.CodigoInterno, Descripcion = p.Descripcion, UnidadGestion = p.UnidadGestion,
                        TipoProducto = p.TipoProducto?.Nombre, Temporada = p.Temporada?.Nombre, IDImagenPrincipal = p.IDImagenPrincipal,
                        Thumbnail = f.IncluirImagen ? p.ImagenPrincipal?.Thumbnail ?? p.ImagenPrincipal?.Img : null,
                        ProductosEmpresa = empresas.Select(pe => new ProductoEmpresaSelectionData
                        {
                            ID = pe.ID, IDProducto = p.ID, UnidadGestion = p.UnidadGestion, CodigoInterno = p.CodigoInterno, Nombre = p.Nombre,
                            Descripcion = p.Descripcion, TipoProducto = p.TipoProducto?.Nombre, Temporada = p.Temporada?.Nombre, tTemporalidad = p.tTemporalidad,
                            HabilitadoVenta = pe.HabilitadoVenta, Activo = pe.Activo, Empresa = pe.Empresa?.Nombre, IDEmpresa = pe.IDEmpresa,
                            ALiquidar = pe.ALiquidar, SaldoANivelProducto = pe.SaldoNivelProducto, TemporadaNivelProducto = p.TemporadaANivelProducto, TagOn = pe.TagOn
                        }).ToList()
                    });
                }
                return res;
            });
        }

        /// <summary>The company rows (the session company's, else all) of the products matching the filter, with the image key and thumbnail.</summary>
        public List<ProductoEmpresaSelectionData> GetProductosEmpresaByFilter(ProductoFilterParam filter, List<UnidadGestion> unidadesGestion, QueryHelper queryHelper = null)
        {
            // The caller's filter object is changed in place. IncluirImagen is forced on so every
            // product carries its thumbnail, and the finally block restores the caller's value
            // even when the search throws. A null filter gets a new object, so nothing is shared
            // then.
            var f = filter ?? new ProductoFilterParam();
            bool imagen = f.IncluirImagen;
            f.IncluirImagen = true;
            try
            {
                var productos = GetProductosByFilter(f, unidadesGestion, queryHelper);
                var res = new List<ProductoEmpresaSelectionData>();
                foreach (var p in productos)
                    foreach (var pe in p.ProductosEmpresa)
                    {
                        // The product's image key and thumbnail are copied onto each of its
                        // company rows. A product with no company rows adds nothing.
                        pe.IDImagen = p.IDImagenPrincipal;
                        pe.Thumbnail = p.Thumbnail;
                        res.Add(pe);
                    }
                // Skipped for an empty result, so no query runs with an empty key array.
                if (res.Count > 0)
                {
                    // "On clearance" of a product-level company row is that of its SKUs.
                    var saldos = Run(queryHelper, q => Store.Rows(q, "SELECT \"IDProductoEmpresa\", bool_or(\"EsSaldo\") AS \"EsSaldo\" FROM \"SKUEmpresa\" " +
                        "WHERE \"IDProductoEmpresa\" = ANY(@p0) GROUP BY \"IDProductoEmpresa\"", res.Select(x => x.ID).ToArray()))
                        .ToDictionary(r => (long)r["IDProductoEmpresa"], r => (bool)r["EsSaldo"]);
                    // bool_or is true when any SKU of the company row is on clearance. Rows with
                    // no SKUs are missing from the dictionary and get false. Example: SKUs flagged
                    // false and true give true. EsSaldoOriginal receives the same value, so both
                    // flags start out equal.
                    res.ForEach(x => x.EsSaldo = x.EsSaldoOriginal = saldos.TryGetValue(x.ID, out var s) && s);
                }
                return res;
            }
            finally
            {
                f.IncluirImagen = imagen;
            }
        }

        /// <summary>The product with this code, else the product of the SKU with this bar code; null when none.</summary>
        public Producto GetProductoByCodigo(string codigo, QueryHelper qh = null)
        {
            if (string.IsNullOrWhiteSpace(codigo)) return null;
            // Two lookups in order. The first matches the product code, ignoring case. Only when
            // that finds nothing does the ?? run the second, which finds a product owning an SKU
            // company row with exactly this bar code (trimmed, case-sensitive).
            return Run(qh, q =>
                Store.GetAll<Producto>(q, true, false, null, "upper(\"Codigo\") = upper(@p0)", codigo.Trim()).FirstOrDefault()
                ?? Store.GetAll<Producto>(q, true, false, null, "\"IDProducto\" IN (SELECT s.\"IDProducto\" FROM \"SKU\" s JOIN \"SKUEmpresa\" se ON se.\"IDSKU\" = s.\"IDSKU\" " +
                    "JOIN \"CodigoBarra\" cb ON cb.\"IDSKUEmpresa\" = se.\"IDSKUEmpresa\" WHERE cb.\"CodigoBarras\" = @p0)", codigo.Trim()).FirstOrDefault());
        }

        /// <summary>The product's row of the session company (any company's when the session has none).</summary>
        public ProductoEmpresa GetProductoEmpresa(EntityID<Producto> producto, QueryHelper qh)
        {
            // With no session company, the first company row returned is taken, whichever company
            // it belongs to.
            long? empresa = EmpresaSesion;
            // With the currencies and suppliers that ProductoEdit's cost and price grids show.
            var includes = new LambdaExpression[] { (Expression<Func<ProductoEmpresa, object>>)(x => x.Costo), (Expression<Func<ProductoEmpresa, object>>)(x => x.PreciosCompetencia[0].Moneda),
                (Expression<Func<ProductoEmpresa, object>>)(x => x.PreciosProveedores[0].Proveedor), (Expression<Func<ProductoEmpresa, object>>)(x => x.PreciosProveedores[0].Moneda) };
            return Run(qh, q => (empresa.HasValue
                ? Store.GetAll<ProductoEmpresa>(q, true, false, includes, "\"IDProducto\" = @p0 AND \"IDEmpresa\" = @p1", producto.ID, empresa.Value)
                : Store.GetAll<ProductoEmpresa>(q, true, false, includes, "\"IDProducto\" = @p0", producto.ID)).FirstOrDefault());
        }

        /// <summary>Makes the image the product's main image.</summary>
        public void SetImagenProducto(EntityID<Producto> producto, EntityID<Imagen> imagen)
        {
            Run(null, q =>
            {
                // A null imagen passes null as the new key. Zero updated rows means no product has
                // that key, and that throws.
                if (Store.Execute(q, "UPDATE \"Producto\" SET \"IDImagenPrincipal\" = @p0 WHERE \"IDProducto\" = @p1", imagen?.ID, producto.ID) == 0)
                    throw new ErrorDeProgramacionException("Producto " + producto.ID + " no existe.");
            });
        }
        #endregion
    }
}
