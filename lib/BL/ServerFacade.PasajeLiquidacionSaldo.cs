using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // Clearance (a liquidar) and remainder (saldo) flags of company products and SKUs (PasajeLiquidacionSaldo).
    public partial class ServerFacade
    {
        /// <summary>Stores each product's ALiquidar and, when it was changed, its EsSaldo on all its SKUs.</summary>
        public void PasajeLiquidacionSaldo(List<ProductoEmpresaSelectionData> productos)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                foreach (var p in productos)
                {
                    Store.Execute(q, "UPDATE \"ProductoEmpresa\" SET \"ALiquidar\" = @p1 WHERE \"IDProductoEmpresa\" = @p0", p.ID, p.ALiquidar);
                    if (p.EsSaldo != p.EsSaldoOriginal)
                        Store.Execute(q, "UPDATE \"SKUEmpresa\" SET \"EsSaldo\" = @p1 WHERE \"IDProductoEmpresa\" = @p0", p.ID, p.EsSaldo);
                }
            }));

        public void PasajeLiquidacionSaldo(List<SKUEmpresaSelectionData> skus)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                foreach (var s in skus)
                    Store.Execute(q, "UPDATE \"SKUEmpresa\" SET \"EsSaldo\" = @p1 WHERE \"IDSKUEmpresa\" = @p0", s.ID, s.EsSaldo);
            }));

        /// <summary>Marks as saldo every SKU of the company's products with these codes; returns the codes found.</summary>
        public List<string> PasajeMasivoSaldo(List<string> codigos, long idEmpresa, QueryHelper qh = null)
            => Run(qh, q => Store.Rows(q, "UPDATE \"SKUEmpresa\" se SET \"EsSaldo\" = true FROM \"ProductoEmpresa\" pe JOIN \"Producto\" p ON p.\"IDProducto\" = pe.\"IDProducto\" " +
                "WHERE se.\"IDProductoEmpresa\" = pe.\"IDProductoEmpresa\" AND pe.\"IDEmpresa\" = @p1 AND p.\"Codigo\" = ANY(@p0) RETURNING p.\"Codigo\"", codigos.ToArray(), idEmpresa))
                .Select(r => (string)r["Codigo"]).Distinct().ToList();

        /// <summary>Marks the company's products with these codes as to clear (a liquidar); returns the codes found.</summary>
        public List<string> PasajeMasivoLiquidacion(List<string> codigos, long idEmpresa, QueryHelper qh = null)
            => Run(qh, q => Store.Rows(q, "UPDATE \"ProductoEmpresa\" pe SET \"ALiquidar\" = true FROM \"Producto\" p " +
                "WHERE p.\"IDProducto\" = pe.\"IDProducto\" AND pe.\"IDEmpresa\" = @p1 AND p.\"Codigo\" = ANY(@p0) RETURNING p.\"Codigo\"", codigos.ToArray(), idEmpresa))
                .Select(r => (string)r["Codigo"]).Distinct().ToList();

        /// <summary>Sets whether the product's saldo is handled for the whole product; returns it with its product and SKUs.</summary>
        public ProductoEmpresa UpdateProductoEmpresaSaldoNivelProducto(EntityID<ProductoEmpresa> producto, bool nivelProducto, QueryHelper qh = null)
            => Run(qh, q =>
            {
                Store.Execute(q, "UPDATE \"ProductoEmpresa\" SET \"SaldoNivelProducto\" = @p1 WHERE \"IDProductoEmpresa\" = @p0", producto.ID, nivelProducto);
                var pe = Store.GetAll<ProductoEmpresa>(q, false, false, new Expression<Func<ProductoEmpresa, object>>[] { x => x.Producto },
                    "\"IDProductoEmpresa\" = @p0", producto.ID).Single();
                var skus = Store.GetAll<SKUEmpresa>(q, false, false, new Expression<Func<SKUEmpresa, object>>[] { x => x.SKU, x => x.Calidad, x => x.CodigosBarras },
                    "\"IDProductoEmpresa\" = @p0", producto.ID);
                foreach (var s in skus) { s.ProductoEmpresa = pe; pe.SKUsEmpresa.Add(s); }
                return pe;
            });
    }
}
