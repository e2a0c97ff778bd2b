/*
 * Tests credit cards with instalment plans and the financial promotions attached to those plans,
 * all through the shared facade. It covers creating promotions, reading them per card as current
 * or expired, assigning them to branches through a branch group, moving their dates, and saving or
 * deleting them from grid rows. TarjetaConPlan gives each test a fresh card and plan, so no test
 * depends on another's data, and tests delete their cards at the end. Rule violations are checked
 * by the BusinessException each bad call throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Card plans and financial promotions through the facade, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class TarjetasTests
    {
        readonly ServerFacade F;
        public TarjetasTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        // A card with one 3-instalment plan of the first company.
        (TarjetaCredito, PlanPagos) TarjetaConPlan()
        {
            var t = new TarjetaCredito { Codigo = U(), Nombre = "Visa " + U(), TipoTarjeta = TipoTarjeta.CREDIT };
            // The bank absorbs 40 percent of the interest; the client share is read back later as
            // the remaining 60.
            var plan = new PlanPagos { Cuotas = 3, DiasParaCobro = 30, Empresa = CommonFacadeEmpresa(), PorcentajeInteresAbsorcionBanco = 40 };
            t.PlanesPagos.Add(plan);
            F.SaveObject(t);
            return (t, plan);
        }

        /// <summary>
        /// Plans need an owning company; the first one listed is used.
        /// </summary>
        Empresa CommonFacadeEmpresa() => F.GetAllEmptyObject<Empresa>().First();

        [Fact]
        public void PromocionesFinancieras_CreatedAssignedAndReadByCard()
        {
            var (t, plan) = TarjetaConPlan();
            var banco = new Banco { Codigo = U(), Nombre = "Banco" };
            F.SaveObject(banco);
            var nombre = "Promo " + U();
            // Returns the IDs of the created promotions, a single one here. The asserts tie 15 to
            // DescuentoEnFactura, 500 to TopeReintegro, Monday and Friday to the available days,
            // and today to +30 days to the validity.
            var ids = F.CreatePromocionesFinancieras(new List<EntityID<PlanPagos>> { plan.GetEntityID() }, nombre, banco.GetEntityID(), 50, 50, 10, 100,
                15, null, new List<DayOfWeek> { DayOfWeek.Monday, DayOfWeek.Friday }, DateTime.Today, DateTime.Today.AddDays(30), 100m, null, 500m);

            var leida = F.GetObjectByID<TarjetaCredito>(t.ID, null, true, x => x.PlanesPagos);
            // false lists current promotions; true lists expired ones, so this promotion, valid
            // from today, appears only with false.
            var promos = F.GetPromocionesFinancierasTarjeta(leida.GetEntityID(), false);
            var p = promos.Single();
            Assert.Equal((ids.Single().ID, nombre, banco.ID, 15d, 500m), (p.ID, p.Nombre, p.IDBanco.Value, p.DescuentoEnFactura.Value, p.TopeReintegro.Value));
            // DisponibleTrue lists the enabled weekdays in the order they were given.
            Assert.Equal(new object[] { DayOfWeek.Monday, DayOfWeek.Friday }, p.DisponibleTrue);
            Assert.Equal(60d, leida.PlanesPagos.Single().PorcentajeInteresAbsorcionCliente);
            Assert.Empty(F.GetPromocionesFinancierasTarjeta(leida.GetEntityID(), true));
            Assert.Contains(nombre, F.GetNombresPromocionesDistinct());

            // Branch assignment, directly and through a group of branches.
            var sucursal = F.GetAllEmptyObject<Sucursal>().First();
            var grupo = new GrupoSucursales { Nombre = "Grupo " + U() };
            grupo.Sucursales.Add(sucursal);
            F.SaveGrupoSucursales(grupo);
            // No direct branches and one group: the assignment expands to the group's single
            // branch, giving one row for the promotion.
            F.SaveSucursalPromociones(new List<EntityID<Sucursal>>(), new List<EntityID<GrupoSucursales>> { grupo.GetEntityID() }, ids);
            Assert.Equal(1L, Convert.ToInt64(F.ExecuteSelectSQL("SELECT count(*) FROM \"SucursalPromocionFinanciera\" WHERE \"IDPromocionFinanciera\" = " + p.ID).Rows[0][0]));

            // A branch assignment goes with the promotion: it is not a use.
            F.SetIsUsedMarkToPromocionesFinancieras(promos);
            F.SetIsUsedMarkToPlanPagos(leida.PlanesPagos);
            Assert.False(p.IsUsed || leida.PlanesPagos.Single().IsUsed);

            F.DeletePromocionFinanciera(p.GetEntityID());
            Assert.Empty(F.GetPromocionesFinancierasTarjeta(leida.GetEntityID(), false));
            F.DeleteObject(grupo);
            F.DeleteObject(t);
        }

        [Fact]
        public void Tarjetas_SavedWithPlansAndFinancieraThenRemoved()
        {
            var fin = new Financiera { Codigo = U(), Nombre = "Sello " + U() };
            // The new Financiera is saved together with the card, which fills fin.ID for the
            // assert.
            var t = new TarjetaCredito { Codigo = U(), Nombre = "Master " + U(), TipoTarjeta = TipoTarjeta.DEBIT, CostoTransaccion = 1.5m, Financiera = fin };
            t.PlanesPagos.Add(new PlanPagos { Cuotas = 1, Empresa = CommonFacadeEmpresa(), ImporteDesde = 0 });
            F.SaveTarjetaCreditoList(new List<TarjetaCredito> { t }, new List<TarjetaCredito>());
            var leida = F.GetAllObject<TarjetaCredito>(null, true, x => x.Imagen).Single(x => x.ID == t.ID);
            Assert.Equal((TipoTarjeta.DEBIT, 1.5m, fin.ID, 1), (leida.TipoTarjeta, leida.CostoTransaccion, leida.Financiera.ID, leida.PlanesPagos.Single().Cuotas));

            var otra = new TarjetaCredito { Codigo = t.Codigo, Nombre = "Otra " + U(), TipoTarjeta = TipoTarjeta.DEBIT };
            // Two cards with the same code in one save are refused.
            Assert.Throws<BusinessException>(() => F.SaveTarjetaCreditoList(new List<TarjetaCredito> { leida, otra }, new List<TarjetaCredito>()));

            F.SaveTarjetaCreditoList(new List<TarjetaCredito>(), new List<TarjetaCredito> { leida });
            Assert.DoesNotContain(F.GetAllObject<TarjetaCredito>(), x => x.ID == t.ID);
            // The card's plan goes with it: no plan with that ID is left detached from a card.
            Assert.DoesNotContain(F.GetAllEmptyObject<PlanPagos>(), x => x.TarjetaCredito == null && x.ID == leida.PlanesPagos.Single().ID);
        }

        [Fact]
        public void PromocionesFinancieras_FilterAndDateUpdate()
        {
            var (t, plan) = TarjetaConPlan();
            var nombre = "Cuotas " + U();
            // The validity runs from -60 to -30 days, so the promotion counts as expired.
            var ids = F.CreatePromocionesFinancieras(new List<EntityID<PlanPagos>> { plan.GetEntityID() }, nombre, null, null, null, null, null, null, 5,
                new List<DayOfWeek>(), DateTime.Today.AddDays(-60), DateTime.Today.AddDays(-30), null, null, null);

            Assert.Single(F.GetPromocionesFinancierasTarjeta(t.GetEntityID(), true));
            // A date of -40 days falls inside the validity and finds the promotion; today does
            // not.
            var filtro = F.GetPromocionesFinancierasTarjetaByFilter(DateTime.Today.AddDays(-40), null, null, t.GetEntityID(), nombre, null);
            Assert.Equal(ids.Single().ID, filtro.Single().ID);
            Assert.Empty(F.GetPromocionesFinancierasTarjetaByFilter(DateTime.Today, null, null, t.GetEntityID(), nombre, null));

            // Moving the validity to today through +10 days makes the promotion current again, so
            // the non-expired list shows the new end date.
            F.ActulizarFechasPromocionesFinancieras(ids.Select(x => x.ID).ToList(), DateTime.Today, DateTime.Today.AddDays(10));
            Assert.Equal(DateTime.Today.AddDays(10), F.GetPromocionesFinancierasTarjeta(t.GetEntityID(), false).Single().VigenciaHasta);
            // An end date before the start date is refused.
            Assert.Throws<BusinessException>(() => F.ActulizarFechasPromocionesFinancieras(ids.Select(x => x.ID).ToList(), DateTime.Today, DateTime.Today.AddDays(-1)));
            F.DeleteObject(t);
        }

        [Fact]
        public void PromocionesFinancieras_EditedInTheGrid_AreSavedOrRefused()
        {
            var (t, plan) = TarjetaConPlan();
            var nueva = new PromocionFinanciera { Nombre = "Grilla", PlanPagos = plan, VigenciaDesde = DateTime.Today, DisponibleSabado = true };
            // A new grid row is inserted with its weekday flag.
            F.SavePromocionesFinancieras(t, new List<PromocionFinanciera> { nueva });
            Assert.True(F.GetPromocionesFinancierasTarjeta(t.GetEntityID(), false).Single().DisponibleSabado);

            // A row marked as deleted in the same list is removed on save.
            nueva.MarkAsDeleted();
            F.SavePromocionesFinancieras(t, new List<PromocionFinanciera> { nueva });
            Assert.Empty(F.GetPromocionesFinancierasTarjeta(t.GetEntityID(), false));

            // A row without a plan is refused.
            Assert.Throws<BusinessException>(() => F.SavePromocionesFinancieras(t, new List<PromocionFinanciera> { new PromocionFinanciera { Nombre = "Sin plan", VigenciaDesde = DateTime.Today } }));
            // Creating promotions for an empty plan list is refused.
            Assert.Throws<BusinessException>(() => F.CreatePromocionesFinancieras(new List<EntityID<PlanPagos>>(), "X", null, null, null, null, null, null, null,
                new List<DayOfWeek>(), DateTime.Today, null, null, null, null));
            F.DeleteObject(t);
        }
    }
}
