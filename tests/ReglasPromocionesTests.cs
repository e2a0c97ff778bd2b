using System;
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
    }
}
