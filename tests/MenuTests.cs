/*
 * Checks the main window's menu against the source files rather than a running window. One test
 * loads Principal2.xaml and works out which items can be reached from the bars, through nested
 * sub-items. It then compares them with the `case nameof(...)` labels in Principal2.Menu.cs. The
 * other test checks that BeldeVikApp.cs lists the same entity types in its `HasEditForm` check and
 * in its `NewEditForm<T>` factory.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The main window's menu and the selection windows' actions, read from the program's files.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Walks up from the test's output folder until a folder holds BeldeVik.sln, then returns
        /// its src subfolder.
        /// </summary>
        static string SrcDir()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "BeldeVik.sln"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "src");
        }

        static string Src(string file) => File.ReadAllText(Path.Combine(SrcDir(), file));

        [Fact]
        public void EveryMenuItem_ReachableFromTheBars_AndDispatched()
        {
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            var xaml = XDocument.Parse(Src("Principal2.xaml"));
            // Maps each `x:Name` to its element. ToDictionary throws if two elements share a name.
            var items = xaml.Descendants().Where(e => e.Attribute(x + "Name") != null).ToDictionary(e => e.Attribute(x + "Name").Value);
            // Starts with the item names linked directly inside a Bar element.
            var reached = xaml.Descendants().Where(e => e.Name.LocalName == "Bar").SelectMany(b => b.Elements()).Select(l => (string)l.Attribute("BarItemName")).Where(n => n != null).ToList();
            // Visits the list breadth-first while it grows. A sub-item's links are added unless
            // already present, so each item is visited once and the loop ends. A link to an
            // undeclared name throws in the dictionary lookup.
            for (int i = 0; i < reached.Count; i++)
                if (items[reached[i]].Name.LocalName == "BarSubItem")
                    reached.AddRange(items[reached[i]].Elements().Select(l => (string)l.Attribute("BarItemName")).Except(reached));
            string menu = Src("Principal2.Menu.cs");
            var cases = Regex.Matches(menu, @"case nameof\((\w+)\)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            var clickable = items.Values.Where(e => (string)e.Attribute("ItemClick") == "SubMenu_ItemClick").Select(e => e.Attribute(x + "Name").Value).ToList();

            // Every reachable item handled by SubMenu_ItemClick must have a case in the
            // dispatcher.
            Assert.Empty(clickable.Intersect(reached).Except(cases));
            // A case for an item no bar reaches fails the test.
            Assert.Empty(cases.Except(reached));
            Assert.Contains("SubMenu_ReloadStaticLists", reached);
            // The rest only name screens opened from other screens.
            string code = string.Concat(Directory.GetFiles(SrcDir(), "*.cs", SearchOption.AllDirectories)
                .Where(f => !f.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar)).Select(File.ReadAllText));
            // Exactly four click-handled items sit outside the bars. Each must still be named, as
            // a whole word, in some source file outside obj.
            Assert.Equal(4, clickable.Except(reached).Count());
            Assert.All(clickable.Except(reached), id => Assert.Matches(@"\b" + id + @"\b", code));
        }

        [Fact]
        public void NewAndEdit_OfferedOnlyForTheTypesWithAnEditForm()
        {
            // The app can't be created without WPF: its two lists are read from its file.
            string code = Src("BeldeVikApp.cs");
            // Takes the text from the first occurrence of `from` up to the next occurrence of
            // `to`.
            string Part(string from, string to) { int i = code.IndexOf(from); return code.Substring(i, code.IndexOf(to, i) - i); }
            // Sorts and de-duplicates the typeof names so the comparison ignores order. It drops
            // the generic parameter T.
            string[] Types(string part) => Regex.Matches(part, @"typeof\((\w+)\)").Cast<Match>().Select(m => m.Groups[1].Value).Where(n => n != "T").Distinct().OrderBy(n => n).ToArray();
            string[] offered = Types(Part("bool HasEditForm(", ";"));
            Assert.Equal(Types(Part("EntityEditForm NewEditForm<T>()", "No se encontró el EntityEditForm")), offered);
            Assert.Equal(11, offered.Length);
            // None of these types may appear in the offered list.
            Assert.Empty(offered.Intersect(new[] { "Factura", "Recibo", "CuponPromo", "ArqueoCaja", "Cliente" }));
        }
    }
}
