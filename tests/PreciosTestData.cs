using System;
using IPoint.Entities;
using IPoint.Server.BL;

namespace BeldeVik.Tests
{
    /// <summary>Stored SKUs and price lists that the price tests build on.</summary>
    static class PreciosTestData
    {
        public static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>A SKU of company 1 for the product (a new one when none is given).</summary>
        public static SKUEmpresa Sku(ServerFacade f, Producto prod = null)
        {
            prod = prod ?? new Producto { Codigo = U(), Nombre = "Prod " + U() };
            var pe = new ProductoEmpresa { Producto = prod };
            pe.SetFK("IDEmpresa", 1);
            var s = new SKUEmpresa { ProductoEmpresa = pe, SKU = new SKU { Producto = prod, Codigo = U() } };
            f.SaveObject(s);
            return s;
        }

        /// <summary>A price list of company 1, on the base list when given, with these own prices.</summary>
        public static ListaPrecio Lista(ServerFacade f, ListaPrecio listaBase, params (SKUEmpresa sku, decimal precio)[] precios)
        {
            var l = new ListaPrecio { Codigo = U(), Nombre = "Lista " + U(), IDEmpresa = 1 };
            if (listaBase != null) l.ListaBase = new ListaPrecioBase { ListaPrecio = listaBase };
            f.SaveObject(l);
            foreach (var p in precios) f.SaveObject(new PrecioSKU { IDListaPrecio = l.ID, IDSKUEmpresa = p.sku.ID, Precio = p.precio });
            return l;
        }
    }
}
