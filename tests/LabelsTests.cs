/*
 * Checks the Labels resources two ways. Every text that the generated designer comments spell out
 * must equal its resource value. Every formatted use found in the source tree must name an
 * existing key and supply enough arguments. Given reads the expected texts from the designer files
 * and Args counts the arguments at each call site. The single test runs both checks and uses the
 * given texts to decide which keys also need an exact placeholder count.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using BeldeVik.Properties;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Labels.resx carries the texts its designer comments give and the placeholders its formatted uses fill.</summary>
    public class LabelsTests
    {
        /// <summary>
        /// CallerFilePath fills f with this source file's path at compile time. Two
        /// GetDirectoryName calls climb from the file to the folder that holds tests, and src is
        /// looked for there.
        /// </summary>
        static string Src([CallerFilePath] string f = "") => Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(f)), "src");

        // The keys whose summary comment gives the text ("Looks up a localized string similar to <text>.", or the same in Spanish).
        static Dictionary<string, string> Given()
        {
            var r = new Dictionary<string, string>();
            // Singleline lets the lazy text span continuation lines. The text ends at the period
            // just before the line break and the closing summary tag, and the key is the name of
            // the property that follows.
            var rx = new Regex(@"///   (?:Looks up a localized string similar to|Busca una cadena traducida de) (.*?)\.\r?\n\s*/// </summary>\s*public static string (\w+)", RegexOptions.Singleline);
            foreach (var f in Directory.GetFiles(Path.Combine(Src(), "Properties"), "Labels*.cs"))
                foreach (Match m in rx.Matches(File.ReadAllText(f)))
                {
                    // Continuation lines keep their line break but lose the leading slashes, so a
                    // two-line text becomes one string with an embedded newline.
                    string t = Regex.Replace(m.Groups[1].Value, @"\r?\n\s*///", "\n");
                    int cut = t.IndexOf(" [rest of string was truncated]");
                    // The designer writes the text XML-escaped, so entities are decoded. A later
                    // file with the same key overwrites the earlier entry.
                    r[m.Groups[2].Value] = WebUtility.HtmlDecode(cut < 0 ? t : t.Substring(0, cut));
                }
            return r;
        }

        // Number of arguments after the format: counts top-level commas up to the closing parenthesis.
        static int Args(string s, int i, bool receiver)
        {
            // n starts at -1 for string.Format-style calls so the format argument itself is not
            // counted. any marks that the current top-level argument has content, so
            // X.FormatString() yields 0, while FormatString(a, f(b)) traced from its parenthesis
            // yields 2.
            int depth = 0, n = receiver ? 0 : -1; bool any = false;
            for (; i < s.Length; i++)
            {
                char c = s[i];
                // Quoted literals are skipped whole, stepping over escaped characters, so commas
                // and brackets inside them are not counted.
                if (c == '"' || c == '\'') { for (i++; s[i] != c; i++) if (s[i] == '\\') i++; any = true; }
                else if (c == '(' || c == '[' || c == '{') { if (depth++ > 0 || c != '(') any = true; }
                else if (c == ')' || c == ']' || c == '}') { if (--depth == 0) return n + (any ? 1 : 0); }
                else if (c == ',' && depth == 1) { n++; any = false; }
                else if (!char.IsWhiteSpace(c) && depth > 0) any = true;
            }
            // Reached only when the text ends before the call's parenthesis closes.
            return -1;
        }

        [Fact]
        public void GivenTextsAndFormattedPlaceholders()
        {
            var given = Given();
            // Guards against a regex or path change that silently finds no keys.
            Assert.True(given.Count > 300);
            foreach (var g in given) Assert.Equal(g.Value, Labels.ResourceManager.GetString(g.Key));

            var call = new Regex(@"(?:[Ss]tring\.Format|FormatString)\s*\(\s*(?:BeldeVik\.Properties\.|Properties\.)?Labels\.(\w+)");
            var ext = new Regex(@"(?<![\w.])(?:BeldeVik\.Properties\.|Properties\.)?Labels\.(\w+)\.FormatString\s*\(");
            int uses = 0;
            foreach (var f in Directory.GetFiles(Src(), "*.cs", SearchOption.AllDirectories).Where(x => !x.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar)))
            {
                string s = File.ReadAllText(f);
                // For the string.Format form the count starts at the last parenthesis before the
                // key, which is the call's own. For the extension form the match ends on the
                // opening parenthesis, so the count starts there.
                var found = call.Matches(s).Cast<Match>().Select(m => (m.Groups[1].Value, Args(s, s.LastIndexOf('(', m.Groups[1].Index), false)))
                    .Concat(ext.Matches(s).Cast<Match>().Select(m => (m.Groups[1].Value, Args(s, m.Index + m.Length - 1, true))));
                foreach (var (key, n) in found)
                {
                    string v = Labels.ResourceManager.GetString(key);
                    if (v == null && IPoint.Commons.UI.Properties.Labels.ResourceManager.GetString(key) != null) continue; // the framework's own label
                    Assert.True(v != null, key);
                    uses++;
                    // Throws FormatException when any placeholder index is not below n, so too few
                    // arguments fail even for keys whose texts are given.
                    string.Format(v, new object[n]);
                    // Counts distinct indexes, so "{0} of {1}, {0}" has 2 holes.
                    int holes = Regex.Matches(v, @"\{(\d+)").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().Count();
                    if (!given.ContainsKey(key)) Assert.True(holes == n, $"{key} in {Path.GetFileName(f)}: {holes} placeholders, {n} arguments");
                }
            }
            // Guards against a scan that finds too few formatted uses to mean anything.
            Assert.True(uses > 50);
        }
    }
}
