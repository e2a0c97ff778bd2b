using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>SKU configuration (ConfiguracionSKUEmpresa): cost, properties and components saved and reloaded.</summary>
    [Collection("db")]
    public class ConfiguracionSKUEmpresaTests
    {
        readonly ServerFacade G;
        public ConfiguracionSKUEmpresaTests(DbFixture db) { G = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void SaveSKUEmpresa_SavesConfigurationAndComponentList()
        {
            var ug = new UnidadGestion { Codigo = U(), Nombre = "Kits", Nivel = 1 };
            G.SaveObject(ug);
            var p = new Producto { Codigo = "K" + U(), Nombre = "Kit", UnidadGestion = ug };
            var skus = Enumerable.Range(0, 3).Select(i => new SKU { Codigo = p.Codigo + i, Producto = p }).ToList();
            var pe = new ProductoEmpresa { IDEmpresa = 1 };
            var se = skus.Select(s => new SKUEmpresa { SKU = s }).ToList();
            skus.ForEach(p.SKUs.Add); se.ForEach(pe.SKUsEmpresa.Add);
            p.ProductosEmpresa.Add(pe);
            G.SaveObject(p);

            var kit = G.GetObjectByID<SKUEmpresa>(se[0].ID, null, true);
            kit.Costo = new Costo { CostoValor = 12.5m, IDEmpresa = 1 };
            kit.Propiedades.Add(new PropiedadProducto { Nombre = "Peso", Valor = "2" });
            G.SaveSKUEmpresa(kit, new List<SKUComponente> { new SKUComponente { Componente = se[1], Cantidad = 2 }, new SKUComponente { Componente = se[2], Cantidad = 1 } });

            var back = G.GetObjectByID<SKUEmpresa>(se[0].ID, null, true);
            Assert.Equal(12.5m, back.Costo.CostoValor);
            Assert.Equal("2", back.Propiedades.Single().Valor);
            Assert.Equal(new[] { se[1].ID, se[2].ID }, back.Componentes.Select(x => x.IDComponente.Value).OrderBy(x => x));

            // Dropping a component from the working list deletes its row.
            G.SaveSKUEmpresa(back, back.Componentes.Where(x => x.IDComponente == se[2].ID).ToList());
            Assert.Equal(se[2].ID, G.GetObjectByID<SKUEmpresa>(se[0].ID).Componentes.Single().IDComponente);
        }
    }
}
