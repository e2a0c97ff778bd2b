using System;
using System.Data.Common;
using System.Net;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using Npgsql;

namespace IPoint.Common.BL
{
    /// <summary>The connection data a company's alias stands for.</summary>
    public class ConnectionINFO
    {
        public string Server { get; set; }
        public string DataBase { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public partial class CommonFacade
    {
        /// <summary>Opens and closes a connection with the string; false with the error's message when it fails.</summary>
        public static bool TryConnectionString(string connectionString, out string resultMessage)
        {
            try
            {
                using (var c = new NpgsqlConnection(NpgsqlConnectionString(connectionString))) c.Open();
                resultMessage = "";
                return true;
            }
            catch (Exception ex) when (ex is NpgsqlException || ex is ArgumentException || ex is InvalidOperationException || ex is System.Net.Sockets.SocketException || ex is FormatException)
            {
                resultMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Asks the configuration service (application property ConnectionInfoAPIUrl, "{0}" for the alias) the
        /// connection of a company's alias; it answers "Server=..;DataBase=..;UserName=..;Password=..". Null when it knows none.
        /// </summary>
        public static ConnectionINFO GetConnectionINFOFromAPI(string alias)
        {
            string url = PropertiesManager.GetApplicationProperty("ConnectionInfoAPIUrl");
            if (string.IsNullOrWhiteSpace(url))
                throw new BusinessException("No está configurada la dirección del servicio de configuración (ConnectionInfoAPIUrl).", ExceptionType.Warning);
            if (string.IsNullOrWhiteSpace(alias)) return null;
            string answer;
            using (var client = new WebClient())
                answer = client.DownloadString(string.Format(url, Uri.EscapeDataString(alias.Trim())));
            var b = new DbConnectionStringBuilder { ConnectionString = answer.Trim() };
            string Get(string key) => b.TryGetValue(key, out object v) ? v?.ToString() : null;
            return Get("Server") == null ? null : new ConnectionINFO { Server = Get("Server"), DataBase = Get("DataBase"), UserName = Get("UserName"), Password = Get("Password") };
        }

        /// <summary>A new (closed) connection to the program's database.</summary>
        public NpgsqlConnection GetSqlConnection() => new NpgsqlConnection(NpgsqlConnectionString(PropertiesManager.GetConnectionString()));

        /// <summary>
        /// The PostgreSQL form of a connection string: a plain Npgsql string as it is; the connection screen's
        /// string (SQL Server keys inside an Entity Framework string, server "host[,port]") read into its Npgsql keys.
        /// </summary>
        public static string NpgsqlConnectionString(string connectionString)
        {
            try { return new NpgsqlConnectionStringBuilder(connectionString).ConnectionString; }
            catch (ArgumentException) { }
            string Get(string key) => StringUtils.GetItemFromConnectionString(connectionString, key);
            var server = (Get("Data Source") ?? "").Split(',');
            var b = new NpgsqlConnectionStringBuilder { Host = server[0].Trim(), Database = Get("Initial Catalog") };
            if (server.Length > 1) b.Port = int.Parse(server[1].Trim());
            // With integrated security no user is named: Npgsql signs in as the user of this machine.
            if (!(bool.TryParse(Get("Integrated Security"), out bool integrated) && integrated)) { b.Username = Get("User id"); b.Password = Get("Password"); }
            if (int.TryParse(Get("Connection Timeout"), out int timeout)) b.Timeout = timeout;
            return b.ConnectionString;
        }
    }
}
