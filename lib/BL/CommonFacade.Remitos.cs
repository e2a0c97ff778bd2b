/*
 * Saves stock documents and writes the stock movements they cause. A remito between two deposits
 * subtracts stock at the origin when it is first saved and adds it at the destination when a sent
 * remito is received. A partial delivery order adds its delivered quantities once. Each save runs
 * inside a transaction, and every movement is written through MoverStock at a deposit's default
 * location.
 */
using System;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using System.Collections.Generic;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    // Stock documents: remitos between deposits and receipts of supplier deliveries.
    public partial class CommonFacade
    {
        /// <summary>Stores the remito: a new one takes its lines out of the origin deposit, a received one puts them into the destination.</summary>
        public void SaveRemito(Remito remito, AccionRemito accion, QueryHelper qh = null)
        {
            // The checks before Run use only the passed object and fail before any database
            // access.
            if (remito.DepositoOrigen == null || remito.DepositoDestino == null || remito.IDTipoDocumento == 0)
                throw new BusinessException(Messages.Validation_Empty);
            if (remito.DepositoOrigen.ID == remito.DepositoDestino.ID)
                throw new BusinessException(Messages.Stock_TransferenciaMismaUbicacion);
            // At least one line must have a positive quantity. The other lines are still saved,
            // but lines with a quantity of 0 move no stock.
            if (!remito.Lineas.Any(x => x.Cantidad > 0))
                throw new BusinessException(Messages.Stock_SinMovimientos);
            // A remito with ID 0 is new and only subtracts stock. Receiving requires an existing
            // remito in Enviado state together with the Recibir action. Any other save just stores
            // the remito without moving stock.
            bool nuevo = remito.ID == 0, recibir = !nuevo && accion == AccionRemito.Recibir && remito.EstadoRemito == EstadoRemito.Enviado;
            // The quantities are copied from the lines before the transaction starts.
            var lineas = remito.Lineas.Select(x => Tuple.Create(x.IDSKUEmpresa, x.Cantidad)).ToList();
            Run(qh, q => Store.InTransaction(q, () =>
            {
                // Everything is checked before the first row is written.
                var tipoDoc = GetObjectByID<TipoDocumento>(remito.IDTipoDocumento, q);
                // Movimiento throws when the document type has no movement type or the deposit has
                // no default location. Because it runs before Store.Save, such a failure leaves
                // nothing written.
                var salida = nuevo ? Movimiento(q, tipoDoc.TipoMovimientoStockSalida, remito.DepositoOrigen.ID) : null;
                var entrada = recibir ? Movimiento(q, tipoDoc.TipoMovimientoStockEntrada, remito.DepositoDestino.ID) : null;
                if (recibir)
                {
                    remito.EstadoRemito = EstadoRemito.Recibido;
                    remito.FechaRecepcion = DateTime.Now;
                }
                // The remito is saved before the movements because MoverStock reads remito.ID as
                // the movements' document key.
                Store.Save(q, remito);
                if (nuevo) MoverStock(q, lineas, salida.Item1, salida.Item2, remito.ID, remito.Fecha);
                // The entry movements are dated at the reception time set just above.
                if (recibir) MoverStock(q, lineas, entrada.Item1, entrada.Item2, remito.ID, remito.FechaRecepcion.Value);
            }));
        }

        /// <summary>Records the delivered quantities and puts them into the delivery's location with the given movement type.</summary>
        public void RecibirOrdenEntregaParcial(OrdenEntregaParcial orden, EntityID<TipoMovimientoStock> idTipo, QueryHelper qh = null)
        {
            if (orden.DepositoUbicacionIngreso == null || idTipo == null)
                throw new BusinessException(Messages.Validation_Empty);
            // This check stops a delivery from adding its stock twice.
            if (orden.Recibida)
                throw new BusinessException(Messages.Stock_EntregaYaRecibida);
            if (!orden.SKUs.Any(x => x.CantEntregada > 0))
                throw new BusinessException(Messages.Stock_SinMovimientos);
            Run(qh, q => Store.InTransaction(q, () =>
            {
                // An unknown movement type fails inside the transaction, before the order is
                // marked as received.
                var tipo = GetEmptyObjectByID<TipoMovimientoStock>(idTipo.ID, q) ?? throw new BusinessException(Messages.Validation_Empty);
                orden.Recibida = true;
                orden.FechaRecepcionReal = DateTime.Now;
                Store.Save(q, orden);
                // The movements are dated with FechaRecepcionReal and keyed to the order's ID.
                MoverStock(q, orden.SKUs.Select(x => Tuple.Create(x.IDSKUEmpresa, x.CantEntregada)), tipo, orden.DepositoUbicacionIngreso.ID, orden.ID, orden.FechaRecepcionReal.Value);
            }));
        }

        // The movement type of the document and the deposit's default location, where its lines move.
        Tuple<TipoMovimientoStock, long> Movimiento(QueryHelper q, TipoMovimientoStock tipo, long idDeposito)
        {
            // The movement type comes from the document type, and a missing one stops the save.
            if (tipo == null) throw new BusinessException(Messages.Stock_TipoDocumentoSinMovimiento);
            var ubicacion = GetObjectByID<Deposito>(idDeposito, q)?.UbicacionDefault;
            if (ubicacion == null) throw new BusinessException(Messages.Stock_DepositoSinUbicacion);
            return Tuple.Create(tipo, ubicacion.ID);
        }

        // Each quantity is signed by the movement type.
        static void MoverStock(QueryHelper q, IEnumerable<Tuple<long, double>> lineas, TipoMovimientoStock tipo, long idUbicacion, long idDocumento, DateTime fecha)
        {
            // Lines with a quantity of 0 are skipped. Each other quantity is multiplied by the
            // integer value of Signo and stored as a decimal, so the movement type alone decides
            // whether stock goes up or down.
            foreach (var l in lineas.Where(x => x.Item2 != 0))
                Store.Save(q, new MovimientoStock { IDSKUEmpresa = l.Item1, Cantidad = (decimal)(l.Item2 * (int)tipo.Signo), TipoMovimientoStock = tipo,
                    IDDepositoUbicacion = idUbicacion, IDDocumento = idDocumento, Fecha = fecha });
        }
    }
}
