using System.Data.Common;
using System.Linq;

namespace IPoint.Commons.Utils
{
    public static partial class StringUtils
    {
        /// <summary>
        /// The value of a key of a connection string (case-insensitive), or null. An Entity Framework string is read
        /// in its "provider connection string"; the SQL Server keys the connection screen writes are also read from
        /// a PostgreSQL string ("Data Source" is "Host[,Port]", "Initial Catalog" "Database", "User id" "Username",
        /// and a string that names a user has no integrated security).
        /// </summary>
        public static string GetItemFromConnectionString(string connectionString, string key)
        {
            var b = new DbConnectionStringBuilder();
            try { b.ConnectionString = connectionString ?? ""; }
            catch (System.ArgumentException) { return null; }
            string Get(string k) => b.TryGetValue(k, out object v) ? v?.ToString() : null;
            if (Get("provider connection string") is string inner) return GetItemFromConnectionString(inner, key);
            if (Get(key) is string value) return value;
            switch (key.ToLowerInvariant())
            {
                case "data source": return Get("Host") == null ? Get("Server") : Get("Port") == null ? Get("Host") : Get("Host") + "," + Get("Port");
                case "initial catalog": return Get("Database");
                case "user id": return Get("Username") ?? Get("User Name");
                case "integrated security": return (Get("Username") ?? Get("User Name")) == null ? null : "False";
                default: return null;
            }
        }

        /// <summary>The text without control characters (line breaks, tabs...) and trimmed.</summary>
        public static string RemoveEscapeCharacters(string s)
            => s == null ? null : new string(s.Where(c => !char.IsControl(c)).ToArray()).Trim();
    }
}
