using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IPoint.BL;
using IPoint.Commons.Exceptions;
using Npgsql;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>The tables users maintain themselves: those of the database schema "custom".</summary>
        public List<string> GetTablasCustomUsuario()
            => Run(null, q => Store.Rows(q, "SELECT table_name FROM information_schema.tables WHERE table_schema = 'custom' AND table_type = 'BASE TABLE' ORDER BY 1"))
                .Select(r => (string)r["table_name"]).ToList();

        string TablaCustom(string nombre)
        {
            if (nombre == null || !GetTablasCustomUsuario().Contains(nombre))
                throw new BusinessException("Seleccione una tabla", ExceptionType.BusinessRulesViolatedException);
            return "SELECT * FROM custom." + Store.Q(nombre);
        }

        /// <summary>The rows of a custom table, with its key, ready to be edited and saved by UpdateTableCustom.</summary>
        public DataTable GetDataTableCustom(string nombre)
        {
            var sql = TablaCustom(nombre);
            var dt = new DataTable(nombre);
            Run(null, q => { using (var da = new NpgsqlDataAdapter(sql, q.Connection) { MissingSchemaAction = MissingSchemaAction.AddWithKey }) da.Fill(dt); });
            return dt;
        }

        /// <summary>Writes the added, changed and deleted rows of the table back to the custom table.</summary>
        public void UpdateTableCustom(DataTable dt, string nombre)
        {
            var sql = TablaCustom(nombre);
            Run(null, q =>
            {
                using (var da = new NpgsqlDataAdapter(sql, q.Connection))
                using (var cb = new NpgsqlCommandBuilder(da) { QuotePrefix = "\"", QuoteSuffix = "\"" })
                    da.Update(dt);
            });
        }

        /// <summary>The interfaces that wrote to the interface log.</summary>
        public List<string> GetInterfacesLog()
            => Run(null, q => Store.Rows(q, "SELECT DISTINCT \"INTERFAZ\" FROM \"LOG_INTERFACES\" WHERE \"INTERFAZ\" IS NOT NULL ORDER BY 1"))
                .Select(r => (string)r["INTERFAZ"]).ToList();

        /// <summary>The interface log entries between the dates, of one interface or of all for null.</summary>
        public DataTable GetLogsInterfaz(DateTime desde, DateTime hasta, string interfaz)
            => Run(null, q =>
            {
                var dt = new DataTable();
                using (var cmd = new NpgsqlCommand("SELECT * FROM \"LOG_INTERFACES\" WHERE \"LOG_DATE\" BETWEEN @d AND @h AND (@i::text IS NULL OR \"INTERFAZ\" = @i) ORDER BY \"LOG_DATE\" DESC", q.Connection, q.Transaction))
                {
                    cmd.Parameters.AddWithValue("d", desde);
                    cmd.Parameters.AddWithValue("h", hasta);
                    cmd.Parameters.AddWithValue("i", (object)interfaz ?? DBNull.Value);
                    using (var r = cmd.ExecuteReader()) dt.Load(r);
                }
                return dt;
            });
    
        /// <summary>Saves the points of sale that changed (their background image), in one transaction.</summary>
        public void SavePOSList(List<IPoint.Entities.POS> list)
        {
            Run(null, q => Store.InTransaction(q, () =>
            {
                foreach (var p in list.Where(x => x.ChangeTracker.State != IPoint.Entities.ObjectState.Unchanged))
                {
                    Store.Save(q, p);
                    p.AcceptChanges();
                }
            }));
        }
    }
}
