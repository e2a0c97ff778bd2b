/*
 * Builds the product-category tree and reads, creates and stores a barcode layout per company and
 * management unit. GetAllFstLevelCategorias reads every category once, hangs each one's children
 * under it from that same list, and returns only the roots. GetOrCreateConfiguracionCodBarras
 * finds or creates the layout, then fills its maximum lengths from the unit and from the longest
 * size, quality and season codes. SaveConfiguracionCodBarras checks each segment against its
 * item's MaxLargo before storing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>The categories without a parent, each with its whole tree of sub-categories.</summary>
        public List<CategoriaProducto> GetAllFstLevelCategorias(QueryHelper qh)
            => Run(qh, q =>
            {
                var all = Store.GetAll<CategoriaProducto>(q, false, false, null);
                // Children are taken from the same list, so each category is one object in the
                // tree, with its children ordered by name.
                foreach (var c in all)
                    ((ITrackableCollection)c.CategoriasHijas).Load(all.Where(x => x.IDCatProdpadre == c.ID).OrderBy(x => x.Nombre).ToList());
                return all.Where(x => x.IDCatProdpadre == null).OrderBy(x => x.Nombre).ToList();
            });

        /// <summary>
        /// The barcode layout of the company (none or a key below 1: every company) and unit, with
        /// its items; a new empty one when none is stored, saved at once with guardar.
        /// </summary>
        public ConfiguracionCodBarras GetOrCreateConfiguracionCodBarras(EntityID<Empresa> empresa, EntityID<UnidadGestion> unidad, bool guardar, QueryHelper qh)
            => Run(qh, q =>
            {
                // A key of 0 or below counts as no company: ID 0 gives null, which matches layouts
                // stored without a company.
                long? idEmpresa = empresa != null && empresa.ID > 0 ? empresa.ID : (long?)null;
                // IS NOT DISTINCT FROM lets a null company match a null column, where = would
                // match nothing; the cast gives the null parameter a type.
                var conf = Store.GetAll<ConfiguracionCodBarras>(q, true, false, new System.Linq.Expressions.LambdaExpression[] { (System.Linq.Expressions.Expression<Func<ConfiguracionCodBarras, object>>)(x => x.Items[0].Categoria) },
                    "\"IDEmpresa\" IS NOT DISTINCT FROM @p0::bigint AND \"IDUnidadGestion\" = @p1", idEmpresa, unidad.ID).FirstOrDefault();
                if (conf == null)
                {
                    conf = new ConfiguracionCodBarras { IDEmpresa = idEmpresa, IDUnidadGestion = unidad.ID };
                    if (guardar) Store.Save(q, conf);
                }
                // A null result counts as length 0.
                conf.LargosMaximos[TipoItemCodigo.CodigoProducto] = Convert.ToInt32(Store.Scalar(q, "SELECT \"LargoMaxCodProd\" FROM \"UnidadGestion\" WHERE \"IDUnidadGestion\" = @p0", unidad.ID) ?? 0);
                conf.LargosMaximos[TipoItemCodigo.Talle] = LargoMaximoCodigo(q, "Talle");
                conf.LargosMaximos[TipoItemCodigo.Calidad] = LargoMaximoCodigo(q, "Calidad");
                conf.LargosMaximos[TipoItemCodigo.Temporada] = LargoMaximoCodigo(q, "Temporada");
                return conf;
            });

        /// <summary>
        /// The longest code's length in the table, 0 when the table has no rows.
        /// </summary>
        static int LargoMaximoCodigo(QueryHelper q, string tabla)
            => Convert.ToInt32(Store.Scalar(q, "SELECT coalesce(max(length(\"Codigo\")), 0) FROM " + Store.Q(tabla)));

        /// <summary>Stores the layout; each segment must take 1 or more characters within its value's length.</summary>
        public void SaveConfiguracionCodBarras(ConfiguracionCodBarras conf)
        {
            // Desde 3 with Digitos 4 covers characters 3 to 6, so MaxLargo must be at least 6.
            foreach (var i in conf.Items)
                if (i.Desde < 1 || i.Digitos < 1 || i.Desde + i.Digitos - 1 > i.MaxLargo)
                    throw new BusinessException(string.Format(Messages.ConfigCodBarras_DigitosFueraDeRango, i.Posicion, i.MaxLargo));
            // Nothing is stored unless every item has passed.
            Run(null, q => Store.Save(q, conf));
        }
    }
}
