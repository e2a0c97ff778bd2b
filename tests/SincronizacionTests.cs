/*
 * Exercises the facade's branch synchronisation features against the shared database fixture. It
 * covers the alert rows with their schedule times, validation requests with the latest answer and
 * disk size per branch, renaming and deleting a subscription, and looking up a stored SQL query by
 * its internal number. Subscriptions and answers are inserted with raw SQL through
 * ExecuteSelectSQL. Every description and database name carries a random suffix from U(), so rows
 * from other tests on the same database never match.
 */
using System;
using System.Data;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Branch synchronisation alerts (AlertaSincronizacion).</summary>
    [Collection("db")]
    public class SincronizacionTests
    {
        readonly ServerFacade F;
        public SincronizacionTests(DbFixture db) { F = db.Facade; }

        static string U() => PreciosTestData.U();

        /// <summary>
        /// Inserts a subscription under publication 'PUB' and server 'srv' and returns its unique
        /// subscriber database name, which later calls use with 'srv' to address the row.
        /// </summary>
        string Suscripcion(string desc)
        {
            var db = "db" + U();
            F.ExecuteSelectSQL($"INSERT INTO \"Sincronizacion\" (publication, subscriber_server, subscriber_db, description) VALUES ('PUB', 'srv', '{db}', '{desc}') RETURNING 1");
            return db;
        }

        /// <summary>
        /// Re-reads all alerts on every call; Single throws unless exactly one row has this
        /// description, which the random suffix makes unique.
        /// </summary>
        DataRow Fila(string desc) => F.GetAlertasSincronizacion().Rows.Cast<DataRow>().Single(r => (string)r["description"] == desc);

        [Fact]
        public void Alertas_ListedAndScheduleSaved()
        {
            var desc = "Suc " + U();
            Suscripcion(desc);
            var t = F.GetAlertasSincronizacion();
            var fila = t.Rows.Cast<DataRow>().Single(r => (string)r["description"] == desc);
            Assert.True(fila.IsNull("Horario_Completo_Apertura"));
            fila["Horario_Completo_Apertura"] = new TimeSpan(9, 30, 0);
            fila["Horario_Completo_Cierre"] = new TimeSpan(21, 0, 0);
            F.SaveConfiguracionAlertasSincronizacion(t);
            // No pending changes remain after the save, so the saved table has accepted its edits.
            Assert.Null(t.GetChanges());
            Assert.Equal((new TimeSpan(9, 30, 0), new TimeSpan(21, 0, 0)), ((TimeSpan)Fila(desc)["Horario_Completo_Apertura"], (TimeSpan)Fila(desc)["Horario_Completo_Cierre"]));
            Assert.True(Fila(desc).IsNull("Horario_Parcial_Apertura"));
        }

        [Fact]
        public void ValidationRequest_AndLatestAnswerAndSize_ByBranch()
        {
            var desc = "Suc " + U();
            Assert.Equal("SincroControl", F.SendSincroControlRequest(desc));
            Assert.Equal("Validacion Solicitada", F.GetCurrentSincroControlStatus()[desc]);
            Assert.False(F.GetCurrentSpaceData().ContainsKey(desc));
            // Answers are dated one and two minutes ahead so they are newer than the request just
            // sent; the later one has no Estado.
            F.ExecuteSelectSQL($"INSERT INTO \"SincroControl\" (description, \"Fecha\", \"Estado\", \"EspacioMB\") VALUES ('{desc}', now() + interval '1 minute', 'DIFF 3 tablas', 9500.5) RETURNING 1");
            F.ExecuteSelectSQL($"INSERT INTO \"SincroControl\" (description, \"Fecha\", \"EspacioMB\") VALUES ('{desc}', now() + interval '2 minutes', 9600) RETURNING 1");
            // The status still reads "DIFF 3 tablas" while the size reads 9600 from the later row,
            // so the status is expected to come from the latest answer that has an Estado, and the
            // size from the latest answer overall.
            Assert.Equal("DIFF 3 tablas", F.GetCurrentSincroControlStatus()[desc]);
            Assert.Equal("9600", F.GetCurrentSpaceData()[desc]);
            Assert.Throws<BusinessException>(() => F.SendSincroControlRequest(" "));
        }

        [Fact]
        public void Subscription_RenamedAndDeleted()
        {
            var desc = "Suc " + U();
            var db = Suscripcion(desc);
            // The leading space is trimmed, since the row is found again as "Nueva " plus the
            // description, still keyed by 'srv' and the same database.
            F.RenameSincronizacion(" Nueva " + desc, "srv", db);
            Assert.Equal(db, Fila("Nueva " + desc)["subscriber_db"]);
            Assert.Throws<BusinessException>(() => F.RenameSincronizacion("", "srv", db));
            F.ExecuteDeleteSincroQuery("PUB", "srv", db);
            Assert.DoesNotContain(F.GetAlertasSincronizacion().Rows.Cast<DataRow>(), r => (string)r["subscriber_db"] == db);
            // Deleting a subscription that no longer exists raises a BusinessException instead of
            // doing nothing.
            Assert.Throws<BusinessException>(() => F.ExecuteDeleteSincroQuery("PUB", "srv", db));
        }

        [Fact]
        public void ConsultaSQL_ByInternalNumber()
        {
            // The random number is between 100000 and 999998; the negated number is expected to
            // match no query, and the lookup throws rather than returning null.
            long n = new Random().Next(100000, 999999);
            var c = new ConsultaSQL { Nombre = "Diferencias " + U(), Query = "SELECT 1 AS x", IDInterno = n };
            F.SaveObject(c);
            Assert.Equal(c.ID, F.GetConsultaSQLByIDInternoSYVAZO(n).ID);
            Assert.Throws<BusinessException>(() => F.GetConsultaSQLByIDInternoSYVAZO(-n));
        }
    }
}
