using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>As ActualizarCostosFacturas(fechaDesde, soloSinCostear), for the lines of one company product only.</summary>
        public int ActualizarCostosFacturas(DateTime fechaDesde, bool soloSinCostear, long idProductoEmpresa)
            => Run(null, q => Store.Execute(q,
                "UPDATE \"FacturaLinea\" fl SET \"Costo\" = c.\"CostoValor\" FROM \"Factura\" f, \"Sucursal\" s, \"ProductoEmpresa\" pe JOIN \"Costo\" c ON c.\"IDCosto\" = pe.\"IDCosto\" " +
                "WHERE fl.\"IDFactura\" = f.\"IDFactura\" AND s.\"IDSucursal\" = f.\"IDSucursal\" AND pe.\"IDProducto\" = fl.\"IDProducto\" " +
                "AND pe.\"IDEmpresa\" = s.\"IDEmpresa\" AND f.\"FechaDocumento\" >= @p0 AND (NOT @p1 OR fl.\"Costo\" IS NULL) AND pe.\"IDProductoEmpresa\" = @p2",
                fechaDesde.Date, soloSinCostear, idProductoEmpresa));

        /// <summary>Size sets whose code contains the text (an empty text matches all), with their sizes; the exact code first.</summary>
        /// <remarks>Generic so that a null second argument still means GetTalleriasByFilters(nombre, codigo).</remarks>
        public List<TalleriaSelectionData> GetTalleriasByFilters<TQ>(string codigo, TQ qh) where TQ : QueryHelper
            => GetAllObject<TalleriaProducto>(qh)
                .Where(x => string.IsNullOrWhiteSpace(codigo) || (x.Codigo ?? "").ToUpper().Contains(codigo.Trim().ToUpper()))
                .OrderBy(x => !string.Equals(x.Codigo?.Trim(), codigo?.Trim(), StringComparison.OrdinalIgnoreCase)).ThenBy(x => x.Nombre)
                .Select(x => new TalleriaSelectionData { ID = x.ID, Codigo = x.Codigo, Nombre = x.Nombre, Talles = x.Talles.OrderBy(t => t.Orden).ToList() }).ToList();

        /// <summary>Adds a value with no colour to the category, under the parent value (null for a root category).</summary>
        public ValorCategoria AddValorToCategoria(EntityID<CategoriaProducto> categoria, string codigo, string valor, EntityID<ValorCategoria> valorPadre)
            => AddValorToCategoria(categoria, codigo, valor, valorPadre?.ID, null);

        /// <summary>The header of a purchase invoice as the product screen shows its last purchase.</summary>
        public FacturaCompraSelectionData GetDatosCabezalFacturaCompra(EntityID<FacturaCompra> factura, QueryHelper qh = null)
        {
            var f = GetObjectByID<FacturaCompra>(factura.ID, qh, true);
            return f == null ? null : new FacturaCompraSelectionData
            {
                ID = f.ID, Fecha = f.Fecha, FechaDocumento = f.Fecha, SerieInterna = f.Serie, NumeroInterno = f.Numero,
                ProveedorNombre = f.ProveedorNombre, Total = f.Total, Moneda = f.Moneda?.Nombre
            };
        }

        /// <summary>The gallery of a product; each picture's Thumbnail is the picture reduced to fit alto x ancho.</summary>
        public List<ProductoImagen> GetProductoImagenes(EntityID<Producto> producto, int alto, int ancho)
        {
            var imagenes = GetProductoImagenes(producto);
            foreach (var i in imagenes)
                if (i.Imagen?.Img != null && i.Imagen.Img.Length > 0) i.Imagen.Thumbnail = Reducir(i.Imagen.Img, alto, ancho);
            return imagenes;
        }

        static byte[] Reducir(byte[] img, int alto, int ancho)
        {
            using (var input = new MemoryStream(img))
            using (var original = Image.FromStream(input))
            {
                double f = Math.Min(1, Math.Min((double)alto / original.Height, (double)ancho / original.Width));
                using (var reducida = new Bitmap(original, Math.Max(1, (int)(original.Width * f)), Math.Max(1, (int)(original.Height * f))))
                using (var output = new MemoryStream())
                {
                    reducida.Save(output, ImageFormat.Png);
                    return output.ToArray();
                }
            }
        }
    }
}
