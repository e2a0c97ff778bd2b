/*
 * Builds two views for the product card. GetCategoriasDeUnidadGestion walks a management unit up
 * through its parent units and collects each level's categories. ConsultaStockProducto loads a
 * company product with its SKUs and picks the branches to show. It then runs two aggregate SQL
 * queries, one over stock movements per SKU and branch and one over open order lines. Finally it
 * pairs every SKU with every branch in memory, giving one ConsultaStock row per pair. Each view
 * runs inside a single Run call, so all of its queries share one QueryHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // Product card: categories of a management unit, stock of a company product by branch.
    public partial class ServerFacade
    {
        /// <summary>The categories that the unit and its parent units give their products, in display order.</summary>
        public List<CategoriaProducto> GetCategoriasDeUnidadGestion(EntityID<UnidadGestion> id, QueryHelper qh = null)
            => Run(qh, q =>
            {
                var res = new List<CategoriaProducto>();
                // A null id gives an empty list, because the loop never starts.
                long? idUnidad = id?.ID;
                // Units already visited stop the walk, so a cycle in the parent chain ends instead
                // of looping.
                var vistas = new HashSet<long>();
                while (idUnidad.HasValue && vistas.Add(idUnidad.Value))
                {
                    // Within a unit, categories come in OrdenDespliegue order. The walk starts at
                    // the given unit, so a category already added from a lower unit keeps its
                    // earlier position over its parents' order. Categories that are null or
                    // already present are skipped.
                    foreach (var e in Store.GetAll<EstructuraUnidadGestion>(q, false, false, new System.Linq.Expressions.LambdaExpression[]
                        { (System.Linq.Expressions.Expression<Func<EstructuraUnidadGestion, object>>)(x => x.Categoria) },
                        "\"IDUnidadGestion\" = @p0", idUnidad.Value).OrderBy(x => x.OrdenDespliegue))
                        if (e.Categoria != null && !res.Any(c => c.ID == e.Categoria.ID)) res.Add(e.Categoria);
                    // Moves to the parent unit. A missing unit or a null parent key ends the walk.
                    idUnidad = Store.GetAll<UnidadGestion>(q, false, false, null, "\"IDUnidadGestion\" = @p0", idUnidad.Value).FirstOrDefault()?.GetFK("IDUnidadGestionPadre");
                }
                return res;
            });

        /// <summary>
        /// Stock of each SKU of the company product at each branch (the session's, or the given ones, or all of the company's).
        /// Projected stock adds the open branch orders (to receive, to send, in transit) and the unresolved holds.
        /// </summary>
        public List<ConsultaStock> GetConsultaStockProducto(long idProductoEmpresa, bool esTeorico, List<long> idsSucursales, QueryHelper qh = null)
            => ConsultaStockProducto(idProductoEmpresa, esTeorico, idsSucursales, true, qh);

        // deSesion: a session with a branch sees only that branch's stock.
        List<ConsultaStock> ConsultaStockProducto(long idProductoEmpresa, bool esTeorico, List<long> idsSucursales, bool deSesion, QueryHelper qh)
            => Run(qh, q =>
            {
                var pe = GetObjectByID<ProductoEmpresa>(idProductoEmpresa, q, false, x => x.Producto.ValoresCategoria, x => x.SKUsEmpresa[0].SKU.Talle,
                    x => x.SKUsEmpresa[0].SKU.Valores, x => x.SKUsEmpresa[0].Calidad, x => x.SKUsEmpresa[0].CodigosBarras);
                // An unknown product yields an empty list, not an error.
                if (pe == null) return new List<ConsultaStock>();
                // With deSesion and a session branch, only that branch is shown and idsSucursales
                // is ignored. Otherwise all of the company's branches are used, limited to
                // idsSucursales unless it is null, and sorted by code.
                var sucursales = deSesion && Sucursal != null ? new List<Sucursal> { Sucursal }
                    : Store.GetAll<Sucursal>(q, false, false, null, "\"IDEmpresa\" = @p0 AND (@p1::bigint[] IS NULL OR \"IDSucursal\" = ANY(@p1))",
                        pe.IDEmpresa, idsSucursales?.ToArray()).OrderBy(x => x.Codigo).ToList();
                var ids = sucursales.Select(x => x.ID).ToArray();
                string join = "JOIN \"SKUEmpresa\" se ON se.\"IDSKUEmpresa\" = m.\"IDSKUEmpresa\" ";
                // Returns one row per SKU and branch. Column c is the net sum of movement
                // quantities over all the branch's deposit locations, and h is the absolute sum of
                // hold movements not yet audited. A SKU and branch pair with no movements gets no
                // row.
                var stock = Store.Rows(q, "SELECT m.\"IDSKUEmpresa\" AS k, d.\"IDSucursal\" AS s, sum(m.\"Cantidad\") AS c, " +
                    "sum(CASE WHEN m.\"EsHold\" AND NOT m.\"Auditado\" THEN abs(m.\"Cantidad\") ELSE 0 END) AS h FROM \"MovimientoStock\" m " + join +
                    "JOIN \"DepositoUbicacion\" u ON u.\"IDDepositoUbicacion\" = m.\"IDDepositoUbicacion\" JOIN \"Deposito\" d ON d.\"IDDeposito\" = u.\"IDDeposito\" " +
                    "WHERE se.\"IDProductoEmpresa\" = @p0 AND d.\"IDSucursal\" = ANY(@p1) GROUP BY 1, 2", idProductoEmpresa, ids);
                // Order lines are read only for the projected view and are not limited to the
                // chosen branches, because each is matched below by origin or destination.
                // Grouping keeps origin, destination and state apart so each figure can pick its
                // own rows.
                var pedidos = !esTeorico ? new List<Dictionary<string, object>>() : Store.Rows(q,
                    "SELECT m.\"IDSKUEmpresa\" AS k, p.\"IDSucursalOrigen\" AS o, p.\"IDSucursalDestino\" AS d, p.\"EstadoPedido\" AS e, sum(m.\"Cantidad\") AS c " +
                    "FROM \"PedidoLinea\" m JOIN \"Pedido\" p ON p.\"IDPedido\" = m.\"IDPedido\" " + join +
                    "WHERE se.\"IDProductoEmpresa\" = @p0 AND p.\"EstadoPedido\" IN (@p1, @p2, @p3) GROUP BY 1, 2, 3, 4",
                    idProductoEmpresa, (int)EstadoPedido.Nuevo, (int)EstadoPedido.Pendiente, (int)EstadoPedido.Confirmado);
                // Summing no rows gives 0, so a branch with no matching orders shows zeros.
                Func<IEnumerable<Dictionary<string, object>>, double> sum = rows => rows.Sum(r => Convert.ToDouble(r["c"]));
                var res = new List<ConsultaStock>();
                foreach (var se in pe.SKUsEmpresa.OrderBy(x => x.SKU?.Codigo))
                {
                    se.ProductoEmpresa = pe;
                    var data = (SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(se);
                    // For each category the product has values in, this takes the SKU's own value
                    // if it has one, else the product's, and then appends the SKU's remaining
                    // values. GroupBy keeps the first value per category, so a SKU value overrides
                    // the product value for the same category.
                    data.ValoresCategoria = pe.Producto.ValoresCategoria.Select(v => v.IDCategoria).Distinct()
                        .Select(c => se.SKU?.GetValorCategoria(new CategoriaProducto { ID = c.Value }) ?? pe.Producto.GetValorCategoria(new EntityID<CategoriaProducto>(c.Value)))
                        .Concat(se.SKU?.Valores ?? new TrackableCollection<ValorCategoria>())
                        .GroupBy(v => v.IDCategoria).Select(g => g.First())
                        .Select(v => new TuplaCategoriaValor { IDCategoria = v.IDCategoria ?? 0, Codigo = v.Codigo, Valor = v.Valor }).ToList();
                    foreach (var s in sucursales)
                    {
                        // No matching movement row means no stock movement, which is reported as
                        // 0.
                        var st = stock.FirstOrDefault(r => (long)r["k"] == se.ID && (long)r["s"] == s.ID);
                        var ps = pedidos.Where(r => (long)r["k"] == se.ID).ToList();
                        // of(col, confirmado) picks order rows whose origin (o) or destination (d)
                        // is this branch and whose state is, or is not, Confirmado. Rows with a
                        // null branch are skipped. For example, a Nuevo or Pendiente order to this
                        // branch counts as ordered, while a Confirmado order from it counts as in
                        // transit to send.
                        Func<string, bool, IEnumerable<Dictionary<string, object>>> of = (col, confirmado)
                            => ps.Where(r => r[col] is long l && l == s.ID && ((int)r["e"] == (int)EstadoPedido.Confirmado) == confirmado);
                        // Deposit stock is always filled in. Reserved stock from unaudited holds
                        // appears only in the projected view.
                        res.Add(new ConsultaStock
                        {
                            SKUEmpresaData = data, Sucursal = s,
                            CantidadDeposito = st == null ? 0 : Convert.ToDouble(st["c"]),
                            CantidadReservada = esTeorico && st != null ? Convert.ToDouble(st["h"]) : 0,
                            CantidadPedida = sum(of("d", false)), CantidadARemitir = sum(of("o", false)),
                            CantidadTransitoRecibir = sum(of("d", true)), CantidadTransitoEnviar = sum(of("o", true))
                        });
                    }
                }
                return res;
            });
    }
}
