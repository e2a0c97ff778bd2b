using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using IPoint.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;
using Npgsql;

namespace IPoint.Server.BL
{
    /// <summary>
    /// Branch database synchronisations: one row per subscription with its alert schedule; the
    /// branches answer validation requests and report their database size in SincroControl.
    /// </summary>
    public partial class ServerFacade
    {
        public DataTable GetAlertasSincronizacion()
            => Run(null, q => Store.Table(q, "SELECT * FROM \"Sincronizacion\" ORDER BY description"));

        /// <summary>Stores the schedules of the rows changed on the screen.</summary>
        public void SaveConfiguracionAlertasSincronizacion(DataTable alertas) => Run(null, q => Store.InTransaction(q, () =>
        {
            var cambios = alertas.GetChanges(DataRowState.Modified);
            if (cambios == null) return;
            foreach (DataRow r in cambios.Rows)
                Store.Execute(q, "UPDATE \"Sincronizacion\" SET \"Horario_Completo_Apertura\" = @p1, \"Horario_Completo_Cierre\" = @p2, \"Horario_Parcial_Apertura\" = @p3, " +
                                 "\"Horario_Parcial_Cierre\" = @p4 WHERE \"IDSincronizacion\" = @p0", r["IDSincronizacion"], r["Horario_Completo_Apertura"], r["Horario_Completo_Cierre"],
                                 r["Horario_Parcial_Apertura"], r["Horario_Parcial_Cierre"]);
            alertas.AcceptChanges();
        }));

        /// <summary>The latest validation answer (or pending request) of each branch, by description.</summary>
        public Dictionary<string, string> GetCurrentSincroControlStatus()
            => Ultimos("\"Estado\"", "\"Estado\" IS NOT NULL").ToDictionary(r => (string)r["description"], r => (string)r["v"]);

        /// <summary>The latest database size (MB) each branch reported, by description.</summary>
        public Dictionary<string, string> GetCurrentSpaceData()
            => Ultimos("\"EspacioMB\"", "\"EspacioMB\" IS NOT NULL").ToDictionary(r => (string)r["description"], r => ((decimal)r["v"]).ToString("0.##", CultureInfo.InvariantCulture));

        static List<Dictionary<string, object>> Ultimos(string columna, string condicion)
            => Run(null, q => Store.Rows(q, "SELECT DISTINCT ON (description) description, " + columna + " AS v FROM \"SincroControl\" WHERE " + condicion +
                                            " ORDER BY description, \"Fecha\" DESC, \"IDSincroControl\" DESC"));

        /// <summary>Asks the branch to validate its synchronised data; returns the table the request is queued in.</summary>
        public string SendSincroControlRequest(string description)
        {
            if (string.IsNullOrWhiteSpace(description)) throw new BusinessException(Messages.Sincronizacion_SinSucursal);
            Run(null, q => Store.Execute(q, "INSERT INTO \"SincroControl\" (description, \"Fecha\", \"Estado\") VALUES (@p0, now(), 'Validacion Solicitada')", description));
            return "SincroControl";
        }

        /// <summary>Removes the subscription of the publication on the branch server and database.</summary>
        public void ExecuteDeleteSincroQuery(string publicacion, string subscriber, string db)
        {
            if (Run(null, q => Store.Execute(q, "DELETE FROM \"Sincronizacion\" WHERE publication = @p0 AND subscriber_server IS NOT DISTINCT FROM @p1::text " +
                                                "AND subscriber_db IS NOT DISTINCT FROM @p2::text", publicacion, subscriber, db)) == 0)
                throw new BusinessException(Messages.Sincronizacion_NoExiste);
        }

        /// <summary>Names the branch of the subscriptions of the server and database.</summary>
        public void RenameSincronizacion(string sucursal, string subscriber, string db)
        {
            if (string.IsNullOrWhiteSpace(sucursal)) throw new BusinessException(Messages.Sincronizacion_SinSucursal);
            Run(null, q => Store.Execute(q, "UPDATE \"Sincronizacion\" SET description = @p0 WHERE subscriber_server IS NOT DISTINCT FROM @p1::text " +
                                            "AND subscriber_db IS NOT DISTINCT FROM @p2::text", sucursal.Trim(), subscriber, db));
        }

        /// <summary>The stored query with the program's fixed number.</summary>
        public ConsultaSQL GetConsultaSQLByIDInternoSYVAZO(long idInterno)
            => Filter<ConsultaSQL>(null, true, "\"IDInterno\" = @p0", idInterno).FirstOrDefault()
               ?? throw new BusinessException(string.Format(Messages.ConsultaSQL_NoExiste, idInterno));
    }
}
