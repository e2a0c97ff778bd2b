/*
 * Compares two strings ordinally, ignoring case; two nulls count as equal.
 */
using System;

namespace IPoint.Commons.Utils
{
    public static partial class StringUtils
    {
        public static bool EqualsIgnoreCase(this string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}
