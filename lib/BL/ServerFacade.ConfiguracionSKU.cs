using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>Saves a company SKU with its cost, properties, prices and its SKU; its components become the given list.</summary>
        public void SaveSKUEmpresa(SKUEmpresa sku, List<SKUComponente> componentes, QueryHelper qh = null)
            => Run(qh, q => Store.InTransaction(q, () =>
            {
                foreach (var c in sku.Componentes.Where(x => !componentes.Contains(x)).ToList()) sku.Componentes.RemoveWithDelete(c);
                foreach (var c in componentes.Where(x => !sku.Componentes.Contains(x)))
                {
                    c.Compuesto = sku;
                    sku.Componentes.Add(c);
                }
                if (sku.SKU != null && sku.SKU.ChangeTracker.State == ObjectState.Modified) Store.Save(q, sku.SKU);
                if (sku.Costo != null && sku.Costo.ChangeTracker.State == ObjectState.Modified) Store.Save(q, sku.Costo);
                Store.Save(q, sku);
            }));

        /// <summary>Marks the new internal bar code of a SKU and unmarks the previous one (if any), together.</summary>
        public void UpateCodigoBarrasInterno(CodigoBarra anterior, CodigoBarra nuevo, QueryHelper qh = null)
            => Run(qh, q => Store.InTransaction(q, () =>
            {
                if (anterior != null) Store.Save(q, anterior);
                Store.Save(q, nuevo);
            }));

        /// <summary>The stock of a company SKU over all locations.</summary>
        public double GetStockTotalSKUEmpresa(EntityID<SKUEmpresa> sku, QueryHelper qh = null)
            => GetStockSKUsEmpresa(new List<long> { sku.ID }, null, null, qh)[sku.ID];

        /// <summary>Deletes a SKU with its company SKUs; refused while any of them has stock movements.</summary>
        public void DeleteSKU(EntityID<SKU> sku, QueryHelper qh = null)
            => Run(qh, q =>
            {
                if (Store.Scalar(q, "SELECT 1 FROM \"MovimientoStock\" m JOIN \"SKUEmpresa\" s USING (\"IDSKUEmpresa\") WHERE s.\"IDSKU\" = @p0 LIMIT 1", sku.ID) != null)
                    throw new BusinessException(Messages.ConfiguracionSKUEmpresa_SKUConMovimientos);
                Store.Execute(q, "DELETE FROM \"SKU\" WHERE \"IDSKU\" = @p0", sku.ID);
            });

        /// <summary>A company's product with its SKUs and their bar codes, cost, properties, prices and components, as the SKU configuration edits them.</summary>
        public ProductoEmpresa GetProductoForEditSKUs(long idProductoEmpresa, QueryHelper qh = null)
            => Run(qh, q => GetObjectByID<ProductoEmpresa>(idProductoEmpresa, q, true, x => x.Producto.UnidadMedida, x => x.Producto.SKUs[0].Valores, x => x.Producto.Talleria, x => x.SKUsEmpresa[0].SKU.Valores, x => x.SKUsEmpresa[0].SKU.Producto, x => x.SKUsEmpresa[0].SKU.Talle, x => x.SKUsEmpresa[0].ProductoEmpresa,
                x => x.SKUsEmpresa[0].Costo.Moneda, x => x.SKUsEmpresa[0].Componentes[0].Componente.SKU.Producto.UnidadMedida, x => x.SKUsEmpresa[0].Componentes[0].Componente.SKU.Talle,
                x => x.SKUsEmpresa[0].PreciosCompetencia[0].Moneda, x => x.SKUsEmpresa[0].PreciosProveedores[0].Proveedor,
                x => x.SKUsEmpresa[0].PreciosProveedores[0].Moneda, x => x.SKUsEmpresa[0].CodigosBarras));

        /// <summary>Moves a SKU to another product: the SKU and each company's SKU go to that product's record of the same company.</summary>
        public void ChangeProductoOFSKU(long? idSKU, long idProductoEmpresa, QueryHelper qh = null)
            => Run(qh, q => Store.InTransaction(q, () =>
            {
                Store.Execute(q, "UPDATE \"SKU\" SET \"IDProducto\" = (SELECT \"IDProducto\" FROM \"ProductoEmpresa\" WHERE \"IDProductoEmpresa\" = @p1) WHERE \"IDSKU\" = @p0", idSKU, idProductoEmpresa);
                Store.Execute(q, "UPDATE \"SKUEmpresa\" s SET \"IDProductoEmpresa\" = d.\"IDProductoEmpresa\" FROM \"ProductoEmpresa\" o, \"ProductoEmpresa\" d " +
                    "WHERE s.\"IDSKU\" = @p0 AND o.\"IDProductoEmpresa\" = s.\"IDProductoEmpresa\" AND d.\"IDEmpresa\" = o.\"IDEmpresa\" " +
                    "AND d.\"IDProducto\" = (SELECT \"IDProducto\" FROM \"ProductoEmpresa\" WHERE \"IDProductoEmpresa\" = @p1)", idSKU, idProductoEmpresa);
            }));
    }
}
