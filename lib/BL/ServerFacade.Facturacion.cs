using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // The invoice simulation: SKU lookup, line prices from the price lists, totals with taxes.
    public partial class ServerFacade
    {
        /// <summary>
        /// The SKU by key or by any of its bar codes, with what an invoice line needs (product, tax, properties,
        /// category values); null when not found, of a quality or management unit not enabled, or inactive/blocked
        /// unless incluirInactivos.
        /// </summary>
        public SKUEmpresa GetSKUEmpersaForFacturacion(EntityID<SKUEmpresa> id, string codigo, List<Calidad> calidades, List<UnidadGestion> unidadesGestion,
            bool incluirInactivos, QueryHelper qh = null) => Run(qh, q =>
        {
            long? idSku = id?.ID;
            if (idSku == null && !string.IsNullOrWhiteSpace(codigo))
                idSku = Filter<CodigoBarra>(q, false, "\"CodigoBarras\" = @p0 AND (@p1::bigint IS NULL OR \"IDSKUEmpresa\" IN (SELECT se.\"IDSKUEmpresa\" FROM \"SKUEmpresa\" se " +
                    "JOIN \"ProductoEmpresa\" pe ON pe.\"IDProductoEmpresa\" = se.\"IDProductoEmpresa\" WHERE pe.\"IDEmpresa\" = @p1))", codigo.Trim(), EmpresaSesion).Select(x => x.IDSKUEmpresa).FirstOrDefault();
            if (idSku == null) return null;
            var sku = GetObjectByID<SKUEmpresa>(idSku.Value, q, false, x => x.SKU.Producto.ValoresCategoria, x => x.SKU.Valores, x => x.SKU.Talle,
                x => x.Calidad, x => x.ProductoEmpresa.ImpuestoIVA, x => x.ProductoEmpresa.Propiedades, x => x.ProductoEmpresa.Producto, x => x.Propiedades, x => x.CodigosBarras);
            if (sku == null) return null;
            if (calidades != null && calidades.Any() && !calidades.Any(c => c.ID == sku.IDCalidad)) return null;
            if (unidadesGestion != null && unidadesGestion.Any() && !unidadesGestion.Any(u => u.ID == sku.SKU?.Producto?.IDUnidadGestion)) return null;
            if (!incluirInactivos && (!sku.Activo || sku.EstadoSKU == EstadoSKU.Bloqueado)) return null;
            return sku;
        });

        /// <summary>
        /// A new invoice line for the SKU: the price given, else its price for the customer, currency, list and branch
        /// (GetPrecioSKUEmpresaRetail); the product's tax; the customer category's discount when aplicarDescuentoCliente;
        /// and the SKU's category values for the rules.
        /// </summary>
        public FacturaLinea CreateLineaFacturaRetail(SKUEmpresa sku, decimal cantidad, ClienteRetail cliente, Moneda moneda, ListaPrecio lista, Sucursal sucursal,
            decimal? precio, List<CategoriaProducto> categorias, bool aplicarDescuentoCliente, string textoLote, QueryHelper qh = null)
        {
            if (sku == null) throw new BusinessException("Seleccione un artículo.");
            if (cantidad == 0) throw new BusinessException("La cantidad no puede ser cero.");
            return Run(qh, q =>
            {
                var precioLista = GetPrecioSKUEmpresaRetail(sku.ID, cliente?.ID, moneda, lista, sucursal, q);
                var impuesto = sku.ProductoEmpresa?.Impuesto;
                var linea = new FacturaLinea
                {
                    InvoiceArticleID = Guid.NewGuid().ToString(), SKUEmpresa = sku, Producto = sku.SKU?.Producto, Cantidad = cantidad,
                    PrecioUnitarioLista = precioLista, PrecioUnitario = precio ?? precioLista, ImpuestoIVA = impuesto, Impuesto = impuesto?.Tasa ?? 0,
                    TextoLote = textoLote
                };
                if (aplicarDescuentoCliente && cliente?.CategoriaClienteReal != null)
                    linea.Descuento = (decimal)GetDescuentoCategoriaCliente(cliente.CategoriaClienteReal, q);
                foreach (var c in categorias ?? new List<CategoriaProducto>())
                    linea.SetValorCategoriaPropertiesForRules(c);
                return linea;
            });
        }

        /// <summary>
        /// The SKU's unit price in the currency: from the list given, else the customer category's list in the branch,
        /// else the category's list, else the branch's lists in force in their search order; the first of them that
        /// prices the SKU (itself or by its base lists) gives it, converted from the list's currency by the latest rates.
        /// </summary>
        public decimal GetPrecioSKUEmpresaRetail(long idSKUEmpresa, long? idClienteRetail, Moneda moneda, ListaPrecio lista, Sucursal sucursal, QueryHelper qh = null)
            => Run(qh, q =>
        {
            var listas = new List<long>();
            if (lista != null) listas.Add(lista.ID);
            if (idClienteRetail != null)
            {
                var cat = GetObjectByID<ClienteFinalRetail>(idClienteRetail.Value, q)?.CategoriaClienteReal;
                if (cat != null)
                {
                    cat = GetObjectByID<CategoriaClienteRetail>(cat.ID, q, false, x => x.Sucursales);
                    listas.AddRange(cat.Sucursales.Where(x => sucursal != null && x.Sucursal?.ID == sucursal.ID && x.ListaPrecio != null).Select(x => x.ListaPrecio.ID));
                    if (cat.ListaPrecio != null) listas.Add(cat.ListaPrecio.ID);
                }
            }
            if (sucursal != null)
            {
                var hoy = GetFechaActual().Date;
                listas.AddRange(Filter<ListaPrecioSucursal>(q, false, "\"IDSucursal\" = @p0 AND \"IDListaPrecio\" IS NOT NULL " +
                        "AND (\"VigenciaDesde\" IS NULL OR \"VigenciaDesde\"::date <= @p1) AND (\"VigenciaHasta\" IS NULL OR \"VigenciaHasta\"::date >= @p1)", sucursal.ID, hoy)
                    .OrderBy(x => x.Ordenbusqueda).Select(x => x.IDListaPrecio.Value));
            }
            foreach (var idLista in listas.Distinct())
            {
                var precio = GetPrecioRealSKUEmpresa(GetListaPreciosWithAllSKUsLoaded(idLista, true, q), idSKUEmpresa);
                if (precio == null) continue;
                var monedaLista = GetObjectByID<ListaPrecio>(idLista, q)?.Moneda;
                if (moneda == null || monedaLista == null || monedaLista.ID == moneda.ID) return precio.Value;
                return Math.Round(precio.Value * Cotizacion(q, monedaLista.ID, sucursal) / Cotizacion(q, moneda.ID, sucursal), 2, MidpointRounding.AwayFromZero);
            }
            throw new PrecioNotFoundException("El artículo no tiene precio en ninguna lista de precios.");
        });

        // The latest selling rate of the currency (of the branch, else general); 1 for the local currency, which has none.
        decimal Cotizacion(QueryHelper q, long idMoneda, Sucursal sucursal)
        {
            var c = Store.Scalar(q, "SELECT \"Venta\" FROM \"MonedaCotizacion\" WHERE \"IDMoneda\" = @p0 AND \"Fecha\" <= @p1 " +
                                    "AND (\"IDSucursal\" IS NULL OR \"IDSucursal\" = @p2) ORDER BY \"IDSucursal\" NULLS LAST, \"Fecha\" DESC LIMIT 1",
                                    idMoneda, GetFechaActual().Date, sucursal?.ID);
            return c == null || c is DBNull || Convert.ToDecimal(c) == 0 ? 1 : Convert.ToDecimal(c);
        }

        /// <summary>The discount in percent of the customer category; 0 without one.</summary>
        public double GetDescuentoCategoriaCliente(CategoriaClienteRetail categoria, QueryHelper qh = null)
            => categoria == null ? 0 : GetObjectByID<CategoriaClienteRetail>(categoria.ID, qh)?.Descuento ?? 0;

        /// <summary>
        /// Brings the invoice's taxes (one per tax and rate: taxed base and amount) and its final total up to date.
        /// Without conDescuentosPromociones the promotion rules' discounts are taken off first, as the plain simulation has none.
        /// </summary>
        public void CalculateFacturaTotals(Factura factura, bool conDescuentosPromociones = false)
        {
            if (!conDescuentosPromociones)
            {
                factura.DescuentoPromoReglas = 0;
                foreach (var l in factura.Lineas) l.DescuentoPromoReglas = 0;
            }
            var factor = factura.FactorNeto;
            foreach (var i in factura.Impuestos.ToList()) factura.Impuestos.Remove(i);
            foreach (var g in factura.Lineas.Where(l => l.Impuesto != 0).GroupBy(l => (Nombre: l.ImpuestoIVA?.Nombre, Tasa: l.Impuesto)).OrderBy(g => g.Key.Tasa))
                factura.Impuestos.Add(new FacturaImpuesto
                {
                    Nombre = g.Key.Nombre, Tasa = g.Key.Tasa, Base = Math.Round(g.Sum(l => l.ImporteLinea) * factor, 2, MidpointRounding.AwayFromZero),
                    Importe = g.Sum(l => Math.Round(l.ImporteLinea * factor * l.Impuesto / 100, 2, MidpointRounding.AwayFromZero))
                });
            factura.TotalFinalIVAInc = factura.Total;
        }

        /// <summary>Stores the invoice as a simulation, with its lines, totals and taxes.</summary>
        public void CreateSimulacionFactura(Factura factura)
        {
            if (!factura.Lineas.Any()) throw new BusinessException("La factura no tiene artículos.");
            if (factura.Lineas.Any(l => l.Cantidad == 0)) throw new BusinessException("Hay líneas con cantidad cero.");
            factura.EsSimulacion = true;
            foreach (var l in factura.Lineas) if (l.Producto == null) l.Producto = l.SKUEmpresa?.SKU?.Producto;
            CalculateFacturaTotals(factura, true);
            Run(null, q => Store.InTransaction(q, () => Store.Save(q, factura)));
        }

        /// <summary>End customers by name, code (document or key), surname or document; exacto compares whole texts.</summary>
        public List<ClienteFinalRetailSelectionData> GetClientesRetailByFilters(string nombre, string codigo, string apellido, string documentoIdentidad,
            string numeroRegistroImpositivo, string email, bool exacto, bool soloContado, CategoriaClienteRetail categoria, int? maxResultados, QueryHelper qh = null)
        {
            string T(string s) => string.IsNullOrWhiteSpace(s) ? null : exacto ? s.Trim() : "%" + s.Trim() + "%";
            string Cond(string col, int p) => "(@p" + p + "::text IS NULL OR \"" + col + "\" " + (exacto ? "=" : "ILIKE") + " @p" + p + ")";
            var where = Cond("Nombre", 0) + " AND " + Cond("Apellido", 2) + " AND " + Cond("DocumentoIdentidad", 3) + " AND " + Cond("NumeroRegistroImpositivo", 4) +
                        " AND " + Cond("Email", 5) + " AND (@p1::text IS NULL OR \"DocumentoIdentidad\" = @p1 OR \"IDClienteFinalRetail\"::text = @p1)" +
                        " AND (NOT @p6 OR \"Contado\") AND (@p7::bigint IS NULL OR \"IDCategoriaClienteReal\" = @p7)";
            var list = Filter<ClienteFinalRetail>(qh, false, where, T(nombre), string.IsNullOrWhiteSpace(codigo) ? null : codigo.Trim(), T(apellido),
                    T(documentoIdentidad), T(numeroRegistroImpositivo), T(email), soloContado, categoria?.ID)
                .OrderBy(x => x.Nombre).ThenBy(x => x.ID)
                .Select(x => new ClienteFinalRetailSelectionData { ID = x.ID, Codigo = x.DocumentoIdentidad, Nombre = x.Nombre, Apellido = x.Apellido, DocumentoIdentidad = x.DocumentoIdentidad });
            return (maxResultados.HasValue ? list.Take(maxResultados.Value) : list).ToList();
        }
    }
}
