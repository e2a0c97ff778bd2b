using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    // Product card
    public partial class CommonFacade
    {
        /// <summary>The product as its card shows it: management unit, SKUs with sizes and category values, related products.</summary>
        public Producto GetProductoForFicha(EntityID<Producto> id, QueryHelper qh = null)
        {
            var p = Run(qh, q => Store.GetAll<Producto>(q, false, false, new System.Linq.Expressions.LambdaExpression[]
            {
                (System.Linq.Expressions.Expression<Func<Producto, object>>)(x => x.UnidadGestion),
                (System.Linq.Expressions.Expression<Func<Producto, object>>)(x => x.ImagenPrincipal),
                (System.Linq.Expressions.Expression<Func<Producto, object>>)(x => x.ValoresCategoria),
                (System.Linq.Expressions.Expression<Func<Producto, object>>)(x => x.ProductoSustituto),
                (System.Linq.Expressions.Expression<Func<Producto, object>>)(x => x.SKUs[0].Talle),
                (System.Linq.Expressions.Expression<Func<Producto, object>>)(x => x.SKUs[0].Valores),
                (System.Linq.Expressions.Expression<Func<Producto, object>>)(x => x.ProductosRelacionadosOrigen[0].ProductoDestino),
            }, "\"IDProducto\" = @p0", id.ID).FirstOrDefault());
            // SKUs fall back on their product's category values.
            if (p != null) foreach (var s in p.SKUs) s.Producto = p;
            return p;
        }

        /// <summary>The company product with its product and its SKUs with their prices.</summary>
        public ProductoEmpresa GetProductoEmpresaForFicha(EntityID<ProductoEmpresa> id, QueryHelper qh = null)
            => GetObjectByID<ProductoEmpresa>(id.ID, qh, false, x => x.Producto, x => x.SKUsEmpresa[0].Precios, x => x.SKUsEmpresa[0].SKU.Talle,
                x => x.SKUsEmpresa[0].Calidad, x => x.SKUsEmpresa[0].CodigosBarras);

        /// <summary>A local file for each stored picture (by image key), for the screens to show by address.</summary>
        public Dictionary<long, string> GetURLImages(List<EntityID<Imagen>> ids)
        {
            var res = new Dictionary<long, string>();
            var keys = ids.Where(x => x != null).Select(x => x.ID).Distinct().ToArray();
            if (keys.Length == 0) return res;
            foreach (var img in Run(null, q => Store.GetAll<Imagen>(q, false, false, null, "\"IDImagen\" = ANY(@p0)", keys)))
            {
                if (img.Img == null || img.Img.Length == 0) continue;
                var path = Path.Combine(Path.GetTempPath(), "BeldeVikImagenes", img.ID + ".img");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, img.Img);
                res[img.ID] = new Uri(path).AbsoluteUri;
            }
            return res;
        }
    }
}
