using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.ParamObjects;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>The product as the edit screen shows it: SKUs, category values, related products and, if asked, the gallery.</summary>
        public Producto GetProductoForEdit(EntityID<Producto> producto, bool cargarImagenes, QueryHelper qh = null)
            => Run(qh, q =>
            {
                // The SKU grid reads each SKU's size, values, product (curve, company codes) and the size curve.
                var p = GetObjectByID<Producto>(producto.ID, q, true, x => x.UnidadGestion, x => x.ProductosRelacionadosOrigen[0].ProductoDestino,
                    x => x.SKUs[0].Talle, x => x.SKUs[0].Valores, x => x.SKUs[0].Producto, x => x.CurvaTalles.Items[0].Talle,
                    x => x.ProductosEmpresa[0].SKUsEmpresa[0].CodigosBarras);
                if (p != null && cargarImagenes)
                    p.Imagenes.Load(Filter<ProductoImagen>(q, true, "\"IDProducto\" = @p0", p.ID).OrderBy(x => x.NroImagen));
                return p;
            });

        /// <summary>The product's product key for a company's product record.</summary>
        public long? GetProductoID(EntityID<ProductoEmpresa> productoEmpresa, QueryHelper qh = null)
            => Run(qh, q => Store.Scalar(q, "SELECT \"IDProducto\" FROM \"ProductoEmpresa\" WHERE \"IDProductoEmpresa\" = @p0", productoEmpresa.ID) is long id ? id : (long?)null);

        /// <summary>The local currency of the session's company (with none, of the commercial group's first company).</summary>
        public Moneda GetMonedaLocal(QueryHelper qh = null)
            => Run(qh, q =>
            {
                var empresa = Empresa != null ? GetEmptyObjectByID<Empresa>(Empresa.ID, q) : Filter<Empresa>(q, false, "true").OrderBy(x => x.ID).FirstOrDefault();
                return empresa?.IDMonedaLocal is long id ? GetEmptyObjectByID<Moneda>(id, q) : null;
            });

        /// <summary>The category values with these keys.</summary>
        public List<ValorCategoria> GetValoresCategoria(List<long> ids, QueryHelper qh = null)
            => ids.Count == 0 ? new List<ValorCategoria>() : Filter<ValorCategoria>(qh, true, "\"IDValorCategoria\" = ANY(@p0)", ids.ToArray());

        /// <summary>Gives a stored product another code; its SKU codes that began with the old code follow it.</summary>
        public void CambiarCodigoInternoProducto(EntityID<Producto> producto, string nuevoCodigo)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                if (Convert.ToInt64(Store.Scalar(q, "SELECT count(*) FROM \"Producto\" WHERE upper(\"Codigo\") = upper(@p0) AND \"IDProducto\" <> @p1", nuevoCodigo, producto.ID)) > 0)
                    throw new BusinessException(string.Format(Messages.Producto_CodigoRepetido, nuevoCodigo));
                var viejo = (string)Store.Scalar(q, "SELECT \"Codigo\" FROM \"Producto\" WHERE \"IDProducto\" = @p0", producto.ID) ?? "";
                Store.Execute(q, "UPDATE \"SKU\" SET \"Codigo\" = @p0 || substr(\"Codigo\", @p1) WHERE \"IDProducto\" = @p2 AND left(\"Codigo\", @p3) = @p4",
                              nuevoCodigo, viejo.Length + 1, producto.ID, viejo.Length, viejo);
                Store.Execute(q, "UPDATE \"Producto\" SET \"Codigo\" = @p0 WHERE \"IDProducto\" = @p1", nuevoCodigo, producto.ID);
            }));

        /// <summary>Moves a stored product to another management unit.</summary>
        public void CambiarUGProducto(EntityID<Producto> producto, EntityID<UnidadGestion> unidadGestion)
            => Run(null, q => Store.Execute(q, "UPDATE \"Producto\" SET \"IDUnidadGestion\" = @p0 WHERE \"IDProducto\" = @p1", unidadGestion.ID, producto.ID));

        /// <summary>The gallery of a product, with the pictures.</summary>
        public List<ProductoImagen> GetProductoImagenes(EntityID<Producto> producto)
            => Run(null, q => Store.GetAll<ProductoImagen>(q, true, false, null, "\"IDProducto\" = @p0", producto.ID).OrderBy(x => x.NroImagen).ToList());

        /// <summary>The active price lists, with their currency.</summary>
        public List<ListaPrecio> GetListasPreciosActivas(QueryHelper qh = null)
            => Filter<ListaPrecio>(qh, true, "\"Activa\" = true");

        /// <summary>
        /// Saves the product with its SKUs, category values, gallery, links and company rows in one transaction,
        /// then the edited prices. With crearSKUs a product that has none gets them (one per size of its size
        /// grid, or one), and each company row gets the SKUs it lacks, with esSaldo and a copy of costo.
        /// </summary>
        public void SaveProducto(Producto producto, List<SKUPrecioEdit> precios, bool esSaldo, Costo costo,
                                 bool crearSKUs, List<ProductoImagen> imagenesRemoved)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                if (Convert.ToInt64(Store.Scalar(q, "SELECT count(*) FROM \"Producto\" WHERE upper(\"Codigo\") = upper(@p0) AND \"IDProducto\" <> @p1",
                                                 producto.CodigoInterno ?? "", producto.ID)) > 0)
                    throw new BusinessException(string.Format(Messages.Producto_CodigoRepetido, producto.CodigoInterno));
                if (producto.IsNewEntity() && producto.FechaCreacion == null) producto.FechaCreacion = DateTime.Now;
                if (crearSKUs && !producto.SKUs.Any()) CrearSKUs(q, producto);
                CodificarSKUs(producto);
                foreach (var img in imagenesRemoved ?? new List<ProductoImagen>())
                    if (img.ID != 0) Store.Execute(q, "DELETE FROM \"ProductoImagen\" WHERE \"IDProductoImagen\" = @p0", img.ID);
                Store.Save(q, producto);
                // New company SKUs take the default quality and their internal code (SKU code + quality code).
                var calidad = crearSKUs ? GetAllEmptyObject<Calidad>(q).OrderBy(x => x.Codigo).FirstOrDefault() : null;
                if (crearSKUs)
                    foreach (var r in Store.Rows(q, "SELECT pe.\"IDProductoEmpresa\", pe.\"IDEmpresa\", s.\"IDSKU\", s.\"Codigo\" FROM \"ProductoEmpresa\" pe " +
                        "JOIN \"SKU\" s ON s.\"IDProducto\" = pe.\"IDProducto\" WHERE pe.\"IDProducto\" = @p0 AND NOT EXISTS " +
                        "(SELECT 1 FROM \"SKUEmpresa\" se WHERE se.\"IDSKU\" = s.\"IDSKU\" AND se.\"IDProductoEmpresa\" = pe.\"IDProductoEmpresa\")", producto.ID))
                        Store.Save(q, new SKUEmpresa
                        {
                            IDProductoEmpresa = (long)r["IDProductoEmpresa"], IDSKU = (long)r["IDSKU"], EsSaldo = esSaldo, ContabilizaStock = ContabilizaStock(producto, (long)r["IDSKU"]),
                            IDCalidad = calidad?.ID, CodigosBarras = { new CodigoBarra { CodigoBarras = r["Codigo"] + calidad?.Codigo, EsInterno = true } },
                            Costo = costo == null ? null : new Costo { IDEmpresa = r["IDEmpresa"] as long?, Moneda = costo.Moneda, CostoValor = costo.CostoValor,
                                CostoFinanciero = costo.CostoFinanciero, PorcentajePrevisionObs = costo.PorcentajePrevisionObs,
                                PorcetajeCostoSegunda = costo.PorcetajeCostoSegunda, Vigencia = costo.Vigencia }
                        });
                foreach (var e in precios ?? new List<SKUPrecioEdit>())
                    if (Store.Execute(q, "UPDATE \"PrecioSKU\" SET \"Precio\" = @p0 WHERE \"IDListaPrecio\" = @p1 AND \"IDSKUEmpresa\" = @p2",
                                      e.Precio, e.IDListaPrecio, e.IDSKUEmpresa) == 0)
                        Store.Save(q, new PrecioSKU { Precio = e.Precio, IDListaPrecio = e.IDListaPrecio, IDSKUEmpresa = e.IDSKUEmpresa });
            }));

        // SKU codes are the product code, followed by "-" and the size code when the product has sizes.
        static void CrearSKUs(QueryHelper q, Producto producto)
        {
            var talles = producto.RequiereTalle && producto.IDTalleria != null
                ? Store.GetAll<TalleriaProducto>(q, true, false, null, "\"IDTalleriaProducto\" = @p0", producto.IDTalleria.Value).Single().Talles.OrderBy(t => t.Orden).ToList()
                : new List<Talle>();
            if (producto.RequiereTalle && talles.Count == 0)
                throw new BusinessException(string.Format(Messages.Producto_SinTalles, producto.CodigoInterno));
            if (talles.Count == 0)
                producto.SKUs.Add(new SKU { Codigo = producto.CodigoInterno, Producto = producto, Temporada = producto.Temporada });
            foreach (var t in talles)
                producto.SKUs.Add(new SKU { Codigo = producto.CodigoInterno + "-" + t.Codigo, Producto = producto, Talle = t, Temporada = producto.Temporada });
        }
    }
}
