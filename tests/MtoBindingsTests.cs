/*
 * Guards the XAML bindings of maintenance screens by comparing them with the entity types found by
 * reflection. The first test scans every view whose root is MtoBasico. It reads the entity type
 * from the root's type argument, then checks each screen-level binding. A binding through
 * `Actual.` must name a real property. A bare name that matches an entity property is flagged, but
 * only in the views listed in Bare. The second test resolves each `Actual.`/`Costo.` binding path,
 * and each grid column's FieldName, against the types ConfiguracionSKUEmpresa exposes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using IPoint.Entities;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The maintenance views (MtoBasico, the screen is the DataContext) reach the entity through Actual.</summary>
    public class MtoBindingsTests
    {
        // Views that bound the entity's properties by bare name.
        static readonly string[] Bare = { "MtoGrupoReglasPromociones.xaml", "MtoGrupoReglasComisiones.xaml", "MtoCuentasContables.xaml", "MtoTiposMedioPago.xaml" };

        /// <summary>
        /// CallerFilePath gives this source file's own path, so src is looked up next to the tests
        /// folder, not next to the binaries.
        /// </summary>
        static string Src([CallerFilePath] string file = "") => Path.Combine(Path.GetDirectoryName(file), "..", "src");

        [Fact]
        public void MtoViews_BindEntityPropertiesThroughActual()
        {
            var errores = new List<string>();
            foreach (string f in Directory.GetFiles(Src(), "*.xaml", SearchOption.AllDirectories))
            {
                XElement root = XElement.Load(f);
                if (root.Name.LocalName != "MtoBasico") continue;
                // TypeArguments holds a prefixed name; the part after the colon is the entity
                // class name.
                string entidad = ((string)root.Attributes().First(a => a.Name.LocalName == "TypeArguments")).Split(':')[1];
                // GetType returns null for an unknown name, so a view naming a missing entity
                // throws here.
                var props = typeof(EntityBase).Assembly.GetType("IPoint.Entities." + entidad).GetProperties().Select(p => p.Name).ToList();
                // Templates and grid columns bind their row, not the screen.
                foreach (XAttribute a in root.DescendantsAndSelf().Where(e => !e.AncestorsAndSelf().Any(x => x.Name.LocalName.EndsWith("Template") || x.Name.LocalName.EndsWith("Columns"))).SelectMany(e => e.Attributes()))
                {
                    // Captures the optional `Actual.` prefix and the first identifier of the path.
                    // For example, `{Binding Path=Actual.Codigo}` gives Actual. and Codigo.
                    Match m = Regex.Match(a.Value, @"^\{Binding (?:Path=)?(Actual\.)?(\w+)");
                    // A binding through Actual that names no property fails. A bare binding fails
                    // only if its name is an entity property and the view is one of the listed
                    // four.
                    if (m.Success && (m.Groups[1].Success ? !props.Contains(m.Groups[2].Value) : props.Contains(m.Groups[2].Value) && Bare.Contains(Path.GetFileName(f))))
                        errores.Add(Path.GetFileName(f) + ": " + a.Value);
                }
            }
            Assert.Empty(errores);
        }

        /// <summary>ConfiguracionSKUEmpresa (the screen is the DataContext) binds its SKU, its cost and its grids' rows by the entities' names.</summary>
        [Fact]
        public void ConfiguracionSKUEmpresa_BindsTheEntitiesNames()
        {
            var pantalla = new Dictionary<string, System.Type> { ["Actual"] = typeof(SKUEmpresa), ["Costo"] = typeof(Costo), ["Producto"] = typeof(ProductoEmpresa), ["Componentes"] = typeof(List<SKUComponente>) };
            // Follows a property path one step at a time. Any step that does not exist turns the
            // result into null.
            System.Type Tipo(System.Type t, IEnumerable<string> ruta) => ruta.Aggregate(t, (x, p) => x?.GetProperty(p)?.PropertyType);
            // The first segment must be one of the screen's keys; the rest is walked on that type.
            System.Type DePantalla(string ruta) => pantalla.TryGetValue(ruta.Split('.')[0], out var t) ? Tipo(t, ruta.Split('.').Skip(1)) : null;
            XElement root = XElement.Load(Path.Combine(Src(), "Ediciones", "Productos", "ConfiguracionSKUEmpresa.xaml"));
            // Only whole `{Binding Actual...}` or `{Binding Costo...}` values are checked here.
            // Unresolved paths are collected as errors.
            var errores = root.Descendants().SelectMany(e => e.Attributes()).Select(a => Regex.Match(a.Value, @"^\{Binding ((?:Actual|Costo)\.[\w.]+)\}$"))
                .Where(m => m.Success && DePantalla(m.Groups[1].Value) == null).Select(m => m.Value).ToList();
            // Grid columns bind the rows of the grid's items.
            foreach (XElement grid in root.Descendants().Where(e => e.Name.LocalName == "GridControl"))
            {
                // Resolves the grid's ItemsSource path and takes its generic argument as the row
                // type. For example, Componentes gives SKUComponente.
                var fila = DePantalla(Regex.Match((string)grid.Attribute("ItemsSource"), @"\{Binding ([\w.]+)\}").Groups[1].Value).GetGenericArguments()[0];
                // Each column's dotted FieldName must resolve on the row type.
                errores.AddRange(grid.Descendants().Select(c => (string)c.Attribute("FieldName")).Where(f => f != null && Tipo(fila, f.Split('.')) == null));
            }
            Assert.Empty(errores);
        }
    }
}
