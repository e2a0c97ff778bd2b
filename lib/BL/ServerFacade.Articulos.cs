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
        protected override long? EmpresaSesion => Empresa?.ID;

        /// <summary>Deletes the product with its company rows, SKUs and bar codes.</summary>
        public void DeleteProducto(EntityID<Producto> producto) => DeleteObject(new Producto { ID = producto.ID });

        /// <summary>Deletes the product's row of one company with its SKUs of that company.</summary>
        public void DeleteProductoEmpesa(EntityID<ProductoEmpresa> productoEmpresa) => DeleteObject(new ProductoEmpresa { ID = productoEmpresa.ID });

        /// <summary>
        /// Stores the edited bar codes of the rows: a new code is added to its SKU, a changed one
        /// replaced, an emptied one removed (internal codes cannot be emptied); codes must be unique.
        /// </summary>
        public void SaveCodigosBarra(List<SKUEmpresaCodigo> skus)
        {
            Run(null, q => Store.InTransaction(q, () =>
            {
                foreach (var sku in skus.Where(x => x.IsModified))
                    foreach (var c in sku.CodigosBarra.Where(x => x.IsModified))
                    {
                        string codigo = (c.CodigoBarras ?? "").Trim();
                        if (codigo.Length > 0 && (bool)Store.Scalar(q, "SELECT EXISTS (SELECT 1 FROM \"CodigoBarrasSKU\" WHERE \"CodigoBarras\" = @p0 AND \"IDCodigoBarrasSKU\" <> @p1)", codigo, c.IDCodigoBarras))
                            throw new BusinessException(string.Format(Messages.CodigoBarras_Repetido, codigo), ExceptionType.BusinessRulesViolatedException);
                        if (c.IDCodigoBarras == 0)
                        {
                            if (codigo.Length == 0) continue;
                            c.IDCodigoBarras = (long)Store.Scalar(q, "INSERT INTO \"CodigoBarrasSKU\" (\"IDSKUEmpresa\", \"CodigoBarras\", \"EsInterno\") VALUES (@p0, @p1, false) RETURNING \"IDCodigoBarrasSKU\"", sku.IDSKUEmpresa, codigo);
                        }
                        else if (codigo.Length == 0)
                        {
                            if (c.EsInterno) throw new BusinessException(Messages.CodigoBarras_InternoRequerido, ExceptionType.BusinessRulesViolatedException);
                            Store.Execute(q, "DELETE FROM \"CodigoBarrasSKU\" WHERE \"IDCodigoBarrasSKU\" = @p0", c.IDCodigoBarras);
                            c.IDCodigoBarras = 0;
                        }
                        else
                            Store.Execute(q, "UPDATE \"CodigoBarrasSKU\" SET \"CodigoBarras\" = @p0 WHERE \"IDCodigoBarrasSKU\" = @p1", codigo, c.IDCodigoBarras);
                        c.CodigoBarras = codigo;
                    }
            }));
        }
    }
}
