using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Issue 8, rule maintenance screens: their facade paths on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class ReglasPromocionesTests
    {
        readonly ServerFacade F;
        public ReglasPromocionesTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        static Promocion Comision(string accion)
            => new Promocion { Codigo = U(), Nombre = "Comisión " + U(), TextoCondicion = "Factura.Total > 0", TextoCADA = "", TextoAccion = accion,
                               Habilitada = true, TipoPromocionComision = TipoPromocionComision.REGLA, TipoComision = TipoReglaComision.SUMA, Color = "255;0;128;0" };

        [Fact]
        public void MtoReglasComisiones_SaveListInUseDelete()
        {
            // As the screen saves and lists a commission rule.
            var r = Comision("Comision(3)");
            F.SaveReglaComsion(r);
            var leida = F.GetAllObject<Promocion>().Where(x => x.TipoPromocionComision == TipoPromocionComision.REGLA).Single(x => x.ID == r.ID);
            Assert.Equal(("Comision(3)", TipoReglaComision.SUMA, "255;0;128;0"), (leida.TextoAccion, leida.TipoComision, leida.Color));

            // Once a commission group holds it, it is "in use" and is not deleted.
            var g = new PromocionesGrupo { Codigo = U(), Nombre = "Grupo", TipoPromocionComision = TipoPromocionComision.PorcComision };
            g.PromocionesEnGrupo.Add(new PromocionEnGrupo { Promocion = r, Orden = 1 });
            F.SaveGrupoPromociones(g);
            Assert.True(F.IsReglaPromocionUtilizada(r.GetEntityID()));
            Assert.Throws<BusinessException>(() => F.DeletePromocion(r.GetEntityID()));
            F.DeleteObject(g);
            Assert.False(F.IsReglaPromocionUtilizada(r.GetEntityID()));
            F.DeletePromocion(r.GetEntityID());
            Assert.Null(F.GetObjectByID<Promocion>(r.ID));
        }

        [Fact]
        public void ReglaComision_NotCompiling_OrWithPromotionActions_IsNotSaved()
        {
            Assert.Throws<BusinessException>(() => F.SaveReglaComsion(Comision("Comision(")));
            var r = Comision("Descuento(10)");
            Assert.Throws<BusinessException>(() => F.SaveReglaComsion(r));
            Assert.Equal(0, r.ID);
        }
        static Promocion Promo() => new Promocion { Codigo = U(), Nombre = "Promo " + U(), TextoCondicion = "Factura.Total > 0", TextoCADA = "", TextoAccion = "Descuento(5)", Habilitada = true };

        // A card plan with a financial promotion that ended yesterday and one in force.
        (PlanPagos, PromocionFinanciera, PromocionFinanciera) Financieras()
        {
            var t = new TarjetaCredito { Codigo = U(), Nombre = "Tarjeta " + U(), TipoTarjeta = TipoTarjeta.CREDIT };
            t.PlanesPagos.Add(new PlanPagos { Cuotas = 3 });
            F.SaveObject(t);
            var plan = t.PlanesPagos.Single();
            var vencida = new PromocionFinanciera { Nombre = "Vencida " + U(), PlanPagos = plan, VigenciaDesde = DateTime.Today.AddDays(-10), VigenciaHasta = DateTime.Today.AddDays(-1) };
            var vigente = new PromocionFinanciera { Nombre = "Vigente " + U(), PlanPagos = plan, VigenciaDesde = DateTime.Today };
            F.SaveObject(vencida);
            F.SaveObject(vigente);
            return (plan, vencida, vigente);
        }

        [Fact]
        public void MtoGrupoReglasPromociones_SaveListDelete()
        {
            var (plan, vencida, vigente) = Financieras();
            var suc = F.GetAllEmptyObject<Sucursal>().First();
            var p1 = Promo();
            var p2 = Promo();
            F.SaveReglaPromocion(p1);
            F.SaveReglaPromocion(p2);

            // As the screen saves a group: branches, members, then what each member disables.
            var g = new PromocionesGrupo { Codigo = U(), Nombre = "Grupo " + U(), TipoPromocionComision = TipoPromocionComision.DtoPromociones, VigenciaDesde = DateTime.Today };
            g.Sucursales.Add(suc);
            var m1 = new PromocionEnGrupo { Promocion = p1, Orden = 1, DeshabilitarPlanPagosCuotasMayor = 6 };
            var m2 = new PromocionEnGrupo { Promocion = p2, Orden = 2 };
            g.PromocionesEnGrupo.Add(m1);
            g.PromocionesEnGrupo.Add(m2);
            F.SaveGrupoPromociones(g);
            m1.PromocionesDeshabilita.Add(m2);
            m1.PlanesPagosDeshabilita.Add(plan);
            m1.PromocionesFinancieraDeshabilita.Add(vencida);
            F.SaveGrupoPromociones(g);

            var leido = F.GetAllPromocionesGrupo().Single(x => x.ID == g.ID);
            Assert.Equal(suc.ID, leido.Sucursales.Single().ID);
            var l1 = leido.PromocionesEnGrupo.Single(x => x.Orden == 1);
            Assert.Equal((p1.ID, 6), (l1.Promocion.ID, l1.DeshabilitarPlanPagosCuotasMayor));
            Assert.Equal(m2.ID, l1.PromocionesDeshabilita.Single().ID);
            Assert.Equal(plan.ID, l1.PlanesPagosDeshabilita.Single().ID);
            Assert.Equal(vencida.ID, l1.PromocionesFinancieraDeshabilita.Single().ID);
            Assert.True(F.IsReglaPromocionUtilizada(p2.GetEntityID()));

            // Commission groups are not listed here.
            var gc = new PromocionesGrupo { Codigo = U(), Nombre = "Comisiones", TipoPromocionComision = TipoPromocionComision.PorcComision };
            F.SaveGrupoPromociones(gc);
            Assert.DoesNotContain(F.GetAllPromocionesGrupo(), x => x.ID == gc.ID);

            F.DeletePromocionesGrupo(g.GetEntityID());
            F.DeletePromocionesGrupo(gc.GetEntityID());
            Assert.Null(F.GetObjectByID<PromocionesGrupo>(g.ID));
            Assert.False(F.IsReglaPromocionUtilizada(p2.GetEntityID()));
            F.DeletePromocion(p1.GetEntityID());
            F.DeletePromocion(p2.GetEntityID());
        }

        [Fact]
        public void MtoGrupoReglasComisiones_SaveListDelete()
        {
            var tipo = new TipoEmpleado { Nombre = "Vendedor " + U() };
            F.SaveObject(tipo);
            var r = Comision("Comision(3)");
            F.SaveReglaComsion(r);
            var g = new PromocionesGrupo { Codigo = U(), Nombre = "Comisiones " + U(), TipoPromocionComision = TipoPromocionComision.PorcComision };
            g.Sucursales.Add(F.GetAllEmptyObject<Sucursal>().First());
            g.PromocionesEnGrupo.Add(new PromocionEnGrupo { Promocion = r, Orden = 1, TipoEmpleado = tipo, PtajeComision = 4, PtajePagaTercero = 1.5 });
            F.SaveGrupoPromociones(g);

            // As the screen lists commission groups.
            var leido = F.GetAllObject<PromocionesGrupo>(null, true, x => x.Sucursales, x => x.PromocionesEnGrupo[0].Promocion)
                .Where(x => x.TipoPromocionComision == TipoPromocionComision.PorcComision).Single(x => x.ID == g.ID);
            var m = leido.PromocionesEnGrupo.Single();
            Assert.Equal((r.ID, tipo.ID, 4d, 1.5d, 4d), (m.Promocion.ID, m.IDTipoEmpleado.Value, m.PtajeComision, m.PtajePagaTercero, m.Comision));
            Assert.Single(leido.Sucursales);

            F.DeletePromocionesGrupo(g.GetEntityID());
            F.DeletePromocion(r.GetEntityID());
        }

        [Fact]
        public void GrupoPromociones_MemberRuleMustCompile()
        {
            var p = Promo();
            F.SaveReglaPromocion(p);
            p.TextoCondicion = "Factura.Total >";
            var g = new PromocionesGrupo { Codigo = U(), Nombre = "Grupo", TipoPromocionComision = TipoPromocionComision.DtoPromociones };
            g.PromocionesEnGrupo.Add(new PromocionEnGrupo { Promocion = p, Orden = 1 });
            Assert.Throws<BusinessException>(() => F.SaveGrupoPromociones(g));
            Assert.Equal(0, g.ID);
            F.DeletePromocion(p.GetEntityID());
        }

        [Fact]
        public void PromocionesFinancieras_ForGroups_InForceOrDisabledByAMember()
        {
            var (plan, vencida, vigente) = Financieras();
            var ids = F.GetPromocionesFinancierasVigentesFuturoODeshabilitanAlgunaPromocionGrupo(null, true).Select(x => x.ID).ToList();
            Assert.Contains(vigente.ID, ids);
            Assert.DoesNotContain(vencida.ID, ids);

            // An ended one stays offered while a group member disables it.
            var p = Promo();
            F.SaveReglaPromocion(p);
            var m = new PromocionEnGrupo { Promocion = p, Orden = 1 };
            m.PromocionesFinancieraDeshabilita.Add(vencida);
            var g = new PromocionesGrupo { Codigo = U(), Nombre = "Grupo", TipoPromocionComision = TipoPromocionComision.DtoPromociones };
            g.PromocionesEnGrupo.Add(m);
            F.SaveGrupoPromociones(g);
            Assert.Contains(F.GetPromocionesFinancierasVigentesFuturoODeshabilitanAlgunaPromocionGrupo(), x => x.ID == vencida.ID);
            F.DeletePromocionesGrupo(g.GetEntityID());
            F.DeletePromocion(p.GetEntityID());
        }
    }
}
