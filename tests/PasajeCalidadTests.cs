/*
 * Exercises quality transfer against the shared database fixture. Each test first calls Datos(),
 * which builds a fresh product with two company SKUs in one quality and puts 10 units of the first
 * at a new location. The tests then move units into another quality, check the rules that refuse a
 * transfer, create quality variants per SKU or per product, and run the bar-code and product
 * searches. Every code carries random hex from U(), so repeated runs on the same database do not
 * collide on unique codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Quality transfer (PasajeCalidad): stock moved to the SKU in another quality, new quality variants, searches.</summary>
    [Collection("db")]
    public class PasajeCalidadTests
    {
        /// <summary>
        /// Facade handed over by the "db" collection fixture; the tests of the collection share it,
        /// so rows saved here stay in the database for later tests.
        /// </summary>
        readonly ServerFacade G;
        public PasajeCalidadTests(DbFixture db) { G = db.Facade; }

        /// <summary>
        /// Eight hex characters of a new GUID. Callers trim it further where a code field must be
        /// short.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        // Two SKUs of a product in quality "primera", each with its internal bar code, 10 units of the first at a location.
        (SKUEmpresa a, SKUEmpresa b, Calidad primera, Calidad segunda, DepositoUbicacion u) Datos()
        {
            // Quality codes are one letter plus three hex characters, e.g. "P" + "a3f". The
            // quality code later becomes the suffix of generated internal codes.
            var primera = new Calidad { Codigo = "P" + U().Substring(0, 3), Nombre = "Primera" };
            var segunda = new Calidad { Codigo = "S" + U().Substring(0, 3), Nombre = "Segunda" };
            G.SaveObject(primera); G.SaveObject(segunda);
            var ug = new UnidadGestion { Codigo = U(), Nombre = "Remeras", Nivel = 1 };
            G.SaveObject(ug);
            var p = new Producto { Codigo = "R" + U(), Nombre = "Remera", UnidadGestion = ug };
            var pe = new ProductoEmpresa { IDEmpresa = 1 };
            // Builds SKUs 0 and 1, each coded as the product code plus its index. Each also gets
            // an internal bar code equal to its SKU code, which lets the rules test reuse b's SKU
            // code as a code that is already taken.
            var ses = Enumerable.Range(0, 2).Select(i =>
            {
                var s = new SKU { Codigo = p.Codigo + i, Producto = p };
                p.SKUs.Add(s);
                var se = new SKUEmpresa { SKU = s, Calidad = primera };
                se.CodigosBarras.Add(new CodigoBarra { CodigoBarras = s.Codigo, EsInterno = true });
                pe.SKUsEmpresa.Add(se);
                return se;
            }).ToList();
            // The whole graph (product, SKUs, company row, company SKUs, bar codes) is saved
            // through the product in one call.
            p.ProductosEmpresa.Add(pe);
            G.SaveObject(p);
            var suc = new Sucursal { Codigo = U().Substring(0, 6), Nombre = "S", DescripcionAbreviada = "S", IDEmpresa = 1 };
            var u = new DepositoUbicacion { CodigoBarras = "U", Deposito = new Deposito { Codigo = "D", Nombre = "Dep", Sucursal = suc } };
            G.SaveObject(u);
            var alta = new TipoMovimientoStock { Codigo = U().Substring(0, 6), Descripcion = "Alta", Signo = Signo.Positivo };
            G.SaveTipoMovimientoStock(alta);
            // Only SKU a receives stock: 10 units through a positive movement type at the new
            // location, so b stays at zero.
            G.CreateMovimientosStock(new Dictionary<long, double> { { ses[0].ID, 10 } }, alta.GetEntityID(), u.GetEntityID(), null, DateTime.Today, null);
            return (ses[0], ses[1], primera, segunda, u);
        }

        [Fact]
        public void GenerarPasajeDeCalidad_MovesStockToNewVariant_ThenToTheExistingOne()
        {
            var (a, _, _, segunda, u) = Datos();
            // The screen opens reading the label default, seeded as off.
            Assert.False(G.GetValorParametro(CommonFacade.GetAllEmpresas().First(), ParametrosCodes.IMPRIMIR_ETIQUETA_PASAJE_CALIDAD_DEFAULT).GetBoolean());
            var falla = new FallaMercaderia { Codigo = U(), Nombre = "Mancha" };
            G.SaveObject(falla);
            // Before any transfer there is no company SKU for a in quality segunda.
            Assert.Null(G.GetOtherCalidadFromSKU(a.GetEntityID(), segunda.GetEntityID()));
            var codigo = G.GenerateCodigoInternoSKU(a.SKU, segunda.GetEntityID());
            // The suggested internal code is the SKU code followed by the quality code.
            Assert.Equal(a.SKU.Codigo + segunda.Codigo, codigo);

            // Moves 3 of a's 10 units to segunda, recording one defect, and creates the variant
            // under the suggested code.
            G.GenerarPasajeDeCalidad(a.GetEntityID(), segunda.GetEntityID(), 3, new List<long> { falla.ID }, u.GetEntityID(), codigo);
            var destino = G.GetOtherCalidadFromSKU(a.GetEntityID(), segunda.GetEntityID());
            // The new variant shares a's SKU and carries the supplied code as its internal bar
            // code.
            Assert.Equal((a.IDSKU, codigo), (destino.IDSKU, destino.CodigoInterno.CodigoBarras));
            var stock = G.GetStockSKUsEmpresa(new List<long> { a.ID, destino.ID }, u.ID);
            // 10 − 3 leaves 7 on a, and the new variant holds 3 at the same location.
            Assert.Equal((7d, 3d), (stock[a.ID], stock[destino.ID]));
            // The transfer record is found by its destination and keeps the defect list passed in.
            Assert.Equal(falla.ID, G.GetAllObject<PasajeCalidadSKU>().Single(x => x.IDSKUEmpresaDestino == destino.ID).Fallas.Single().ID);

            // The variant now exists: no new code is needed.
            G.GenerarPasajeDeCalidad(a.GetEntityID(), segunda.GetEntityID(), 2, null, u.GetEntityID(), null);
            // The second transfer passes null for both the defects and the code and reuses the
            // variant: 3 + 2 = 5.
            Assert.Equal(5d, G.GetStockSKUsEmpresa(new List<long> { destino.ID }, u.ID)[destino.ID]);
        }

        [Fact]
        public void GenerarPasajeDeCalidad_Rules()
        {
            var (a, b, primera, segunda, u) = Datos();
            // Each refusal here changes one input: quantity 0, a target quality equal to the
            // current one, and no location.
            Assert.Throws<BusinessException>(() => G.GenerarPasajeDeCalidad(a.GetEntityID(), segunda.GetEntityID(), 0, null, u.GetEntityID(), "X" + U()));
            Assert.Throws<BusinessException>(() => G.GenerarPasajeDeCalidad(a.GetEntityID(), primera.GetEntityID(), 1, null, u.GetEntityID(), "X" + U()));
            Assert.Throws<BusinessException>(() => G.GenerarPasajeDeCalidad(a.GetEntityID(), segunda.GetEntityID(), 1, null, null, "X" + U()));
            // A new variant needs a code that no other bar code has.
            Assert.Throws<BusinessException>(() => G.GenerarPasajeDeCalidad(a.GetEntityID(), segunda.GetEntityID(), 1, null, u.GetEntityID(), null));
            // b's SKU code is already b's internal bar code, so it cannot name the new variant.
            Assert.Throws<BusinessException>(() => G.GenerarPasajeDeCalidad(a.GetEntityID(), segunda.GetEntityID(), 1, null, u.GetEntityID(), b.SKU.Codigo));
            // After all the refusals no variant exists and a still holds its 10 units, so a
            // refused call leaves nothing half written.
            Assert.Null(G.GetOtherCalidadFromSKU(a.GetEntityID(), segunda.GetEntityID()));
            Assert.Equal(10d, G.GetStockTotalSKUEmpresa(a.GetEntityID()));

            // A quality saved without Codigo has no suffix to append, and generating a code for it
            // is refused.
            var sinCodigo = new Calidad { Nombre = "Sin código" };
            G.SaveObject(sinCodigo);
            Assert.Throws<BusinessException>(() => G.GenerateCodigoInternoSKU(a.SKU, sinCodigo.GetEntityID()));
        }

        [Fact]
        public void CrearNuevaCalidad_BySKU_ThenByProduct()
        {
            var (a, b, _, segunda, _) = Datos();
            // Returns true when it creates the variant and false when the variant already exists.
            Assert.True(G.CrearNuevaCalidad(a.GetEntityID(), null, segunda.GetEntityID()));
            Assert.False(G.CrearNuevaCalidad(a.GetEntityID(), null, segunda.GetEntityID()));
            // IDProductoEmpresa is nullable and is set once the company row has been saved.
            var pe = new EntityID<ProductoEmpresa>(a.IDProductoEmpresa.Value);
            // By product, only b still lacks segunda, and the call still returns true. The repeat
            // returns false because every SKU now has the variant.
            Assert.True(G.CrearNuevaCalidad(null, pe, segunda.GetEntityID()));
            Assert.False(G.CrearNuevaCalidad(null, pe, segunda.GetEntityID()));
            // The variant created for b follows the same code pattern, SKU code plus quality code.
            Assert.Equal(b.SKU.Codigo + segunda.Codigo, G.GetOtherCalidadFromSKU(b.GetEntityID(), segunda.GetEntityID()).CodigoInterno.CodigoBarras);
        }

        [Fact]
        public void Searches_ByBarCode_ByProductCodeOrGTIN_AndPacks()
        {
            var (a, b, _, _, _) = Datos();
            // The lookup by internal bar code, with no filters, returns a with its product loaded.
            var porCodigo = G.GetSKUEmpresaByCodigoBarras(a.SKU.Codigo, null, null, false);
            Assert.Equal((a.ID, a.SKU.Producto.CodigoInterno), (porCodigo.ID, porCodigo.SKU.Producto.CodigoInterno));
            // A unit filter holding only the unsaved id −1 excludes every product, so nothing is
            // found.
            Assert.Null(G.GetSKUEmpresaByCodigoBarras(a.SKU.Codigo, null, new List<UnidadGestion> { new UnidadGestion { ID = -1 } }, false));
            // The product's code still matches after lower-casing, and a SKU code also resolves to
            // the same company row.
            Assert.Equal(a.IDProductoEmpresa, G.GetProductoEmpresaByCoditoInternoOrGTIN(a.SKU.Producto.CodigoInterno.ToLower(), true, null).ID);
            Assert.Equal(a.IDProductoEmpresa, G.GetProductoEmpresaByCoditoInternoOrGTIN(b.SKU.Codigo, true, null).ID);
            Assert.Null(G.GetProductoEmpresaByCoditoInternoOrGTIN("NO" + U(), true, null));

            // A plain company SKU has no components until a component list is saved on it.
            Assert.False(G.SKUEsTieneComponentes(a.GetEntityID()));
            // The full entity is loaded (third argument true) before it is saved back as a kit
            // with b as one component.
            var kit = G.GetObjectByID<SKUEmpresa>(a.ID, null, true);
            G.SaveSKUEmpresa(kit, new List<SKUComponente> { new SKUComponente { Componente = b, Cantidad = 1 } });
            Assert.True(G.SKUEsTieneComponentes(a.GetEntityID()));
        }
    }
}
