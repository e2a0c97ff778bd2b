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
        public PromoFinancierasTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void ConfigPromoFinancieras_BranchesOfTheCompany_LeaveOutDeleted()
        {
            var empresa = F.GetAllEmptyObject<Empresa>().First();
            var baja = new Sucursal { Codigo = U(), Nombre = "Baja " + U(), DescripcionAbreviada = "BJ", Borrado = true, Empresa = empresa };
            F.SaveObject(baja);
            // As the screen loads it: the company with its branches and their deposits.
            var leida = F.GetEmptyObjectByID<Empresa>(empresa.ID, null, true, x => x.Sucursales[0].Depositos);
            var s = leida.Sucursales.Single(x => x.ID == baja.ID);
            Assert.Equal((true, "BJ"), (s.Borrado, s.DescripcionAbreviada));
            Assert.DoesNotContain(leida.Sucursales.Where(x => !x.Borrado), x => x.ID == baja.ID);
            F.DeleteObject(baja);
        }

        [Fact]
        public void ConfigPlanesYPromos_CardPromotionsSavedAndReadBack()
        {
            var t = new TarjetaCredito { Codigo = U(), Nombre = "Cabal " + U(), TipoTarjeta = TipoTarjeta.CREDIT };
            var plan = new PlanPagos { Cuotas = 6, Empresa = F.GetAllEmptyObject<Empresa>().First() };
            t.PlanesPagos.Add(plan);
            F.SaveObject(t);
            var tarjeta = F.GetObjectByID<TarjetaCredito>(t.ID, null, true, x => x.PlanesPagos, x => x.Imagen);
            F.SavePromocionesFinancieras(tarjeta, new List<PromocionFinanciera>
            {
                new PromocionFinanciera { Nombre = "6 sin interés", PlanPagos = tarjeta.PlanesPagos.Single(), VigenciaDesde = DateTime.Today, PorcentajeInteresAbsorcionEmpresa = 100 }
            });
            var promos = F.GetPromocionesFinancierasTarjeta(tarjeta.GetEntityID(), false);
            F.SetIsUsedMarkToPromocionesFinancieras(promos);
            var p = promos.Single();
            Assert.Equal(("6 sin interés", 100d, false), (p.Nombre, p.PorcentajeInteresAbsorcionEmpresa.Value, p.IsUsed));
            F.DeletePromocionFinanciera(p.GetEntityID());
            F.DeleteObject(tarjeta);
        }
    }
}
