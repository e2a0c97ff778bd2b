/*
 * Lists held stock movements that have not been audited yet, and resolves each one by confirming
 * or rejecting the shortage it records. Both resolutions run in one transaction: AuditarHold loads
 * the hold, refuses it unless it is a hold still waiting, and marks it audited with the comment.
 * NewMovimientoHold then writes the follow-up movements. Each follow-up copies the hold's
 * location, deposit and SKU, is already audited, and points back to the hold. Its quantity is
 * signed by the type's Signo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>Held movements not yet audited, by date range, deposit and product.</summary>
        public List<MovimientoStockSelectionData> GetAllMovimientosHoldSinAuditar(DateTime? desde, DateTime? hasta, EntityID<Deposito> deposito, EntityID<ProductoEmpresa> producto)
        {
            // A null parameter switches its filter off. The end date covers its whole day: for
            // hasta = the 10th at 15:00, @p1::date + 1 is the 11th at 00:00, so every movement
            // dated the 10th is included. The product filter matches any SKU of that company
            // product.
            var where = "\"EsHold\" AND NOT \"Auditado\" AND (@p0::timestamp IS NULL OR \"Fecha\" >= @p0) AND (@p1::timestamp IS NULL OR \"Fecha\" < @p1::date + 1)" +
                        " AND (@p2::bigint IS NULL OR \"IDDeposito\" = @p2) AND (@p3::bigint IS NULL OR \"IDSKUEmpresa\" IN" +
                        " (SELECT \"IDSKUEmpresa\" FROM \"SKUEmpresa\" WHERE \"IDProductoEmpresa\" = @p3))";
            // Bar codes and the company product's product are loaded with each movement, so the
            // projection below can read the code and product name.
            return Run(null, q => Store.GetAll<MovimientoStock>(q, true, false, new Expression<Func<MovimientoStock, object>>[]
                    { x => x.SKUEmpresa.CodigosBarras, x => x.SKUEmpresa.ProductoEmpresa.Producto },
                    where, desde, hasta, deposito?.ID, producto?.ID))
                .Select(m => new MovimientoStockSelectionData
                {
                    ID = m.ID, Fecha = m.Fecha, Cantidad = m.Cantidad, EsHold = m.EsHold, Observaciones = m.Observaciones,
                    TipoMovimientoStock = m.TipoMovimientoStock, Deposito = m.Deposito, SKUEmpresa = m.SKUEmpresa,
                    Codigo = m.SKUEmpresa?.CodigoInterno?.CodigoBarras, Producto = m.SKUEmpresa?.ProductoEmpresa?.Producto?.Nombre,
                    DepositoNombre = m.Deposito?.Nombre, TipoMovimiento = m.TipoMovimientoStock?.Descripcion
                }).ToList();
        }

        /// <summary>
        /// Only the movement types flagged AuditoriaHold are returned.
        /// </summary>
        public List<TipoMovimientoStock> GetAllTipoMovimientoStockParaAuditoriaHold(bool startTracking, QueryHelper qh = null)
            => Run(qh, q => Store.GetAll<TipoMovimientoStock>(q, false, startTracking, null, "\"AuditoriaHold\""));

        /// <summary>The type of the movement that gives back the stock of a rejected hold.</summary>
        public TipoMovimientoStock GetTipoMovimientoResolucionDeHold(QueryHelper qh = null)
            => Filter<TipoMovimientoStock>(qh, false, "\"ResolucionHold\"").FirstOrDefault()
               ?? throw new BusinessException(Messages.MovHold_SinTipoResolucion);

        /// <summary>
        /// The shortage was real: the hold is audited; with a type, the hold is undone and a
        /// movement of that type takes the stock out instead.
        /// </summary>
        public void ConfirmarFaltanteHold(EntityID<MovimientoStock> movimiento, EntityID<TipoMovimientoStock> tipo, string observaciones)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                // Auditing comes first and throws for a hold already audited, so a second
                // confirmation writes nothing.
                var hold = AuditarHold(q, movimiento, observaciones);
                // With no type, the shortage stands as recorded and only the audit is stored.
                if (tipo == null) return;
                // The resolution movement gives the held quantity back, then a movement of the
                // chosen type takes the same quantity out. Single() throws for an unknown type ID,
                // inside the transaction.
                NewMovimientoHold(q, hold, GetTipoMovimientoResolucionDeHold(q), hold.Cantidad, observaciones);
                NewMovimientoHold(q, hold, Store.GetAll<TipoMovimientoStock>(q, false, false, null, "\"IDTipoMovimientoStock\" = @p0", tipo.ID).Single(),
                    hold.Cantidad, observaciones);
            }));

        /// <summary>The shortage was not real: the hold is audited and undone by a resolution movement.</summary>
        public void RechazarFaltanteHold(EntityID<MovimientoStock> movimiento, string observaciones)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                var hold = AuditarHold(q, movimiento, observaciones);
                NewMovimientoHold(q, hold, GetTipoMovimientoResolucionDeHold(q), hold.Cantidad, observaciones);
            }));

        static MovimientoStock AuditarHold(QueryHelper q, EntityID<MovimientoStock> movimiento, string observaciones)
        {
            // Loaded with tracking, the third argument, so that Save below writes the changed
            // flags.
            var hold = Store.GetAll<MovimientoStock>(q, false, true, null, "\"IDMovimientoStock\" = @p0", movimiento.ID).SingleOrDefault();
            // A missing row, a non-hold movement and an already audited hold all give the same
            // error, so each hold is resolved once.
            if (hold == null || !hold.EsHold || hold.Auditado)
                throw new BusinessException(Messages.MovHold_YaAuditado);
            hold.Auditado = true;
            hold.Observaciones = observaciones;
            Store.Save(q, hold);
            return hold;
        }

        // Stored signed like every movement: the hold's size, signed by the type's Signo, at the hold's location.
        static void NewMovimientoHold(QueryHelper q, MovimientoStock hold, TipoMovimientoStock tipo, decimal cantidad, string observaciones)
        {
            // The sign comes only from the type, whatever the hold's own sign: a hold of -5 with a
            // type whose Signo casts to 1 gives +5.
            var m = new MovimientoStock { Fecha = DateTime.Now, Cantidad = Math.Abs(cantidad) * (int)tipo.Signo, IDDepositoUbicacion = hold.IDDepositoUbicacion, Observaciones = observaciones, Auditado = true, TipoMovimientoStock = tipo, MovimientoHold = hold };
            // The deposit and SKU keys are copied as raw foreign keys from the hold.
            m.SetFK("IDDeposito", hold.GetFK("IDDeposito"));
            m.SetFK("IDSKUEmpresa", hold.GetFK("IDSKUEmpresa"));
            Store.Save(q, m);
        }
    }
}
