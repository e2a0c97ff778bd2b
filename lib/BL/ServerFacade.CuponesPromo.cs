/*
 * Searches and creates promotion coupons. The search builds its WHERE clause only from the filters
 * that are given. The creation method checks its input, builds identical coupons and saves them
 * together in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>Coupons matching every filter given (text contains; dates inclusive, by day).</summary>
        public List<CuponPromoSelectionData> GetCuponesPromoByFilter(long? idCuponPromo, string texto, DateTime? emisionDesde, DateTime? emisionHasta,
            DateTime? vencimientoDesde, DateTime? vencimientoHasta, DateTime? usoDesde, DateTime? usoHasta, QueryHelper qh = null)
        {
            // The "true" seed keeps the joined clause valid when no filter is given.
            var where = new List<string> { "true" };
            var args = new List<object>();
            // Each placeholder is numbered by the current argument count, so @pN always matches
            // its position. For example, with only texto and usoHasta given they become @p0 and
            // @p1. Null values add nothing.
            void Add(string cond, object v) { if (v != null) { where.Add(string.Format(cond, "@p" + args.Count)); args.Add(v); } }
            Add("\"IDCuponPromo\" = {0}", idCuponPromo);
            // Blank text becomes null and is skipped. Otherwise it matches anywhere in Texto,
            // ignoring case.
            Add("coalesce(\"Texto\", '') ILIKE {0}", string.IsNullOrWhiteSpace(texto) ? null : "%" + texto.Trim() + "%");
            Add("\"FechaEmision\" >= {0}", emisionDesde?.Date);
            // End dates become the next midnight with "<", so the whole last day counts.
            Add("\"FechaEmision\" < {0}", emisionHasta?.Date.AddDays(1));
            Add("\"FechaVencimiento\" >= {0}", vencimientoDesde?.Date);
            Add("\"FechaVencimiento\" < {0}", vencimientoHasta?.Date.AddDays(1));
            Add("\"FechaUso\" >= {0}", usoDesde?.Date);
            Add("\"FechaUso\" < {0}", usoHasta?.Date.AddDays(1));
            // Moneda is loaded only for its name. Nombre and Texto both take Texto, and Codigo and
            // CodigoEncriptado both take c.Codigo.
            return Run(qh, q => Store.GetAll<CuponPromo>(q, false, false, new System.Linq.Expressions.Expression<Func<CuponPromo, object>>[] { x => x.Moneda },
                    string.Join(" AND ", where), args.ToArray()))
                .OrderBy(c => c.ID)
                .Select(c => new CuponPromoSelectionData
                {
                    ID = c.ID, Codigo = c.Codigo, Nombre = c.Texto, Texto = c.Texto, Monto = c.Monto, Moneda = c.Moneda?.Nombre,
                    FechaEmision = c.FechaEmision, FechaVencimiento = c.FechaVencimiento, FechaUso = c.FechaUso, CodigoEncriptado = c.Codigo
                }).ToList();
        }

        /// <summary>Creates cantidad coupons of the amount and currency, issued on fechaEmision (today when null).</summary>
        public List<CuponPromo> GenerarCupononesPorMonto(string texto, DateTime fechaVencimiento, EntityID<Moneda> moneda, decimal monto, DateTime? fechaEmision, int cantidad)
        {
            // Checks run in this order, and the first one that fails throws before anything is
            // saved.
            if (cantidad <= 0) throw new BusinessException("La cantidad de cupones debe ser mayor que cero.");
            if (monto <= 0) throw new BusinessException("El monto del cupón debe ser mayor que cero.");
            // A currency id of 0 counts as missing.
            if (moneda == null || moneda.ID == 0) throw new BusinessException("Indique la moneda del cupón.");
            var emision = fechaEmision ?? GetFechaActual();
            // Only dates are compared, so expiring on the issue day is allowed.
            if (fechaVencimiento.Date < emision.Date) throw new BusinessException("El vencimiento no puede ser anterior a la emisión.");
            // All coupons share the same values. No Codigo is set here.
            var cupones = Enumerable.Range(0, cantidad).Select(i => new CuponPromo
            {
                Texto = texto, Monto = monto, IDMoneda = moneda.ID, FechaEmision = emision, FechaVencimiento = fechaVencimiento
            }).ToList();
            // The same objects that were saved are returned.
            Run(null, q => Store.InTransaction(q, () => cupones.ForEach(c => Store.Save(q, c))));
            return cupones;
        }
    }
}
