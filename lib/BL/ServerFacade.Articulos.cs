using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;
using Npgsql;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        protected override long? EmpresaSesion => Empresa?.ID;

        /// <summary>Puts the product, with its company rows, SKUs and bar codes, in the recycle bin.</summary>
        public void DeleteProducto(EntityID<Producto> producto) => DeleteObject(new Producto { ID = producto.ID });

        /// <summary>Deletes the product's row of one company with its SKUs of that company.</summary>
        public void DeleteProductoEmpesa(EntityID<ProductoEmpresa> productoEmpresa) => DeleteObject(new ProductoEmpresa { ID = productoEmpresa.ID });

        // Whether another code of the SKU's company has this text.
        static bool CodigoBarrasEnUso(QueryHelper q, string codigo, long idCodigo, long idSKUEmpresa)
            => (bool)Store.Scalar(q, "SELECT EXISTS (SELECT 1 FROM \"CodigoBarra\" cb JOIN \"SKUEmpresa\" se ON se.\"IDSKUEmpresa\" = cb.\"IDSKUEmpresa\" " +
                "JOIN \"ProductoEmpresa\" pe ON pe.\"IDProductoEmpresa\" = se.\"IDProductoEmpresa\" WHERE cb.\"CodigoBarras\" = @p0 AND cb.\"IDCodigoBarra\" <> @p1 " +
                "AND pe.\"IDEmpresa\" = (SELECT p2.\"IDEmpresa\" FROM \"SKUEmpresa\" s2 JOIN \"ProductoEmpresa\" p2 ON p2.\"IDProductoEmpresa\" = s2.\"IDProductoEmpresa\" " +
                "WHERE s2.\"IDSKUEmpresa\" = @p2))", codigo, idCodigo, idSKUEmpresa);

        /// <summary>
        /// Gives the company the products of asignados (a company row with the VAT and, for each SKU and
        /// quality the other companies sell, a company SKU; with agregarCodigos also their bar codes)
        /// and takes away the company rows of desasignados.
        /// </summary>
        public void AsignarProductosAEmpresa(List<ProductoSelectionData> asignados, List<ProductoSelectionData> desasignados,
            EntityID<Empresa> empresa, EntityID<Impuesto> impuestoIVA, bool agregarCodigos)
        {
            Run(null, q => Store.InTransaction(q, () =>
            {
                foreach (var p in desasignados)
                    try { Store.Execute(q, "DELETE FROM \"ProductoEmpresa\" WHERE \"IDProducto\" = @p0 AND \"IDEmpresa\" = @p1", p.ID, empresa.ID); }
                    catch (PostgresException ex) when (ex.SqlState == PostgresErrorCodes.ForeignKeyViolation)
                    { throw new BusinessException(string.Format(Messages.Delete_EnUso, p), ExceptionType.BusinessRulesViolatedException, ex); }
                var todasCalidades = GetAllEmptyObject<Calidad>(q).OrderBy(x => x.Codigo).ToList();
                Calidad calidadDefecto = todasCalidades.FirstOrDefault();
                foreach (var p in asignados)
                {
                    var producto = GetObjectByID<Producto>(p.ID, q, false, x => x.ProductosEmpresa[0].SKUsEmpresa[0].CodigosBarras);
                    if (producto == null || producto.ProductosEmpresa.Any(x => x.IDEmpresa == empresa.ID)) continue;
                    var otros = producto.ProductosEmpresa.SelectMany(x => x.SKUsEmpresa).ToList();
                    var nuevo = new ProductoEmpresa { IDProducto = producto.ID, IDEmpresa = empresa.ID };
                    nuevo.SetFK("IDImpuestoIVA", impuestoIVA?.ID);
                    foreach (var sku in producto.SKUs)
                    {
                        var deSku = otros.Where(x => x.IDSKU == sku.ID).ToList();
                        var calidades = deSku.Select(x => x.IDCalidad).Distinct().ToList();
                        if (calidades.Count == 0) calidades.Add(calidadDefecto?.ID);
                        foreach (var idCalidad in calidades)
                        {
                            var se = new SKUEmpresa { IDSKU = sku.ID, IDCalidad = idCalidad };
                            if (agregarCodigos)
                                foreach (var cb in deSku.Where(x => x.IDCalidad == idCalidad).SelectMany(x => x.CodigosBarras)
                                                        .GroupBy(x => x.CodigoBarras).Select(g => g.First()))
                                {
                                    var copia = new CodigoBarra { CodigoBarras = cb.CodigoBarras, EsInterno = cb.EsInterno };
                                    copia.SetFK("IDProveedor", cb.GetFK("IDProveedor"));
                                    se.CodigosBarras.Add(copia);
                                }
                            // With no internal code copied it gets one as SaveProducto gives it (SKU code + quality code).
                            if (!se.CodigosBarras.Any(x => x.EsInterno))
                                se.CodigosBarras.Add(new CodigoBarra { CodigoBarras = sku.Codigo + todasCalidades.FirstOrDefault(x => x.ID == idCalidad)?.Codigo, EsInterno = true });
                            nuevo.SKUsEmpresa.Add(se);
                        }
                    }
                    SaveObject(nuevo, q);
                }
            }));
        }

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
                        if (codigo.Length > 0 && CodigoBarrasEnUso(q, codigo, c.IDCodigoBarras, sku.IDSKUEmpresa))
                            throw new BusinessException(string.Format(Messages.CodigoBarras_Repetido, codigo), ExceptionType.BusinessRulesViolatedException);
                        if (c.IDCodigoBarras == 0)
                        {
                            if (codigo.Length == 0) continue;
                            c.IDCodigoBarras = (long)Store.Scalar(q, "INSERT INTO \"CodigoBarra\" (\"IDSKUEmpresa\", \"CodigoBarras\", \"EsInterno\") VALUES (@p0, @p1, false) RETURNING \"IDCodigoBarra\"", sku.IDSKUEmpresa, codigo);
                        }
                        else if (codigo.Length == 0)
                        {
                            if (c.EsInterno) throw new BusinessException(Messages.CodigoBarras_InternoRequerido, ExceptionType.BusinessRulesViolatedException);
                            Store.Execute(q, "DELETE FROM \"CodigoBarra\" WHERE \"IDCodigoBarra\" = @p0", c.IDCodigoBarras);
                            c.IDCodigoBarras = 0;
                        }
                        else
                            Store.Execute(q, "UPDATE \"CodigoBarra\" SET \"CodigoBarras\" = @p0 WHERE \"IDCodigoBarra\" = @p1", codigo, c.IDCodigoBarras);
                        c.CodigoBarras = codigo;
                    }
            }));
        }
    }
}
