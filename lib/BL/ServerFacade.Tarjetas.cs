/*
 * Manages credit cards, payment plans and financial promotions: queries, validated saves, bulk
 * creation, date updates and assignment to branches. Referenciados finds which keys other tables
 * still point to by reading the database's own foreign key catalog. The IsUsed marks rest on it.
 * Saves that touch several rows run in one transaction, and CheckVigencia keeps every period from
 * ending before it starts.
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
        #region Cards, plans and financial promotions

        /// <summary>
        /// The keys of the table's rows that rows of another table refer to; references that go
        /// with the row (ON DELETE CASCADE: details, join rows) do not count.
        /// </summary>
        static HashSet<long> Referenciados(QueryHelper q, string tabla, long[] ids)
        {
            // An empty key list returns at once without querying.
            var usados = new HashSet<long>();
            if (ids.Length == 0) return usados;
            // Reads the foreign keys that point at the table and whose delete action is not
            // cascade ('c'), with the first column of each key.
            var refs = Store.Rows(q, "SELECT cl.relname AS t, a.attname AS c FROM pg_constraint k JOIN pg_class cl ON cl.oid = k.conrelid " +
                                     "JOIN pg_attribute a ON a.attrelid = k.conrelid AND a.attnum = k.conkey[1] " +
                                     "WHERE k.contype = 'f' AND k.confdeltype <> 'c' AND k.confrelid = @p0::regclass", Store.Q(tabla));
            // Each referencing column is searched for any of the keys, and every value found
            // counts as used.
            foreach (var r in refs)
                foreach (var row in Store.Rows(q, "SELECT DISTINCT " + Store.Q((string)r["c"]) + " AS id FROM " + Store.Q((string)r["t"]) +
                                                  " WHERE " + Store.Q((string)r["c"]) + " = ANY(@p0)", ids))
                    usados.Add(Convert.ToInt64(row["id"]));
            return usados;
        }

        /// <summary>Sets IsUsed on each plan that a stored row (a payment, a sale...) refers to.</summary>
        public void SetIsUsedMarkToPlanPagos(IEnumerable<PlanPagos> planes)
        {
            // The input is read once into a list because it is enumerated twice below.
            var list = planes.ToList();
            var usados = Run(null, q => Referenciados(q, "PlanPagos", list.Select(x => x.ID).ToArray()));
            // Plans found nowhere get IsUsed = false, so old marks are cleared.
            list.ForEach(x => x.IsUsed = usados.Contains(x.ID));
        }

        public void SetIsUsedMarkToPromocionesFinancieras(IEnumerable<PromocionFinanciera> promos)
        {
            var list = promos.ToList();
            var usados = Run(null, q => Referenciados(q, "PromocionFinanciera", list.Select(x => x.ID).ToArray()));
            list.ForEach(x => x.IsUsed = usados.Contains(x.ID));
        }

        /// <summary>
        /// The promotions of the card (of all cards for null), current ones or, historico, the
        /// expired ones; each is also added to its plan's PromocionesFinancieras.
        /// </summary>
        public List<PromocionFinanciera> GetPromocionesFinancierasTarjeta(EntityID<TarjetaCredito> tarjeta, bool historico, QueryHelper qh = null)
            => Run(qh, q =>
            {
                // Historical means ended before today. Current means no end, or ending today or
                // later. The card filter goes through the card's plans.
                var where = (historico ? "\"VigenciaHasta\" < current_date" : "(\"VigenciaHasta\" IS NULL OR \"VigenciaHasta\" >= current_date)") +
                            (tarjeta == null ? "" : " AND \"IDPlanPagos\" IN (SELECT \"IDPlanPagos\" FROM \"PlanPagos\" WHERE \"IDTarjetaCredito\" = @p0)");
                // With no card the clause has no @p0, so no arguments are sent.
                var promos = Store.GetAll<PromocionFinanciera>(q, true, false, null, where, tarjeta == null ? new object[0] : new object[] { tarjeta.ID }).OrderBy(x => x.VigenciaDesde).ToList();
                // Each plan's collection is loaded with what it already held merged with the
                // promotions found, and Union drops repeats.
                foreach (var g in promos.Where(x => x.PlanPagos != null).GroupBy(x => x.PlanPagos))
                    ((ITrackableCollection)g.Key.PromocionesFinancieras).Load(g.Key.PromocionesFinancieras.Union(g).ToList());
                return promos;
            });

        /// <summary>Promotions whose period touches [desde, hasta], of the bank, card and name given (null: any).</summary>
        public List<PromocionFinanciera> GetPromocionesFinancierasTarjetaByFilter(DateTime? desde, DateTime? hasta, EntityID<Banco> banco,
            EntityID<TarjetaCredito> tarjeta, string nombre, QueryHelper qh)
        {
            var conds = new List<string>();
            var args = new List<object>();
            // Placeholders are numbered the same way: each condition takes the next argument
            // index.
            void Cond(string sql, object v) { args.Add(v); conds.Add(sql.Replace("@p", "@p" + (args.Count - 1))); }
            // Overlap test: an open-ended promotion starting on the 20th matches [1st, 31st],
            // since it ends after desde and starts before hasta.
            if (desde != null) Cond("(\"VigenciaHasta\" IS NULL OR \"VigenciaHasta\" >= @p)", desde.Value);
            if (hasta != null) Cond("\"VigenciaDesde\" <= @p", hasta.Value);
            if (banco != null) Cond("\"IDBanco\" = @p", banco.ID);
            if (tarjeta != null) Cond("\"IDPlanPagos\" IN (SELECT \"IDPlanPagos\" FROM \"PlanPagos\" WHERE \"IDTarjetaCredito\" = @p)", tarjeta.ID);
            // The name must match exactly once trimmed.
            if (!string.IsNullOrWhiteSpace(nombre)) Cond("\"Nombre\" = @p", nombre.Trim());
            // With no conditions, null is passed as the clause, so every promotion is returned.
            return Run(qh, q => Store.GetAll<PromocionFinanciera>(q, true, false, null, conds.Count == 0 ? null : string.Join(" AND ", conds), args.ToArray()))
                .OrderBy(x => x.Nombre).ThenBy(x => x.VigenciaDesde).ToList();
        }

        public List<string> GetNombresPromocionesDistinct()
            => Run(null, q => Store.Rows(q, "SELECT DISTINCT \"Nombre\" FROM \"PromocionFinanciera\" WHERE \"Nombre\" IS NOT NULL ORDER BY \"Nombre\""))
                .Select(r => (string)r["Nombre"]).ToList();

        /// <summary>
        /// Equal start and end dates are allowed.
        /// </summary>
        static void CheckVigencia(DateTime desde, DateTime? hasta)
        {
            if (hasta != null && hasta < desde) throw new BusinessException("La vigencia termina antes de empezar.");
        }

        /// <summary>
        /// All the promotions get the same period in one statement.
        /// </summary>
        public void ActulizarFechasPromocionesFinancieras(List<long> ids, DateTime desde, DateTime hasta)
        {
            CheckVigencia(desde, hasta);
            Run(null, q => Store.Execute(q, "UPDATE \"PromocionFinanciera\" SET \"VigenciaDesde\" = @p0, \"VigenciaHasta\" = @p1 WHERE \"IDPromocionFinanciera\" = ANY(@p2)",
                desde, hasta, ids.ToArray()));
        }

        /// <summary>Saves the card's promotions as edited (new, changed, marked deleted), in one transaction.</summary>
        public void SavePromocionesFinancieras(TarjetaCredito tarjeta, List<PromocionFinanciera> promos)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                foreach (var p in promos)
                {
                    // Promotions marked deleted skip validation but are still saved, so the
                    // deletion is written.
                    if (p.ChangeTracker.State != ObjectState.Deleted)
                    {
                        // Every promotion kept must have a plan.
                        if (p.GetFK("IDPlanPagos") == null) throw new BusinessException("La promoción " + p.Nombre + " no tiene plan de pagos.");
                        CheckVigencia(p.VigenciaDesde, p.VigenciaHasta);
                    }
                    Store.Save(q, p);
                }
            }));

        public void DeletePromocionFinanciera(EntityID<PromocionFinanciera> id)
            => Run(null, q => Store.Execute(q, "DELETE FROM \"PromocionFinanciera\" WHERE \"IDPromocionFinanciera\" = @p0", id.ID));

        /// <summary>
        /// Saves the cards as edited (with their plans, and new financial companies) and deletes
        /// the removed ones; code and type, and name, are unique among the cards.
        /// </summary>
        public void SaveTarjetaCreditoList(List<TarjetaCredito> tarjetas, List<TarjetaCredito> removed)
        {
            // The first repeated code and type is reported by code; otherwise the first repeated
            // name is reported. Only the given list is compared.
            var dup = tarjetas.GroupBy(x => new { x.Codigo, x.TipoTarjeta }).FirstOrDefault(g => g.Count() > 1)?.Key.Codigo
                      ?? tarjetas.GroupBy(x => x.Nombre).FirstOrDefault(g => g.Count() > 1)?.Key;
            if (dup != null) throw new BusinessException("Tarjeta repetida: " + dup);
            // Validation runs before the transaction, so a bad list writes nothing.
            if (tarjetas.Any(x => string.IsNullOrWhiteSpace(x.Nombre))) throw new BusinessException("Falta el nombre de una tarjeta.");
            Run(null, q => Store.InTransaction(q, () =>
            {
                (removed ?? new List<TarjetaCredito>()).Where(x => x.ID != 0).ToList().ForEach(x => Store.Delete(q, x));
                tarjetas.ForEach(x => Store.Save(q, x));
            }));
        }

        /// <summary>One promotion per plan with the values given; returns their keys.</summary>
        public List<EntityID<PromocionFinanciera>> CreatePromocionesFinancieras(List<EntityID<PlanPagos>> planes, string nombre, EntityID<Banco> banco,
            double? absorcionBanco, double? absorcionEmpresa, int? diasParaCobro, double? absorcionPromo, double? descuentoEnFactura,
            double? descuentoEstadoCuenta, List<DayOfWeek> dias, DateTime vigenciaDesde, DateTime? vigenciaHasta, decimal? importeDesde,
            decimal? importeHasta, decimal? topeReintegro)
        {
            // All checks run before any promotion is built.
            if (string.IsNullOrWhiteSpace(nombre)) throw new BusinessException("Falta el nombre de la promoción.");
            if (planes == null || planes.Count == 0) throw new BusinessException("Seleccione al menos un plan de pagos.");
            CheckVigencia(vigenciaDesde, vigenciaHasta);
            // One promotion per plan with the same values. Each day flag is set when its weekday
            // is in dias: Monday gives DisponibleLunes.
            var promos = planes.Select(pl =>
            {
                var p = new PromocionFinanciera
                {
                    Nombre = nombre, IDPlanPagos = pl.ID, IDBanco = banco?.ID, PorcentajeInteresAbsorcionBanco = absorcionBanco,
                    PorcentajeInteresAbsorcionEmpresa = absorcionEmpresa, DiasParaCobro = diasParaCobro, PorcentajeAbosrcionPromo = absorcionPromo,
                    DescuentoEnFactura = descuentoEnFactura, DescuentoEstadoCuenta = descuentoEstadoCuenta, VigenciaDesde = vigenciaDesde,
                    VigenciaHasta = vigenciaHasta, ImporteDesde = importeDesde, ImporteHasta = importeHasta, TopeReintegro = topeReintegro,
                    DisponibleDomingo = dias.Contains(DayOfWeek.Sunday), DisponibleLunes = dias.Contains(DayOfWeek.Monday),
                    DisponibleMartes = dias.Contains(DayOfWeek.Tuesday), DisponibleMiercoles = dias.Contains(DayOfWeek.Wednesday),
                    DisponibleJueves = dias.Contains(DayOfWeek.Thursday), DisponibleViernes = dias.Contains(DayOfWeek.Friday),
                    DisponibleSabado = dias.Contains(DayOfWeek.Saturday)
                };
                return p;
            }).ToList();
            // All promotions are saved in one transaction before their keys are read.
            Run(null, q => Store.InTransaction(q, () => promos.ForEach(p => Store.Save(q, p))));
            return promos.Select(x => x.GetEntityID()).ToList();
        }

        /// <summary>Assigns the promotions to the branches given and to the branches of the groups given.</summary>
        public void SaveSucursalPromociones(List<EntityID<Sucursal>> sucursales, List<EntityID<GrupoSucursales>> grupos, List<EntityID<PromocionFinanciera>> promos)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                // Null entries in either list are skipped.
                var ids = sucursales.Where(x => x != null).Select(x => x.ID).ToList();
                // The branches of each group are added to the explicit ones.
                foreach (var g in grupos.Where(x => x != null))
                    ids.AddRange(Store.GetAll<GrupoSucursales>(q, true, false, null, "\"IDGrupoSucursales\" = @p0", g.ID).SelectMany(x => x.Sucursales).Select(x => x.ID));
                // Distinct removes repeated branches, and ON CONFLICT DO NOTHING makes an existing
                // assignment harmless.
                foreach (var s in ids.Distinct())
                    foreach (var p in promos)
                        Store.Execute(q, "INSERT INTO \"SucursalPromocionFinanciera\" (\"IDSucursal\", \"IDPromocionFinanciera\") VALUES (@p0, @p1) ON CONFLICT DO NOTHING", s, p.ID);
            }));

        #endregion
    }
}
