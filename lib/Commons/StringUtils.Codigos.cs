using System.Collections.Generic;
using System.Linq;

namespace IPoint.Commons.Utils
{
    public static partial class StringUtils
    {
        /// <summary>The code after s: its last digit or letter goes up, carrying leftwards ("A9" gives "B0", "Z" gives "AA", "" gives "1").</summary>
        public static string IncrementString(this string s)
        {
            var c = (s ?? "").ToCharArray();
            for (int i = c.Length - 1; i >= 0; i--)
            {
                if (c[i] == '9') c[i] = '0';
                else if (c[i] == 'z') c[i] = 'a';
                else if (c[i] == 'Z') c[i] = 'A';
                else if (char.IsLetterOrDigit(c[i])) { c[i]++; return new string(c); }
                else continue;
                // Carried past the first character: a new leading one.
                if (i == 0 || !char.IsLetterOrDigit(c[i - 1]))
                    return new string(c, 0, i) + (c[i] == '0' ? '1' : c[i]) + new string(c, i, c.Length - i);
            }
            return new string(c) + "1";
        }

        /// <summary>The label code that follows the given one (see IncrementString).</summary>
        public static string IncrementCodeEtiqString(string code) => code.IncrementString();

        /// <summary>The code after the highest of the codes (longest, then last in order); null when there are none.</summary>
        public static string GetNextString(this IEnumerable<string> codes)
        {
            var max = codes.Where(x => !string.IsNullOrWhiteSpace(x)).OrderBy(x => x.Length).ThenBy(x => x, System.StringComparer.Ordinal).LastOrDefault();
            return max?.IncrementString();
        }
    }
}
