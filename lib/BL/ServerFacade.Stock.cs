/*
 * Writes stock movements and reads stock as the sum of movements; movements are never updated in
 * place. CheckMovimiento validates a batch before anything is inserted. CreatePedidos groups
 * replenishment or rotation lines into unsaved orders, and SavePedidos stores them and writes the
 * new keys back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // Stock: movements, stock by SKU and location, branch orders, SKU levels per branch.
    public partial class ServerFacade
    {
        /// <summary>Moves each SKU (key) by its quantity at the location, signed by the movement type.</summary>
        public void CreateMovimientosStock(Dictionary<long, double> movimientos, EntityID<TipoMovimientoStock> idTipo, EntityID<DepositoUbicacion> idUbicacion,
            long? idDocumento, DateTime fecha, string observaciones, QueryHelper qh = null)
        {
            // The check runs inside the transaction, so a rejected batch inserts nothing.
            Run(qh, q => Store.InTransaction(q, () =>
            {
                var tipo = CheckMovimiento(movimientos, idTipo, idUbicacion, idDocumento, q);
                // Zero quantities are skipped. The type's sign is applied here: 3 with a Signo
                // that casts to -1 is stored as -3.
                foreach (var m in movimientos.Where(x => x.Value != 0))
                    InsertMovimiento(q, m.Key, m.Value * (int)tipo.Signo, tipo, idUbicacion.ID, idDocumento, fecha, observaciones);
            }));
        }

        /// <summary>Takes each SKU's quantity out of one location and puts it into another.</summary>
        public void TransferirStockEntreUbicaciones(Dictionary<long, double> movimientos, EntityID<TipoMovimientoStock> idTipo, EntityID<DepositoUbicacion> idOrigen,
            EntityID<DepositoUbicacion> idDestino, long? idDocumento, DateTime fecha, string observaciones, QueryHelper qh = null)
        {
            // A destination is required and must differ from the origin. A null origin passes here
            // but fails in CheckMovimiento.
            if (idDestino == null || idOrigen != null && idOrigen.ID == idDestino.ID)
                throw new BusinessException(Messages.Stock_TransferenciaMismaUbicacion);
            Run(qh, q => Store.InTransaction(q, () =>
            {
                // The batch is checked against the origin location.
                var tipo = CheckMovimiento(movimientos, idTipo, idOrigen, idDocumento, q);
                foreach (var m in movimientos.Where(x => x.Value != 0))
                {
                    // The pair nets to zero: -qty at the origin and +qty at the destination. The
                    // type's Signo is not applied.
                    InsertMovimiento(q, m.Key, -m.Value, tipo, idOrigen.ID, idDocumento, fecha, observaciones);
                    InsertMovimiento(q, m.Key, m.Value, tipo, idDestino.ID, idDocumento, fecha, observaciones);
                }
            }));
        }

        TipoMovimientoStock CheckMovimiento(Dictionary<long, double> movimientos, EntityID<TipoMovimientoStock> idTipo, EntityID<DepositoUbicacion> idUbicacion, long? idDocumento, QueryHelper q)
        {
            // A null dictionary, or one whose quantities are all zero, is refused.
            if (movimientos == null || !movimientos.Any(x => x.Value != 0))
                throw new BusinessException(Messages.Stock_SinMovimientos);
            // A null type ID and an unknown type both leave tipo null and give the same error.
            var tipo = idTipo == null ? null : GetEmptyObjectByID<TipoMovimientoStock>(idTipo.ID, q);
            if (tipo == null || idUbicacion == null)
                throw new BusinessException(Messages.Validation_Empty);
            // Types flagged RequiereDocumento need a document ID.
            if (tipo.RequiereDocumento && idDocumento == null)
                throw new BusinessException(string.Format(Messages.Stock_TipoMovimientoRequiereDocumento, tipo.Descripcion));
            return tipo;
        }

        /// <summary>
        /// The double quantity is converted to decimal for storage.
        /// </summary>
        static void InsertMovimiento(QueryHelper q, long idSKU, double cantidad, TipoMovimientoStock tipo, long idUbicacion, long? idDocumento, DateTime fecha, string observaciones)
            => Store.Save(q, new MovimientoStock { IDSKUEmpresa = idSKU, Cantidad = (decimal)cantidad, TipoMovimientoStock = tipo, IDDepositoUbicacion = idUbicacion,
                IDDocumento = idDocumento, Fecha = fecha, Observaciones = observaciones });

        /// <summary>Stock of each SKU: the sum of its movements at the location, or at every location of the branches.</summary>
        public Dictionary<long, double> GetStockSKUsEmpresa(List<long> idsSKUs, long? idDepositoUbicacion, List<long> idsSucursales = null, QueryHelper qh = null)
        {
            // A null @p1 means every location and a null @p2 means every branch. SKUs with no
            // movement give no row.
            var sql = "SELECT m.\"IDSKUEmpresa\", sum(m.\"Cantidad\") AS s FROM \"MovimientoStock\" m JOIN \"DepositoUbicacion\" u USING (\"IDDepositoUbicacion\") " +
                      "JOIN \"Deposito\" d ON d.\"IDDeposito\" = u.\"IDDeposito\" WHERE m.\"IDSKUEmpresa\" = ANY(@p0) AND (@p1::bigint IS NULL OR u.\"IDDepositoUbicacion\" = @p1) " +
                      "AND (@p2::bigint[] IS NULL OR d.\"IDSucursal\" = ANY(@p2)) GROUP BY m.\"IDSKUEmpresa\"";
            var rows = Run(qh, q => Store.Rows(q, sql, idsSKUs.ToArray(), idDepositoUbicacion, idsSucursales?.ToArray()));
            // Every requested SKU gets a key, with 0 when it has no row. Distinct keeps
            // ToDictionary from throwing on repeated IDs.
            return idsSKUs.Distinct().ToDictionary(x => x, x => Convert.ToDouble(rows.FirstOrDefault(r => (long)r["IDSKUEmpresa"] == x)?["s"] ?? 0d));
        }

        /// <summary>One order per destination: the lines (SKU, destination, quantity) that the origin sends.</summary>
        public List<PedidoSelectionData> CreatePedidosFromReposicionLocales(EntityID<Sucursal> idSucursalOrigen, List<Tuple<long, long, double>> lineas)
            => CreatePedidos(lineas.Select(x => Tuple.Create(x.Item1, idSucursalOrigen.ID, x.Item2, x.Item3)));

        /// <summary>One order per origin and destination of the rotation's moves (SKU, origin, destination, quantity).</summary>
        public List<PedidoSelectionData> CreatePedidosFromRotacionStock(List<Tuple<EntityID<SKUEmpresa>, EntityID<Sucursal>, EntityID<Sucursal>, double>> movimientos)
            => CreatePedidos(movimientos.Select(x => Tuple.Create(x.Item1.ID, x.Item2.ID, x.Item3.ID, x.Item4)));

        /// <summary>
        /// Each tuple holds SKU, origin branch, destination branch and quantity. The orders are
        /// built in memory only.
        /// </summary>
        List<PedidoSelectionData> CreatePedidos(IEnumerable<Tuple<long, long, long, double>> lineas)
        {
            // An origin or destination ID not among the branches throws KeyNotFoundException at
            // the indexer below.
            var sucursales = GetAllEmptyObject<Sucursal>().ToDictionary(x => x.ID);
            var res = new List<PedidoSelectionData>();
            // Lines with zero or negative quantities are dropped, and the rest are grouped into
            // one order per origin–destination pair.
            foreach (var g in lineas.Where(x => x.Item4 > 0).GroupBy(x => new { Origen = x.Item2, Destino = x.Item3 }))
            {
                // Throws for a pair whose origin equals its destination.
                if (g.Key.Origen == g.Key.Destino)
                    throw new BusinessException(Messages.Stock_PedidoMismaSucursal);
                var p = new PedidoSelectionData { EstadoPedido = EstadoPedido.Nuevo, SucursalOrigen = sucursales[g.Key.Origen], SucursalDestino = sucursales[g.Key.Destino] };
                // Repeated SKUs in one order are summed: SKU 7 with 2 and 3 becomes one line of 5.
                foreach (var l in g.GroupBy(x => x.Item1))
                    p.Lineas.Add(new PedidoSelectionData.PedidoLineaSelectionData { PedidoData = p, IDSKUEmpresa = l.Key, Cantidad = l.Sum(x => x.Item4) });
                res.Add(p);
            }
            return res;
        }

        /// <summary>Stores each order with its lines and state; the order data gets the new key.</summary>
        public void SavePedidos(List<PedidoSelectionData> pedidos, QueryHelper qh = null)
        {
            // Every order in the batch gets the same timestamp.
            var fecha = DateTime.Now;
            Run(qh, q => Store.InTransaction(q, () =>
            {
                foreach (var p in pedidos)
                {
                    // An order with no lines aborts the whole batch inside the transaction.
                    if (!p.Lineas.Any()) throw new BusinessException(Messages.Stock_PedidoSinLineas);
                    var e = new Pedido { Fecha = fecha, EstadoPedido = p.EstadoPedido, IDSucursalOrigen = p.SucursalOrigen.ID, IDSucursalDestino = p.SucursalDestino.ID };
                    foreach (var l in p.Lineas) e.Lineas.Add(new PedidoLinea { IDSKUEmpresa = l.IDSKUEmpresa, Cantidad = l.Cantidad });
                    Store.Save(q, e);
                    // The stored key is copied back so the caller's order data refers to the saved
                    // order.
                    p.ID = e.ID;
                }
            }));
        }

        /// <summary>The minimum, maximum and order point of the SKUs at the branches.</summary>
        public List<SKUSucursal> GetSKUsSucursal(List<long> idsSKUs, List<long> idsSucursales, QueryHelper qh = null)
            => Filter<SKUSucursal>(qh, false, "\"IDSKUEmpresa\" = ANY(@p0) AND \"IDSucursal\" = ANY(@p1)", idsSKUs.ToArray(), idsSucursales.ToArray());
    }
}
