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
    /// <summary>Issue 17: the maintenance views (MtoBasico, the screen is the DataContext) reach the entity through Actual.</summary>
    public class MtoBindingsTests
    {
        // Views that bound the entity's properties by bare name.
        static readonly string[] Bare = { "MtoGrupoReglasPromociones.xaml", "MtoGrupoReglasComisiones.xaml", "MtoCuentasContables.xaml", "MtoTiposMedioPago.xaml" };

        static string Src([CallerFilePath] string file = "") => Path.Combine(Path.GetDirectoryName(file), "..", "src");

        [Fact]
        public void MtoViews_BindEntityPropertiesThroughActual()
        {
            var errores = new List<string>();
            foreach (string f in Directory.GetFiles(Src(), "*.xaml", SearchOption.AllDirectories))
            {
                XElement root = XElement.Load(f);
                if (root.Name.LocalName != "MtoBasico") continue;
                string entidad = ((string)root.Attributes().First(a => a.Name.LocalName == "TypeArguments")).Split(':')[1];
                var props = typeof(EntityBase).Assembly.GetType("IPoint.Entities." + entidad).GetProperties().Select(p => p.Name).ToList();
                // Templates and grid columns bind their row, not the screen.
                foreach (XAttribute a in root.DescendantsAndSelf().Where(e => !e.AncestorsAndSelf().Any(x => x.Name.LocalName.EndsWith("Template") || x.Name.LocalName.EndsWith("Columns"))).SelectMany(e => e.Attributes()))
                {
                    Match m = Regex.Match(a.Value, @"^\{Binding (?:Path=)?(Actual\.)?(\w+)");
                    if (m.Success && (m.Groups[1].Success ? !props.Contains(m.Groups[2].Value) : props.Contains(m.Groups[2].Value) && Bare.Contains(Path.GetFileName(f))))
                        errores.Add(Path.GetFileName(f) + ": " + a.Value);
                }
            }
            Assert.Empty(errores);
        }
    }
}
