using System.Data.Common;
using System.Linq;

namespace IPoint.Commons.Utils
{
    public static partial class StringUtils
    {
        /// <summary>The value of a key of a connection string (case-insensitive), or null.</summary>
        public static string GetItemFromConnectionString(string connectionString, string key)
        {
            var b = new DbConnectionStringBuilder();
            try { b.ConnectionString = connectionString ?? ""; }
            catch (System.ArgumentException) { return null; }
            return b.TryGetValue(key, out object v) ? v?.ToString() : null;
        }

        /// <summary>The text without control characters (line breaks, tabs...) and trimmed.</summary>
        public static string RemoveEscapeCharacters(string s)
            => s == null ? null : new string(s.Where(c => !char.IsControl(c)).ToArray()).Trim();
    }
}
