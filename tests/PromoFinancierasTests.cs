/*
 * Exercises the facade calls behind the financing-promotion and card-setup screens against the
 * shared test database, each test creating its own rows and removing them at the end. The branch
 * test reads a company with branches and deposits and expects a deleted branch to be absent. The
 * card-promotion test saves a card with one instalment plan, then a promotion on that plan, and
 * reads it back with its in-use mark. The card test links a card to a customer that the wholesale
 * search finds, saves it through the list call and deletes it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>ConfigPromoFinancieras and ConfigPlanesYPromos: the facade paths the screens load and save through.</summary>
    [Collection("db")]
    public class PromoFinancierasTests
    {
        readonly ServerFacade F;
        /// <summary>
        /// The constructor receives the fixture shared by the "db" collection, so every test in the
        /// class reuses one facade and one database.
        /// </summary>
        public PromoFinancierasTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Eight hex characters of a fresh GUID keep codes and names unique, so repeated runs on
        /// the same database do not collide.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void ConfigPromoFinancieras_BranchesOfTheCompany_LeaveOutDeleted()
        {
            var empresa = F.GetAllEmptyObject<Empresa>().First();
            // Borrado = true marks the branch as deleted; it is saved with the first company so
            // the read below would include it if the filter were missing.
            var baja = new Sucursal { Codigo = U(), Nombre = "Baja " + U(), DescripcionAbreviada = "BJ", Borrado = true, Empresa = empresa };
            F.SaveObject(baja);
            // As the screen loads it: the company with its branches and their deposits.
            var leida = F.GetEmptyObjectByID<Empresa>(empresa.ID, null, true, x => x.Sucursales[0].Depositos);
            Assert.DoesNotContain(leida.Sucursales, x => x.ID == baja.ID);
            F.DeleteObject(baja);
        }

        [Fact]
        public void ConfigPlanesYPromos_CardPromotionsSavedAndReadBack()
        {
            // The code and name are unique and the card has a single 6-instalment plan, so
            // Single() below can find that plan.
            var t = new TarjetaCredito { Codigo = U(), Nombre = "Cabal " + U(), TipoTarjeta = TipoTarjeta.CREDIT };
            var plan = new PlanPagos { Cuotas = 6, Empresa = F.GetAllEmptyObject<Empresa>().First() };
            t.PlanesPagos.Add(plan);
            F.SaveObject(t);
            // The card is read back with its plans so the promotion points to the saved plan,
            // which now has an ID.
            var tarjeta = F.GetObjectByID<TarjetaCredito>(t.ID, null, true, x => x.PlanesPagos, x => x.Imagen);
            F.SavePromocionesFinancieras(tarjeta, new List<PromocionFinanciera>
            {
                new PromocionFinanciera { Nombre = "6 sin interés", PlanPagos = tarjeta.PlanesPagos.Single(), VigenciaDesde = DateTime.Today, PorcentajeInteresAbsorcionEmpresa = 100 }
            });
            var promos = F.GetPromocionesFinancierasTarjeta(tarjeta.GetEntityID(), false);
            // IsUsed is filled only by this call; a promotion that nothing refers to is expected
            // to come back false.
            F.SetIsUsedMarkToPromocionesFinancieras(promos);
            var p = promos.Single();
            Assert.Equal(("6 sin interés", 100d, false), (p.Nombre, p.PorcentajeInteresAbsorcionEmpresa.Value, p.IsUsed));
            // The promotion goes before the card that owns its plan.
            F.DeletePromocionFinanciera(p.GetEntityID());
            F.DeleteObject(tarjeta);
        }
        [Fact]
        public void ConfigTarjetas_CardBilledToAWholesaleCustomer()
        {
            var cli = new Cliente { Nombre = "Mayorista " + U() };
            F.SaveObject(cli);
            // The wholesale row is written by hand under the customer's own ID; RETURNING 1 gives
            // the statement a result set for the select call.
            F.ExecuteSelectSQL("INSERT INTO \"ClienteMayorista\" (\"IDClienteMayorista\", \"Nombre\") VALUES (" + cli.ID + ", 'M') RETURNING 1");
            // The screen's search (wholesale customers only), then the customer read under the same key.
            var hallado = F.GetClientesMayoristasByFilters(cli.Nombre.Substring(0, 12)).Single(x => x.ID == cli.ID);
            var otro = new Cliente { Nombre = cli.Nombre + " contado" };
            F.SaveObject(otro);
            // This customer's name contains the whole searched name but it has no wholesale row,
            // so the filter has to exclude it.
            Assert.DoesNotContain(F.GetClientesMayoristasByFilters(cli.Nombre), x => x.ID == otro.ID);
            var t = new TarjetaCredito { Codigo = U(), Nombre = "Naranja " + U(), TipoTarjeta = TipoTarjeta.CREDIT, ClienteMayorista = F.GetObjectByID<ClienteMayorista>(hallado.ID) };
            // The first list holds cards to save and the second holds cards to delete; the same
            // call with the lists swapped removes the card at the end.
            F.SaveTarjetaCreditoList(new List<TarjetaCredito> { t }, new List<TarjetaCredito>());
            var leida = F.GetAllObject<TarjetaCredito>(null, true, x => x.Imagen).Single(x => x.ID == t.ID);
            Assert.Equal(cli.ID, leida.ClienteMayorista.ID);
            F.SaveTarjetaCreditoList(new List<TarjetaCredito>(), new List<TarjetaCredito> { leida });
        }
    }
}
