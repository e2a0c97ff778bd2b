using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;

namespace IPoint.Common.BL
{
    // Article enquiry (ConsultaArticulo) and consolidated stock: prices, stock and pictures of one SKU.
    public partial class CommonFacade
    {
        ServerFacade Server => (ServerFacade)this;

        /// <summary>The SKU by key or bar code as an invoice takes it; onlyActive leaves out inactive or blocked ones.</summary>
        public SKUEmpresa GetSKUEmpersaForFacturacion(EntityID<SKUEmpresa> id, string codigo, List<Calidad> calidades, List<UnidadGestion> unidadesGestion, bool onlyActive)
            => Server.GetSKUEmpersaForFacturacion(id, codigo, calidades, unidadesGestion, !onlyActive);

        /// <summary>The SKU's selling price (without VAT) at the branch, in the company's local currency.</summary>
        public decimal GetPrecioSKUEmpresaRetail(long idSKUEmpresa, Sucursal sucursal, QueryHelper qh = null)
            => Run(qh, q => Server.GetPrecioSKUEmpresaRetail(idSKUEmpresa, null, Server.GetMonedaLocal(q), null, sucursal, q));

        /// <summary>The selling price (without VAT) at the session's branch of each SKU that has one.</summary>
        public List<KeyValuePair<long, decimal>> GetPreciosSKUsEmpresaForSales(List<long> idsSKUEmpresa, QueryHelper qh = null)
            => Run(qh, q =>
            {
                var res = new List<KeyValuePair<long, decimal>>();
                foreach (var id in idsSKUEmpresa.Distinct())
                    try { res.Add(new KeyValuePair<long, decimal>(id, GetPrecioSKUEmpresaRetail(id, Server.Sucursal, q))); }
                    catch (PrecioNotFoundException) { }
                return res;
            });

        /// <summary>The SKU's stock at the branch (all its deposits together), with its projected parts.</summary>
        public ConsultaStock GetConsultaStockSKUEmpresa(SKUEmpresa sku, long idSucursal, bool groupDeposito, QueryHelper qh = null)
            => Run(qh, q =>
            {
                var idProducto = Server.GetProductoID(new EntityID<ProductoEmpresa>(sku.IDProductoEmpresa.Value), q);
                var res = idProducto == null ? null : Server.GetConsultaStockSKUsEmpresa(new List<long> { idProducto.Value }, new List<long> { idSucursal }, true, q)
                    .FirstOrDefault(x => x.IDSkuEmpresa == sku.ID);
                return res ?? new ConsultaStock { SKUEmpresaData = (SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(sku) };
            });

        /// <summary>Stock of each SKU of the company product at the session's branch (all the company's without one).</summary>
        public List<ConsultaStock> GetConsultaStockProducto(long idProductoEmpresa) => Server.GetConsultaStockProducto(idProductoEmpresa, false, null);

        /// <summary>Stock, on hand and projected, of each SKU of the company product at every branch of its company.</summary>
        public List<ConsultaStock> GetConsolidadoStock(EntityID<ProductoEmpresa> producto, QueryHelper qh = null)
            => Run(qh, q =>
            {
                var idProducto = Server.GetProductoID(producto, q);
                return idProducto == null ? new List<ConsultaStock>() : Server.GetConsultaStockSKUsEmpresa(new List<long> { idProducto.Value }, null, true, q);
            });

        /// <summary>The key of the product's row of the session company, or null.</summary>
        public EntityID<ProductoEmpresa> GetProductoEmpresaID(EntityID<Producto> producto, QueryHelper qh = null)
            => GetProductoEmpresa(producto, qh).GetEntityID();

        /// <summary>The address of a stored picture, or null when it has none.</summary>
        public string GetURLImage(EntityID<Imagen> imagen)
            => imagen != null && GetURLImages(new List<EntityID<Imagen>> { imagen }).TryGetValue(imagen.ID, out var url) ? url : null;

        /// <summary>The product's first picture of the variant (colour), else its main picture, else its first one; null without any.</summary>
        public Imagen GetImagenProductoVariante(long? idProducto, long? idVariante, QueryHelper qh = null)
            => Run(qh, q =>
            {
                var id = Store.Scalar(q, "SELECT COALESCE((SELECT \"IDImagen\" FROM \"ProductoImagen\" WHERE \"IDProducto\" = @p0 AND \"IDCategoriaVariante\" = @p1::bigint " +
                    "ORDER BY \"NroImagen\" LIMIT 1), (SELECT \"IDImagenPrincipal\" FROM \"Producto\" WHERE \"IDProducto\" = @p0), " +
                    "(SELECT \"IDImagen\" FROM \"ProductoImagen\" WHERE \"IDProducto\" = @p0 ORDER BY \"NroImagen\" LIMIT 1))", idProducto, idVariante);
                return id is long l ? GetObjectByID<Imagen>(l, q) : null;
            });
    }
}
