using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    // Add-product wizard: management units, product codes, pictures and supplier orders.
    public partial class CommonFacade
    {
        /// <summary>The top-level management units, by name.</summary>
        public List<UnidadGestion> GetFirstLevelUnidadesGestion(QueryHelper qh)
            => Filter<UnidadGestion>(qh, false, "\"Nivel\" = 1").OrderBy(x => x.Nombre).ToList();

        /// <summary>The next free number for a product code with this prefix: the highest numeric rest of the stored codes plus one.</summary>
        public string GetNextNumeroProducto(string prefijo, QueryHelper qh = null)
            => Run(qh, q =>
            {
                prefijo = prefijo ?? "";
                var max = Store.Scalar(q, "SELECT max(substr(\"Codigo\", @p0)::numeric) FROM \"Producto\" WHERE left(\"Codigo\", @p1) = @p2 AND substr(\"Codigo\", @p0) ~ '^[0-9]+$'",
                                       prefijo.Length + 1, prefijo.Length, prefijo);
                return (max == null || max is DBNull ? 1 : Convert.ToInt64(max) + 1).ToString();
            });

        /// <summary>Stores a picture of the library; the data gets its key.</summary>
        public void SaveImagen(ImagenSelectionData data)
        {
            var img = new Imagen { Nombre = data.Nombre, Image = data.Img };
            Run(null, q =>
            {
                Store.Save(q, img);
                Store.Execute(q, "UPDATE \"Imagen\" SET \"Thumbnail\" = @p0 WHERE \"IDImagen\" = @p1", data.Thumbnail, img.ID);
            });
            data.ID = img.ID;
        }

        /// <summary>
        /// Stores a supplier order. Its partial deliveries that carry a reception date are received at once:
        /// their quantities enter their location with the system's movement type INGRESO_ORDEN.
        /// </summary>
        public void SaveOrden(Orden orden, QueryHelper qh = null)
        {
            if (orden.Proveedor == null && orden.IDProveedor == null || orden.SucursalRecepcion == null)
                throw new BusinessException(Messages.Validation_Empty);
            if (!orden.SKUs.Any(x => x.Cantidad > 0))
                throw new BusinessException(Messages.Stock_SinMovimientos);
            var recibir = orden.EntregasParciales.Where(x => x.FechaRecepcionReal != null && !x.Recibida).ToList();
            if (recibir.Any(x => x.DepositoUbicacionIngreso == null))
                throw new BusinessException(Messages.Stock_DepositoSinUbicacion);
            Run(qh, q => Store.InTransaction(q, () =>
            {
                TipoMovimientoStock tipo = null;
                if (recibir.Any())
                    tipo = Store.GetAll<TipoMovimientoStock>(q, false, false, null, "\"Codigo\" = @p0", "INGRESO_ORDEN").FirstOrDefault()
                           ?? throw new BusinessException(Messages.Stock_TipoDocumentoSinMovimiento);
                recibir.ForEach(x => x.Recibida = true);
                Store.Save(q, orden);
                foreach (var e in recibir)
                    MoverStock(q, e.SKUs.Select(x => Tuple.Create(x.SKUEmpresa?.ID ?? x.IDSKUEmpresa, x.CantEntregada)), tipo, e.DepositoUbicacionIngreso.ID, e.ID, e.FechaRecepcionReal.Value);
            }));
        }

        /// <summary>The orders of the type, optionally by supplier order number, only pending ones, supplier and date range.</summary>
        public List<Orden> GetOrdenesByFilter(string nroOrdenProveedor, TipoOrden tipo, bool soloPendientes, EntityID<Proveedor> proveedor,
                                              DateTime? desde, DateTime? hasta, QueryHelper qh = null)
            => Filter<Orden>(qh, false, "\"TipoOrden\" = @p0 AND (@p1::text IS NULL OR \"NroOrdenProveedor\" = @p1) AND (@p2::bigint IS NULL OR \"IDProveedor\" = @p2) " +
                "AND (@p3::timestamp IS NULL OR \"Fecha\" >= @p3) AND (@p4::timestamp IS NULL OR \"Fecha\" < @p4) " +
                "AND (NOT @p5 OR EXISTS (SELECT 1 FROM \"OrdenEntregaParcial\" e WHERE e.\"IDOrden\" = \"Orden\".\"IDOrden\" AND NOT e.\"Recibida\"))",
                (int)tipo, nroOrdenProveedor, proveedor?.ID, desde, hasta?.Date.AddDays(1), soloPendientes).OrderByDescending(x => x.Fecha).ToList();
    }
}
