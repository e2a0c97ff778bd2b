/*
 * Small string extension helpers: null-tolerant tests and formatting, comparison ignoring case and
 * surrounding blanks, removal of spaces, dots, dashes and accent marks, and MD5 hashing. Each
 * method works on its own. The character-removing methods return null for null input.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IPoint.Commons.Utils
{
    public static partial class StringUtils
    {
        /// <summary>
        /// Can be called on a null reference because it is an extension method; null gives true.
        /// </summary>
        public static bool IsNullOrEmpty(this string s) => string.IsNullOrEmpty(s);
        public static bool IsNullOrWhiteSpace(this string s) => string.IsNullOrWhiteSpace(s);
        /// <summary>
        /// string.Format throws FormatException when the format names more arguments than are
        /// given.
        /// </summary>
        public static string FormatString(this string format, params object[] args) => string.Format(format, args);
        public static string ToStringOrEmpty(this object o) => o?.ToString() ?? "";

        /// <summary>
        /// Both sides are trimmed first, so " Ab" equals "ab "; null equals only null.
        /// </summary>
        public static bool EqualsIgnoreCaseTrimmed(this string a, string b)
            => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Only these three characters are removed; tabs and other blanks are kept.
        /// </summary>
        public static string QuitSpaces_Dots_Dash(this string s)
            => s == null ? null : new string(s.Where(c => c != ' ' && c != '.' && c != '-').ToArray());

        /// <summary>Drops accents and other marks: "Añó" gives "Ano".</summary>
        public static string ToUniversalCharacters(this string s)
            => s == null ? null : new string(s.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());

        /// <summary>MD5 of the UTF-8 text, as lowercase hex or, with hexadecimal false, as Base64.</summary>
        public static string EncryptMD5(this string text, bool hexadecimal = true)
        {
            // The using block disposes the hash instance after each call.
            using (var md5 = MD5.Create())
            {
                // Null hashes the same as "".
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                // The 16-byte hash gives 32 lowercase hex characters or 24 Base64 characters.
                return hexadecimal ? string.Concat(hash.Select(b => b.ToString("x2"))) : Convert.ToBase64String(hash);
            }
        }
    }
}
