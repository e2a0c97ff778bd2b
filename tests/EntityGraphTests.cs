/*
 * Exercises the entity graph through the shared server facade against the database fixture. Each
 * test builds new objects with random codes, saves them, reads them back through the facade's load
 * paths, and asserts on row counts, values and object identity. NuevoProducto is the common seed:
 * a saved, sized product that has a company row and a cost. The tests check that setting a parent
 * moves a child between lists, that references changed after a read are saved, and that a join row
 * between new members survives one save. They also check that included paths link to the same
 * instances, and which child lists drop deleted rows.
 */
using System;
using System.Linq;
using IPoint.Common.BL.ParamObjects;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The entity graph rules the screens rest on: fix-up on set, changed references saved, join rows, linking on read.</summary>
    [Collection("db")]
    public class EntityGraphTests
    {
        /// <summary>
        /// Shared by every test in the "db" collection. Tests never clean up, so unique codes from
        /// U keep their rows apart.
        /// </summary>
        readonly ServerFacade G;
        public EntityGraphTests(DbFixture db) { G = db.Facade; }

        /// <summary>
        /// The "N" format has no hyphens, so this is always eight lowercase hex characters.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Table and column are quoted identifiers taken from the tests' literals, and the id is
        /// formatted in as a number. The first cell of the single result row is converted to long.
        /// </summary>
        long Count(string table, string column, long id) => Convert.ToInt64(G.ExecuteSelectSQL($"SELECT count(*) FROM \"{table}\" WHERE \"{column}\" = {id}").Rows[0][0]);

        // A new product in a company session, as ProductoEdit builds it: the company row is only set on its side.
        Producto NuevoProducto(decimal costo)
        {
            // Saved first, so the product refers to a stored row.
            var ug = new UnidadGestion { Codigo = U(), Nombre = "UG", Nivel = 1 };
            G.SaveUnidadGestion(ug);
            // A size set with two sizes; the prefixes "S" and "M" keep the two size codes distinct
            // from each other.
            var t = new TalleriaProducto { Codigo = U(), Nombre = "T" };
            t.Talles.Add(new Talle { Codigo = "S" + U(), Nombre = "S", Orden = 1 });
            t.Talles.Add(new Talle { Codigo = "M" + U(), Nombre = "M", Orden = 2 });
            // Saving assigns t.ID, which the product takes as IDTalleria.
            G.SaveTalleriaProducto(t);
            // RequiereTalle with a two-size set: the first test expects two SKU company rows for
            // this product, one per size.
            var p = new Producto { CodigoInterno = "EG" + U(), Nombre = "Prod", UnidadGestion = ug, RequiereTalle = true, IDTalleria = t.ID, CurvaTalles = new CurvaTalles() };
            // pe is never added to the product's own list. It reaches the product only by setting
            // Producto, which is the set-side fix-up under test.
            var pe = new ProductoEmpresa { Producto = p, IDEmpresa = 1 };
            pe.Costo = new Costo { IDEmpresa = 1, CostoValor = costo };
            // The later saves in these tests pass false in the fifth position.
            G.SaveProducto(p, null, false, null, true, null);
            return p;
        }

        [Fact]
        public void FixupOnSet_CompanyRowReachesTheProduct_AndAMoveIsNoDeletion()
        {
            var p = NuevoProducto(150);
            Assert.Equal(1, Count("ProductoEmpresa", "IDProducto", p.ID));
            // 2L, not 2: Equal is resolved over object here, and the cell holds a boxed long,
            // which is not equal to a boxed int.
            Assert.Equal(2L, G.ExecuteSelectSQL($"SELECT count(*) FROM \"SKUEmpresa\" se JOIN \"SKU\" s ON s.\"IDSKU\" = se.\"IDSKU\" WHERE s.\"IDProducto\" = {p.ID}").Rows[0][0]);

            var a = new TarjetaCredito { Nombre = "A" };
            var b = new TarjetaCredito { Nombre = "B" };
            var plan = new PlanPagos { TarjetaCredito = a };
            // Reassigning must remove plan from a's list without recording it in RemovedItems.
            // Otherwise a later save of a would treat the plan as deleted.
            plan.TarjetaCredito = b;
            Assert.Empty(a.PlanesPagos);
            Assert.Empty(a.PlanesPagos.RemovedItems);
            Assert.Same(plan, b.PlanesPagos.Single());
            // A stored entity read again elsewhere (a value a server call returns, then reloaded) is held once.
            plan.ID = 7;
            // A second instance with the same ID, attached to b, must not add a second entry: b's
            // list still holds only the first object.
            new PlanPagos { ID = 7, TarjetaCredito = b };
            Assert.Same(plan, b.PlanesPagos.Single());
        }

        [Fact]
        public void ChangedReferences_CostAndSizeCurveSaved()
        {
            var id = new EntityID<Producto>(NuevoProducto(150).ID);
            using (var q = new IPoint.Common.BL.Utils.QueryHelper())
            {
                // Both reads share q. The cost is saved below even though only p is passed to
                // SaveProducto, so the test expects pe to be reached through the graph read in q.
                var p = G.GetProductoForEdit(id, false, q);
                var pe = G.GetProductoEmpresa(id, q);
                // Tracking starts before the change so that the new value is recorded as a change.
                pe.Costo.StartTracking();
                pe.Costo.CostoValor = 175;
                // One item per SKU with quantity 2. Two sizes give the expected {2, 2} on reread.
                foreach (var s in p.SKUs) p.CurvaTalles.Items.Add(new CurvaTallesItem { CurvaTalles = p.CurvaTalles, Talle = s.Talle, Cantidad = 2 });
                G.SaveProducto(p, null, false, null, false, null);
            }
            using (var q = new IPoint.Common.BL.Utils.QueryHelper())
            {
                var p = G.GetProductoForEdit(id, false, q);
                Assert.Equal(175m, G.GetProductoEmpresa(id, q).Costo.CostoValor);
                Assert.Equal(new[] { 2d, 2d }, p.CurvaTalles.Items.Select(x => x.Cantidad));
                // Tracking starts on the reread items before the edit; only the first item
                // changes, so the expected result is {3, 2}.
                p.CurvaTalles.Items.StartCollectionTrackings();
                p.CurvaTalles.Items[0].Cantidad = 3;
                G.SaveProducto(p, null, false, null, false, null);
            }
            Assert.Equal(new[] { 3d, 2d }, G.GetProductoForEdit(id, false).CurvaTalles.Items.Select(x => x.Cantidad));

            // A stored address changed on an untracked read, as DepositoEdit's address popup does.
            var d = new Deposito { Codigo = U(), Nombre = "D", IDSucursal = 1, Direccion = new Direccion { Calle = "A" } };
            G.SaveDeposito(d);
            // An untracked read. The test expects the street change on the address to be saved
            // even so.
            var leido = G.GetObjectByID<Deposito>(d.ID);
            leido.Direccion.Calle = "B";
            G.SaveDeposito(leido);
            Assert.Equal("B", G.GetObjectByID<Deposito>(d.ID).Direccion.Calle);
        }

        [Fact]
        public void JoinRows_NewMemberDisablingAnother_OneSave()
        {
            // Each promotion gets its own code; the condition, action and CADA texts are passed
            // through unchanged.
            Promocion Promo() => new Promocion { Codigo = U(), Nombre = "P", TextoCondicion = "Factura.Total > 0", TextoCADA = "", TextoAccion = "Descuento(5)", Habilitada = true };
            var g = new PromocionesGrupo { Codigo = U(), Nombre = "Grupo" };
            var m1 = new PromocionEnGrupo { Promocion = Promo(), Orden = 1 };
            var m2 = new PromocionEnGrupo { Promocion = Promo(), Orden = 2 };
            g.PromocionesEnGrupo.Add(m1);
            g.PromocionesEnGrupo.Add(m2);
            // m1 disables m2, a link between two members of the same group, both still unsaved.
            // One save must store both members and the join row.
            m1.PromocionesDeshabilita.Add(m2);
            G.SaveGrupoPromociones(g);
            var leido = G.GetAllPromocionesGrupo().Single(x => x.ID == g.ID);
            // Relies on the save having written the new IDs back into m1 and m2.
            Assert.Equal(m2.ID, leido.PromocionesEnGrupo.Single(x => x.ID == m1.ID).PromocionesDeshabilita.Single().ID);
        }

        [Fact]
        public void LinkingOnRead_DepositParts_AndIncludedItemsReferences()
        {
            // Only six characters of the random code are used here.
            var suc = new Sucursal { Codigo = U().Substring(0, 6), Nombre = "S", IDEmpresa = 1 };
            var lista = new ListaPrecio { Codigo = U(), Nombre = "L", ActiveForReplication = true };
            // The price list is new and reachable only through this link row, so saving the branch
            // must save it too.
            suc.ListasPrecios.Add(new ListaPrecioSucursal { ListaPrecio = lista });
            G.SaveObject(suc);
            var d = new Deposito { Codigo = U(), Nombre = "D", IDSucursal = suc.ID };
            var pasillo = new DepositoPasillo { Nombre = "P", Deposito = d };
            var estanteria = new DepositoEstanteria { Nombre = "E", Pasillo = pasillo };
            // The location refers to the deposit, aisle and shelving built above and to a new
            // shelf. All of them are first saved through d.
            var u = new DepositoUbicacion { CodigoBarras = "U", Deposito = d, Pasillo = pasillo, Estanteria = estanteria, Estante = new DepositoEstante { Nombre = "1", Estanteria = estanteria } };
            d.UbicacionDefault = u;
            G.SaveDeposito(d);

            // As DepositoEdit and StockMovimientoManual read it.
            var leido = G.GetObjectByID<Deposito>(d.ID, null, true, x => x.Pasillos[0].Estanterias[0].Estantes, x => x.Ubicaciones);
            var lu = leido.Ubicaciones.Single();
            Assert.Same(leido.Pasillos.Single(), lu.Pasillo);
            Assert.Same(lu.Pasillo.Estanterias.Single(), lu.Estanteria);
            Assert.Same(lu.Estanteria.Estantes.Single(), lu.Estante);
            // Loaded from the branch side, down to each location's aisle. The default location
            // must resolve to the same instance as the only location.
            var dep = G.GetAllObject<Sucursal>(null, true, x => x.Depositos[0].Ubicaciones[0].Pasillo).Single(x => x.ID == suc.ID).Depositos.Single();
            Assert.Same(dep.Ubicaciones.Single(), dep.UbicacionDefault);
            // As SucursalEdit's "copy from branch" reads the other branch.
            Assert.Equal(lista.ID, G.GetEmptyObjectByID<Sucursal>(suc.ID, null, x => x.ListasPrecios).ListasPrecios.Single().ListaPrecio?.ID);
        }

        [Fact]
        public void ReadingLater_FillsEarlierReferences_AndChildListsSkipDeletedRows()
        {
            // As ConfigTarjetas reads in the commercial group: plans first, companies after.
            var t = new TarjetaCredito { Codigo = U(), Nombre = "T" + U(), TipoTarjeta = TipoTarjeta.CREDIT };
            // Only the company key is set, not an Empresa object.
            var plan = new PlanPagos { Cuotas = 2, IDEmpresa = 1 };
            t.PlanesPagos.Add(plan);
            G.SaveObject(t);
            using (var q = new IPoint.Common.BL.Utils.QueryHelper())
            {
                // Plans are read before companies in the same q. The assert expects the later
                // company read to fill plan.Empresa with that same instance.
                var leido = G.GetAllEmptyObject<PlanPagos>(q).Single(x => x.ID == plan.ID);
                Assert.Same(G.GetAllEmptyObject<Empresa>(q).Single(x => x.ID == 1), leido.Empresa);
            }

            // A deleted sub-category leaves its parent's list (as a deleted branch its company's); a deleted value stays in its category's.
            var cat = new CategoriaProducto { Codigo = U(), Nombre = "C" };
            // The child is linked only through CategoriaPadre and is saved with cat.
            var hija = new CategoriaProducto { Codigo = U(), Nombre = "H", CategoriaPadre = cat };
            G.SaveObject(cat);
            var valor = G.AddValorToCategoria(cat.GetEntityID(), "1", "V", null, null);
            // Both the child and the value are deleted. The asserts expect the child list to be
            // empty while the value stays with Borrado set.
            G.DeleteCategoria(hija.GetEntityID());
            G.DeleteValorCategoria(valor.GetEntityID());
            var leida = G.GetEmptyObjectByID<CategoriaProducto>(cat.ID, null, x => x.CategoriasHijas, x => x.Valores);
            Assert.Empty(leida.CategoriasHijas);
            Assert.True(Assert.Single(leida.Valores).Borrado);
        }
    }
}
