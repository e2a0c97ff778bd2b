/*
 * Exercises the server facade calls behind the promotion and commission rule screens, against the
 * shared database fixture. It covers saving rules with compile and action checks, grouping them,
 * the "in use" check that blocks deleting a rule, listing groups by type, the financial promotions
 * offered to groups, and running commission rules on invoices. Each test builds its own entities
 * with random codes from U and, where it cleans up, deletes groups before rules, because a rule
 * held by a group cannot be deleted. All tests share the facade F of the "db" collection fixture,
 * and xUnit does not run tests of one collection in parallel.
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
    /// <summary>Rule maintenance screens: their facade paths on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class ReglasPromocionesTests
    {
        /// <summary>
        /// Facade from the fixture. Every call in these tests goes through it against the same
        /// database.
        /// </summary>
        readonly ServerFacade F;
        public ReglasPromocionesTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Eight hex characters of a GUID ("N" has no dashes), so codes and names saved by
        /// different tests and runs are unlikely to collide.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// An unsaved REGLA commission rule of additive type whose condition holds for any positive
        /// total. Only the action text varies between tests, to make the save pass or fail.
        /// </summary>
        static Promocion Comision(string accion)
            => new Promocion { Codigo = U(), Nombre = "Comisión " + U(), TextoCondicion = "Factura.Total > 0", TextoCADA = "", TextoAccion = accion,
                               Habilitada = true, TipoPromocionComision = TipoPromocionComision.REGLA, TipoComision = TipoReglaComision.SUMA, Color = "255;0;128;0" };

        [Fact]
        public void MtoReglasComisiones_SaveListInUseDelete()
        {
            // As the screen saves and lists a commission rule.
            var r = Comision("Comision(3)");
            // The save must set r.ID on this same object, since the rule is read back and deleted
            // by that ID.
            F.SaveReglaComsion(r);
            // Filtered to REGLA as the commission-rule list is. Single fails if the rule was not
            // stored or appears twice.
            var leida = F.GetAllObject<Promocion>().Where(x => x.TipoPromocionComision == TipoPromocionComision.REGLA).Single(x => x.ID == r.ID);
            // One tuple compares action text, commission type and colour string in a single
            // assert.
            Assert.Equal(("Comision(3)", TipoReglaComision.SUMA, "255;0;128;0"), (leida.TextoAccion, leida.TipoComision, leida.Color));

            // Once a commission group holds it, it is "in use" and is not deleted.
            var g = new PromocionesGrupo { Codigo = U(), Nombre = "Grupo", TipoPromocionComision = TipoPromocionComision.PorcComision };
            // The group's member is what makes the rule count as used. The group is a commission
            // group (PorcComision), not a promotion group.
            g.PromocionesEnGrupo.Add(new PromocionEnGrupo { Promocion = r, Orden = 1 });
            F.SaveGrupoPromociones(g);
            Assert.True(F.IsReglaPromocionUtilizada(r.GetEntityID()));
            // While a saved group still holds the rule, DeletePromocion refuses with a
            // BusinessException instead of deleting it.
            Assert.Throws<BusinessException>(() => F.DeletePromocion(r.GetEntityID()));
            // Removing the group through the generic delete also drops its members, so the rule
            // stops being "in use" and can be deleted.
            F.DeleteObject(g);
            Assert.False(F.IsReglaPromocionUtilizada(r.GetEntityID()));
            F.DeletePromocion(r.GetEntityID());
            Assert.Null(F.GetObjectByID<Promocion>(r.ID));
        }

        [Fact]
        public void ReglaComision_NotCompiling_OrWithPromotionActions_IsNotSaved()
        {
            // An action with an unclosed parenthesis does not compile, so the save is refused.
            Assert.Throws<BusinessException>(() => F.SaveReglaComsion(Comision("Comision(")));
            var r = Comision("Descuento(10)");
            // Descuento is a promotion action. A commission rule holding it is refused even though
            // it compiles.
            Assert.Throws<BusinessException>(() => F.SaveReglaComsion(r));
            // ID still 0 shows that the refused rule was never stored.
            Assert.Equal(0, r.ID);
        }
        /// <summary>
        /// An enabled promotion rule whose Descuento(5) action is accepted by SaveReglaPromocion.
        /// </summary>
        static Promocion Promo() => new Promocion { Codigo = U(), Nombre = "Promo " + U(), TextoCondicion = "Factura.Total > 0", TextoCADA = "", TextoAccion = "Descuento(5)", Habilitada = true };

        // A card plan with a financial promotion that ended yesterday and one in force.
        (PlanPagos, PromocionFinanciera, PromocionFinanciera) Financieras()
        {
            // The card is saved with its one three-instalment plan. The plan is then taken back
            // from the card's collection so it carries the ID the save gave it.
            var t = new TarjetaCredito { Codigo = U(), Nombre = "Tarjeta " + U(), TipoTarjeta = TipoTarjeta.CREDIT };
            t.PlanesPagos.Add(new PlanPagos { Cuotas = 3 });
            F.SaveObject(t);
            var plan = t.PlanesPagos.Single();
            // The ended promotion ran from ten days ago to yesterday. The one in force has no end
            // date.
            var vencida = new PromocionFinanciera { Nombre = "Vencida " + U(), PlanPagos = plan, VigenciaDesde = DateTime.Today.AddDays(-10), VigenciaHasta = DateTime.Today.AddDays(-1) };
            var vigente = new PromocionFinanciera { Nombre = "Vigente " + U(), PlanPagos = plan, VigenciaDesde = DateTime.Today };
            // Both promotions are stored before any group refers to them, so group saves and the
            // offered-list query below can find them.
            F.SaveObject(vencida);
            F.SaveObject(vigente);
            return (plan, vencida, vigente);
        }

        [Fact]
        public void MtoGrupoReglasPromociones_SaveListDelete()
        {
            var (plan, vencida, vigente) = Financieras();
            // First() needs at least one branch in the database and throws otherwise.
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
            // The group is saved once with plain members before any member refers to another. The
            // links are added and the group saved again, the order the screen follows; m2.ID is
            // then compared below.
            F.SaveGrupoPromociones(g);
            m1.PromocionesDeshabilita.Add(m2);
            // Besides the other member, m1 disables the card plan and the ended financial
            // promotion, and plans above 6 instalments through DeshabilitarPlanPagosCuotasMayor.
            m1.PlanesPagosDeshabilita.Add(plan);
            m1.PromocionesFinancieraDeshabilita.Add(vencida);
            F.SaveGrupoPromociones(g);

            // GetAllPromocionesGrupo returns the group with its branches and each member's three
            // disable lists filled, which the asserts below read.
            var leido = F.GetAllPromocionesGrupo().Single(x => x.ID == g.ID);
            Assert.Equal(suc.ID, leido.Sucursales.Single().ID);
            var l1 = leido.PromocionesEnGrupo.Single(x => x.Orden == 1);
            Assert.Equal((p1.ID, 6), (l1.Promocion.ID, l1.DeshabilitarPlanPagosCuotasMayor));
            Assert.Equal(m2.ID, l1.PromocionesDeshabilita.Single().ID);
            Assert.Equal(plan.ID, l1.PlanesPagosDeshabilita.Single().ID);
            Assert.Equal(vencida.ID, l1.PromocionesFinancieraDeshabilita.Single().ID);
            // p2 is used only as a member of g, so this true comes from the group.
            Assert.True(F.IsReglaPromocionUtilizada(p2.GetEntityID()));

            // Commission groups are not listed here.
            var gc = new PromocionesGrupo { Codigo = U(), Nombre = "Comisiones", TipoPromocionComision = TipoPromocionComision.PorcComision };
            F.SaveGrupoPromociones(gc);
            // A commission group (PorcComision), saved the same way, is left out of this list.
            Assert.DoesNotContain(F.GetAllPromocionesGrupo(), x => x.ID == gc.ID);

            // Deleting the groups releases p2, so afterwards both rules can be deleted.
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
            // Employee type the member's commission percentages apply to.
            var tipo = new TipoEmpleado { Nombre = "Vendedor " + U() };
            F.SaveObject(tipo);
            var r = Comision("Comision(3)");
            F.SaveReglaComsion(r);
            var g = new PromocionesGrupo { Codigo = U(), Nombre = "Comisiones " + U(), TipoPromocionComision = TipoPromocionComision.PorcComision };
            g.Sucursales.Add(F.GetAllEmptyObject<Sucursal>().First());
            // The member carries 4% of commission, and 1.5% in PtajePagaTercero.
            g.PromocionesEnGrupo.Add(new PromocionEnGrupo { Promocion = r, Orden = 1, TipoEmpleado = tipo, PtajeComision = 4, PtajePagaTercero = 1.5 });
            F.SaveGrupoPromociones(g);

            // As the screen lists commission groups.
            var leido = F.GetAllObject<PromocionesGrupo>(null, true, x => x.Sucursales, x => x.PromocionesEnGrupo[0].Promocion)
                .Where(x => x.TipoPromocionComision == TipoPromocionComision.PorcComision).Single(x => x.ID == g.ID);
            // The list call loads branches and members with their rule, as the commission-group
            // screen asks for them.
            var m = leido.PromocionesEnGrupo.Single();
            // Comision reads 4 here, the same as PtajeComision, with PtajePagaTercero kept apart
            // at 1.5.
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
            // Only the in-memory copy is broken. The stored rule was saved with a valid condition.
            p.TextoCondicion = "Factura.Total >";
            var g = new PromocionesGrupo { Codigo = U(), Nombre = "Grupo", TipoPromocionComision = TipoPromocionComision.DtoPromociones };
            g.PromocionesEnGrupo.Add(new PromocionEnGrupo { Promocion = p, Orden = 1 });
            // Saving the group compiles each member's rule again, and the incomplete condition
            // makes the whole save fail.
            Assert.Throws<BusinessException>(() => F.SaveGrupoPromociones(g));
            // ID still 0 shows that no part of the group was stored.
            Assert.Equal(0, g.ID);
            F.DeletePromocion(p.GetEntityID());
        }

        [Fact]
        public void PromocionesFinancieras_ForGroups_InForceOrDisabledByAMember()
        {
            var (plan, vencida, vigente) = Financieras();
            // The promotion with no end date is offered; the one that ended yesterday is not,
            // while nothing disables it.
            var ids = F.GetPromocionesFinancierasVigentesFuturoODeshabilitanAlgunaPromocionGrupo(null, true).Select(x => x.ID).ToList();
            Assert.Contains(vigente.ID, ids);
            Assert.DoesNotContain(vencida.ID, ids);

            // An ended one stays offered while a group member disables it.
            var p = Promo();
            F.SaveReglaPromocion(p);
            var m = new PromocionEnGrupo { Promocion = p, Orden = 1 };
            // This member disables the ended financial promotion, which is enough to bring it back
            // into the list.
            m.PromocionesFinancieraDeshabilita.Add(vencida);
            var g = new PromocionesGrupo { Codigo = U(), Nombre = "Grupo", TipoPromocionComision = TipoPromocionComision.DtoPromociones };
            g.PromocionesEnGrupo.Add(m);
            F.SaveGrupoPromociones(g);
            Assert.Contains(F.GetPromocionesFinancierasVigentesFuturoODeshabilitanAlgunaPromocionGrupo(), x => x.ID == vencida.ID);
            F.DeletePromocionesGrupo(g.GetEntityID());
            F.DeletePromocion(p.GetEntityID());
        }

        [Fact]
        public void FacturaExistente_CargadaComoLaPantalla_ReglaLeeLaCuentaDelCliente()
        {
            // The rule below names the field Cliente_ followed by this system's code, so the code
            // is random like the rest.
            var sis = new SistemaExterno { Codigo = "S" + U(), Nombre = "Fidelidad" };
            var cli = new Cliente { Nombre = "Cliente " + U() };
            cli.CuentasSistExterno.Add(new CuentaSistExterno { SistemaExterno = sis, Cuenta = "A-17" });
            var f = new Factura { FechaDocumento = DateTime.Today, Cliente = cli };
            f.Lineas.Add(new FacturaLinea { InvoiceArticleID = "1", Cantidad = 2, PrecioUnitario = 50 });
            // Saving the invoice also stores the new customer, its account and the system, whose
            // IDs are compared below.
            F.SaveObject(f);

            // As the rule screens add an existing invoice to their test list.
            var inv = F.GetEmptyObjectByID<Factura>(f.ID);
            // Branch POSs, seller's employee and the customer's accounts with their systems, then
            // the lines' SKUs with bar codes and products.
            F.LoadPropertiesIfNull(inv, null, x => x.Sucursal.POSs, x => x.Vendedor.Empleado, x => x.Cliente.CuentasSistExterno[0].SistemaExterno);
            F.LoadPropertiesForced(inv, null, x => x.Lineas[0].SKUEmpresa.CodigosBarras, x => x.Lineas[0].SKUEmpresa.SKU.Producto);
            // Loads the customer's external-system accounts that the rule reads through
            // Articulo.Cliente_ plus the system code.
            F.LoadClienteSistemasExternosProperties(inv);
            Assert.Equal((sis.ID, 1), (inv.Cliente.CuentasSistExterno.Single().SistemaExterno.ID, inv.Lineas.Count));

            // A rule reads the customer's account in the system on each line: 1% of the 100 of the lines that hold it.
            var g = new PromocionesGrupo();
            // Worked: the one line is 2 × 50 = 100 and matches the account "A-17", so Importe(...)
            // = 100 holds and Comision(1) gives 1% of 100 = 1.
            g.PromocionesEnGrupo.Add(new PromocionEnGrupo { Orden = 1, Promocion = new Promocion { TextoCondicion = "Importe(Articulo.Cliente_" + sis.Codigo + " = \"A-17\") = 100", TextoAccion = "Comision(1)" } });
            // No employee type and no business variables are passed, so the member applies without
            // a type filter.
            Assert.Equal(1d, F.GenerateComisionVendedor(inv, null, g, null).DescuentoAplicado);
            // A system the customer has no account in is an error of the rule.
            g.PromocionesEnGrupo[0].Promocion.TextoCondicion = "Importe(Articulo.Cliente_X" + U() + " = \"A-17\") = 100";
            // The field names a system with a random code the customer has no account in, and
            // evaluating it throws rather than treating the value as empty.
            Assert.Throws<BusinessException>(() => F.GenerateComisionVendedor(inv, null, g, null));
        }

        [Fact]
        public void GrupoPromociones_QuitarMiembroYDeshabilitacion_ComoLaPantalla()
        {
            // Three saved promotions become members with Orden 1, 2 and 3.
            var ps = new[] { Promo(), Promo(), Promo() };
            foreach (var p in ps) F.SaveReglaPromocion(p);
            var g = new PromocionesGrupo { Codigo = U(), Nombre = "Grupo " + U(), TipoPromocionComision = TipoPromocionComision.DtoPromociones };
            var ms = ps.Select((p, i) => new PromocionEnGrupo { Promocion = p, Orden = i + 1 }).ToList();
            ms.ForEach(g.PromocionesEnGrupo.Add);
            F.SaveGrupoPromociones(g);
            // The first member disables both others. The group is saved again after the members
            // have IDs.
            ms[0].PromocionesDeshabilita.Add(ms[1]);
            ms[0].PromocionesDeshabilita.Add(ms[2]);
            F.SaveGrupoPromociones(g);

            // As the screen saves: the third member leaves the grid while the first still disables it, and the second is unchecked.
            var leido = F.GetAllPromocionesGrupo().Single(x => x.ID == g.ID);
            var l1 = leido.PromocionesEnGrupo.Single(x => x.Orden == 1);
            // The third member is taken off with RemoveWithDelete while the first member's disable
            // list still holds it.
            leido.PromocionesEnGrupo.RemoveWithDelete(leido.PromocionesEnGrupo.Single(x => x.Orden == 3));
            // Only the link to the second member is dropped here. That member itself stays in the
            // group.
            l1.PromocionesDeshabilita.Remove(l1.PromocionesDeshabilita.Single(x => x.ID == ms[1].ID));
            F.SaveGrupoPromociones(leido);

            var otra = F.GetAllPromocionesGrupo().Single(x => x.ID == g.ID);
            // Only the members of Orden 1 and 2 remain after the save.
            Assert.Equal(new[] { 1, 2 }, otra.PromocionesEnGrupo.Select(x => x.Orden).OrderBy(x => x));
            // The first member's disable list ends empty: the unchecked link is gone, and so is
            // the link to the removed member.
            Assert.Empty(otra.PromocionesEnGrupo.Single(x => x.Orden == 1).PromocionesDeshabilita);
            // With its member deleted, the third rule no longer counts as used.
            Assert.False(F.IsReglaPromocionUtilizada(ps[2].GetEntityID()));

            F.DeletePromocionesGrupo(g.GetEntityID());
            Assert.False(F.IsReglaPromocionUtilizada(ps[0].GetEntityID()));
            foreach (var p in ps) F.DeletePromocion(p.GetEntityID());
        }

        [Fact]
        public void ComisionesRegeneradas_SoloGruposVigentesEnLaSucursal()
        {
            var tipo = new TipoEmpleado { Nombre = "Vend " + U(), PuedeSerVendedorFactura = true };
            var vendedor = new Usuario { NombreUsuario = "v" + U(), Empleado = new Empleado { Nombre = "Emp " + U(), TipoEmpleado = tipo } };
            F.SaveObject(vendedor);
            // Uses branch 1, which these tests expect to exist.
            var suc = F.GetObjectByID<Sucursal>(1);
            // A random day within about 3000 days, so runs on the same database are unlikely to
            // share a day and see each other's groups and invoices.
            var dia = new DateTime(2003, 1, 1).AddDays(new Random().Next(3000));
            var grupos = new List<PromocionesGrupo>();
            // Groups saved in key order: ended the day before, without the branch, then in force up to the invoice's day.
            foreach (var (desde, hasta, conSucursal, accion) in new[] { (dia.AddDays(-9), (DateTime?)dia.AddDays(-1), true, "Comision(1)"),
                                                                         (dia, (DateTime?)null, false, "Comision(2)"), (dia.AddDays(-1), (DateTime?)dia, true, "Comision(5)") })
            {
                // Saved with the generic SaveObject, which also stores the new rule of each
                // member.
                var g = new PromocionesGrupo { Codigo = U(), Nombre = "Grupo " + U(), TipoPromocionComision = TipoPromocionComision.COMISIONES, VigenciaDesde = desde, VigenciaHasta = hasta };
                if (conSucursal) g.Sucursales.Add(suc);
                g.PromocionesEnGrupo.Add(new PromocionEnGrupo { Orden = 1, TipoEmpleado = tipo, Promocion = new Promocion { Codigo = U(), Nombre = "Com " + U(),
                    TextoCondicion = "Factura.Total > 0", TextoAccion = accion, Habilitada = true, TipoPromocionComision = TipoPromocionComision.COMISIONES } });
                F.SaveObject(g);
                grupos.Add(g);
            }
            // The invoice is at 15:00 of the day. The third group ends at midnight that same day
            // and still applies, so its end counts the whole day.
            var f = new Factura { FechaDocumento = dia.AddHours(15), Vendedor = vendedor, Sucursal = suc };
            // One line of 2 × 100 = 200. The first group ended the day before and the second lacks
            // the branch, which leaves 5% of 200 = 10.
            f.Lineas.Add(new FacturaLinea { InvoiceArticleID = "1", Cantidad = 2, PrecioUnitario = 100 });
            F.SaveObject(f);

            // 5% of 200, by the last group.
            Assert.Equal(10m, F.ReGenerateComisionVendedor(dia, dia.AddDays(1), vendedor.GetEntityID(), null, null).Single().Comision);
            // After the groups are deleted, regenerating the same period yields nothing, so the
            // earlier commission is not kept.
            grupos.ForEach(x => F.DeletePromocionesGrupo(x.GetEntityID()));
            Assert.Empty(F.ReGenerateComisionVendedor(dia, dia.AddDays(1), vendedor.GetEntityID(), null, null));
        }
    }
}
