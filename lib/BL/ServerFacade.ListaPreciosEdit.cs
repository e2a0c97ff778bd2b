using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        // The price list of that name (the list editor's base-list search by code).
        public ListaPrecio GetListaPrecioByNombre(string nombre, QueryHelper qh = null)
            => Filter<ListaPrecio>(qh, true, "upper(\"Nombre\") = upper(@p0)", (nombre ?? "").Trim()).FirstOrDefault();

        // The SKUs to add to a price list, with SKU, product, size, quality and company product for their grid rows.
        public List<SKUEmpresa> GetSKUsEmpresaForListaPrecio(List<long> ids, QueryHelper qh = null)
            => Run(qh, q => Store.GetAll<SKUEmpresa>(q, true, false, new LambdaExpression[]
                {
                    (Expression<Func<SKUEmpresa, object>>)(x => x.SKU.Producto), (Expression<Func<SKUEmpresa, object>>)(x => x.SKU.Talle),
                    (Expression<Func<SKUEmpresa, object>>)(x => x.Calidad), (Expression<Func<SKUEmpresa, object>>)(x => x.ProductoEmpresa)
                }, "\"IDSKUEmpresa\" = ANY(@p0)", ids.ToArray()));
    }
}
