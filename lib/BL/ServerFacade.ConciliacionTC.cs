/*
 * Credit-card coupon reconciliation. Coupon files are read through IConcileableTC readers, a
 * built-in semicolon CSV plus any found in the extension folder, and stored as CuponesConciliacion
 * rows tied to a card, a currency, a branch and a point of sale. The file name is recorded so each
 * file is read once and its coupons can be deleted together. Card payments of invoices and
 * receipts are shown as CuponesConciliacion with EsPago set. An imported coupon reconciles a
 * payment by carrying IDFacturaMedioPago or IDReciboMedioPago. A payment reconciled without a
 * coupon gets its own EsPago row, the mark. Listing and saving keep these two forms consistent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    /// <summary>
    /// The built-in coupon file format: one coupon a line, separated by ';':
    /// Fecha;Tarjeta;NroTarjeta;Cuotas;Autorizacion;Moneda;Monto;Comercio. Lines that do not start
    /// with a date (headers) are skipped; a bad line is reported.
    /// </summary>
    public class CuponesCSVConciliacion : IConcileableTC
    {
        /// <summary>
        /// The name under which this format is offered next to the extension formats.
        /// </summary>
        public string Nombre => "Cupones CSV (;)";

        public List<CuponesConciliacion> LeerArchivo(string path)
        {
            var cupones = new List<CuponesConciliacion>();
            var errores = new List<string>();
            // The whole file is read at once.
            var lineas = File.ReadAllLines(path);
            for (int n = 0; n < lineas.Length; n++)
            {
                // Fields are trimmed. A blank line still gives one empty field, so c[0] exists.
                var c = lineas[n].Split(';').Select(x => x.Trim()).ToArray();
                // A line whose first field is not a date in either pattern is skipped silently,
                // which covers headers and blank lines.
                if (!DateTime.TryParseExact(c[0], new[] { "dd/MM/yyyy", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var fecha)) continue;
                // After the date, a line needs 8 fields, whole installments, and an amount. A
                // comma decimal is turned into a point, so "150,75" reads as 150.75.
                if (c.Length < 8 || !int.TryParse(c[3], out var cuotas) || !decimal.TryParse(c[6].Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var monto))
                {
                    // The reported line number counts from 1.
                    errores.Add(Path.GetFileName(path) + ", línea " + (n + 1));
                    continue;
                }
                // Fields by position: 0 date, 1 card code, 2 card number, 3 installments, 4
                // authorisation, 5 currency code, 6 amount, 7 shop code.
                cupones.Add(new CuponesConciliacion { Fecha = fecha, TarjetaCodigo = c[1], NroTarjeta = c[2], Cuotas = cuotas, Autorizacion = c[4], MonedaCodigo = c[5], Monto = monto, CodigoComercio = c[7] });
            }
            // Bad lines are collected and reported together after the loop, so a file with any bad
            // line returns no coupons.
            if (errores.Count > 0) throw new BusinessException(Messages.ConciliacionTC_LineasInvalidas + Environment.NewLine + string.Join(Environment.NewLine, errores));
            return cupones;
        }
    }

    public partial class ServerFacade
    {
        /// <summary>The coupon file formats: the built-in one and those of the extension assemblies (parameter DIR_DLLS_EXTENSION).</summary>
        public List<IConcileableTC> GetDllsConciliacionTC()
        {
            // The built-in format is always first.
            var formatos = new List<IConcileableTC> { new CuponesCSVConciliacion() };
            // Without the parameter, or when the folder does not exist, only the built-in format
            // is returned.
            var dir = GetConfigurationDBValue(ParametrosCodes.DIR_DLLS_EXTENSION);
            // Every DLL in the folder is loaded. Only exported, non-abstract types that implement
            // the interface and have a parameterless constructor are instantiated.
            if (!string.IsNullOrWhiteSpace(dir) && Directory.Exists(dir))
                foreach (var dll in Directory.GetFiles(dir, "*.dll"))
                    foreach (var t in Assembly.LoadFrom(dll).GetExportedTypes().Where(x => typeof(IConcileableTC).IsAssignableFrom(x) && !x.IsAbstract && x.GetConstructor(Type.EmptyTypes) != null))
                        formatos.Add((IConcileableTC)Activator.CreateInstance(t));
            return formatos;
        }

        /// <summary>
        /// Reads the coupons of every file in the folder not read before (by file name), of the card
        /// given or, with codigoAutomatico, of the card whose code the coupon names; each is placed
        /// in the branch or point of sale whose CodigoValidacionTC is its shop code. Returns how
        /// many were stored.
        /// </summary>
        public int LeerArchivosConciliacion(TarjetaCredito tarjeta, IConcileableTC formato, string dir, bool? codigoAutomatico)
        {
            // Requires a format, an existing folder, and either a card or codigoAutomatico true.
            if (formato == null || string.IsNullOrWhiteSpace(dir) || !Directory.Exists(dir) || tarjeta == null && codigoAutomatico != true)
                throw new BusinessException(Messages.ConciliacionTC_DatosLectura);
            return Run(null, q =>
            {
                int n = 0;
                // All files of the folder are stored within this one transaction.
                Store.InTransaction(q, () =>
                {
                    // Sorting by path gives a fixed reading order.
                    foreach (var path in Directory.GetFiles(dir).OrderBy(x => x))
                    {
                        var archivo = Path.GetFileName(path);
                        // Files are matched by name only. A file already read is skipped, even if
                        // its content changed, until EliminarArchivoConciliacion removes its
                        // coupons.
                        if ((bool)Store.Scalar(q, "SELECT EXISTS (SELECT 1 FROM \"CuponesConciliacion\" WHERE \"ArchivoImportacion\" = @p0)", archivo)) continue;
                        foreach (var c in formato.LeerArchivo(path))
                        {
                            // The coupon's card code is looked up, ignoring case, only in
                            // automatic mode and only when the code is not empty.
                            var tc = codigoAutomatico == true && !string.IsNullOrEmpty(c.TarjetaCodigo)
                                ? Store.Rows(q, "SELECT \"IDTarjetaCredito\" AS id, \"Codigo\" AS cod FROM \"TarjetaCredito\" WHERE upper(\"Codigo\") = upper(@p0)", c.TarjetaCodigo).FirstOrDefault()
                                : null;
                            // With neither a matching card nor a given card, reading stops and the
                            // message names the code and the file.
                            if (tc == null && tarjeta == null) throw new BusinessException(string.Format(Messages.ConciliacionTC_TarjetaNoExiste, c.TarjetaCodigo, archivo));
                            // A card found from the coupon wins over the given card, and the code
                            // is replaced by the stored one.
                            c.IDTarjetaCredito = tc != null ? (long)tc["id"] : tarjeta.ID;
                            c.TarjetaCodigo = tc != null ? (string)tc["cod"] : tarjeta.Codigo;
                            // An empty currency code leaves IDMoneda as the reader set it. An
                            // unknown code stops the read.
                            if (!string.IsNullOrEmpty(c.MonedaCodigo))
                                c.IDMoneda = (long?)Store.Scalar(q, "SELECT \"IDMoneda\" FROM \"Moneda\" WHERE upper(\"Codigo\") = upper(@p0)", c.MonedaCodigo)
                                             ?? throw new BusinessException(string.Format(Messages.ConciliacionTC_MonedaNoExiste, c.MonedaCodigo, archivo));
                            // The shop code is matched exactly against the points of sale. When
                            // several match, the first row is taken.
                            var pos = Store.Rows(q, "SELECT \"IDPOS\" AS p, \"IDSucursal\" AS s FROM \"POS\" WHERE \"CodigoValidacionTC\" = @p0", c.CodigoComercio).FirstOrDefault();
                            c.IDPOS = (long?)pos?["p"];
                            // The branch comes from the matched point of sale, else from a branch
                            // with that code, else it stays null. Example: a code found only on a
                            // branch gives that branch and a null IDPOS.
                            c.IDSucursal = (long?)pos?["s"] ?? (long?)Store.Scalar(q, "SELECT \"IDSucursal\" FROM \"Sucursal\" WHERE \"CodigoValidacionTC\" = @p0", c.CodigoComercio);
                            // The file name is what the skip check above and
                            // EliminarArchivoConciliacion match on.
                            c.ArchivoImportacion = archivo;
                            c.TipoConciliacion = TipoConciliacion.Sin_Conciliar;
                            Store.Save(q, c);
                            n++;
                        }
                    }
                });
                // Counts the coupons stored across all files.
                return n;
            });
        }

        /// <summary>Deletes the coupons read from the file; returns how many.</summary>
        public int EliminarArchivoConciliacion(string archivo)
        {
            // A blank name is refused before any SQL runs.
            if (string.IsNullOrWhiteSpace(archivo)) throw new BusinessException(Messages.ConciliacionTC_DatosLectura);
            // Only imported coupons are deleted. Payment marks (EsPago) stay. Execute's count of
            // deleted rows is returned.
            return Run(null, q => Store.Execute(q, "DELETE FROM \"CuponesConciliacion\" WHERE \"ArchivoImportacion\" = @p0 AND NOT \"EsPago\"", archivo));
        }

        /// <summary>
        /// The coupons and the card payments (of invoices and receipts) of the period, currency,
        /// cards, branch and point of sale whose reconciliation is one of tipos; a payment is
        /// reconciled as the coupon linked to it, or as its own mark (without counterpart).
        /// </summary>
        public Tuple<List<CuponesConciliacion>, List<CuponesConciliacion>> GetCuponesConciliacion(List<TipoConciliacion> tipos, DateTime? desde, DateTime? hasta,
            Moneda moneda, List<TarjetaCredito> tarjetas, Sucursal sucursal, POS pos, QueryHelper qh)
            => Run(qh, q =>
            {
                // These arguments are shared by both queries: @p0 and @p1 date bounds, @p2
                // currency, @p3 card IDs, @p4 branch, @p5 point of sale, @p6 reconciliation types.
                // An empty card list matches nothing, because = ANY of an empty array is never
                // true.
                var args = new object[] { desde?.Date, hasta?.Date, moneda?.ID, tarjetas.Select(x => x.ID).ToArray(), sucursal?.ID, pos?.ID, tipos.Select(x => (int)x).ToArray() };
                // Placeholders: {0} date column, {1} currency, {2} card, {3} branch, {4} point of
                // sale. The upper bound is the day after hasta at midnight, exclusive, so the
                // whole last day is included.
                const string filtro = " (@p0::timestamp IS NULL OR {0} >= @p0) AND (@p1::timestamp IS NULL OR {0} < @p1 + interval '1 day') AND (@p2::bigint IS NULL OR {1} = @p2)" +
                                      " AND {2} = ANY(@p3) AND (@p4::bigint IS NULL OR {3} = @p4) AND (@p5::bigint IS NULL OR {4} = @p5)";
                // Imported coupons only, with their own type among tipos, sorted by date.
                var cupones = Store.GetAll<CuponesConciliacion>(q, false, false, null, "NOT \"EsPago\" AND \"TipoConciliacion\" = ANY(@p6) AND" +
                    string.Format(filtro, "\"Fecha\"", "\"IDMoneda\"", "\"IDTarjetaCredito\"", "\"IDSucursal\"", "\"IDPOS\""), args).OrderBy(x => x.Fecha).ToList();
                var pagos = new List<CuponesConciliacion>();
                // The same query runs for invoice payments and receipt payments. Receipts have no
                // point of sale, so their pos is NULL and a given point of sale excludes every
                // receipt.
                foreach (var (tabla, doc, fecha) in new[] { ("FacturaMedioPago", "Factura", "FechaDocumento"), ("ReciboMedioPago", "Recibo", "Fecha") })
                {
                    // l is the imported coupon linked to the payment, and c is the payment's own
                    // mark. The type comes from the coupon, else the mark, else 0. marca is the
                    // mark's ID, or 0 when the payment has none, and becomes the row's ID.
                    var sql = "SELECT mp." + Store.Q("ID" + tabla) + " AS id, d." + Store.Q(fecha) + " AS fecha, mp.\"IDTarjetaCredito\" AS tc, t.\"Codigo\" AS tcod, mp.\"NroTarjeta\" AS nro, " +
                              "mp.\"Cuotas\" AS cuotas, mp.\"Autorizacion\" AS aut, d.\"IDMoneda\" AS mon, m.\"Codigo\" AS mcod, mp.\"Importe\" AS monto, d.\"IDSucursal\" AS suc, " +
                              (doc == "Factura" ? "d.\"IDPOS\"" : "NULL::bigint") + " AS pos, coalesce(c.\"IDCuponesConciliacion\", 0) AS marca, " +
                              "coalesce(l.\"TipoConciliacion\", c.\"TipoConciliacion\", 0) AS tipo, coalesce(l.\"Comentarios\", c.\"Comentarios\") AS com, " +
                              "coalesce(l.\"IDUsuarioConciliacion\", c.\"IDUsuarioConciliacion\") AS usr " +
                              "FROM " + Store.Q(tabla) + " mp JOIN " + Store.Q(doc) + " d USING (" + Store.Q("ID" + doc) + ") JOIN \"TarjetaCredito\" t ON t.\"IDTarjetaCredito\" = mp.\"IDTarjetaCredito\" " +
                              "LEFT JOIN \"Moneda\" m ON m.\"IDMoneda\" = d.\"IDMoneda\" " +
                              "LEFT JOIN \"CuponesConciliacion\" l ON NOT l.\"EsPago\" AND l." + Store.Q("ID" + tabla) + " = mp." + Store.Q("ID" + tabla) +
                              " LEFT JOIN \"CuponesConciliacion\" c ON c.\"EsPago\" AND c." + Store.Q("ID" + tabla) + " = mp." + Store.Q("ID" + tabla) +
                              " WHERE coalesce(l.\"TipoConciliacion\", c.\"TipoConciliacion\", 0) = ANY(@p6) AND" +
                              string.Format(filtro, "d." + Store.Q(fecha), "d.\"IDMoneda\"", "mp.\"IDTarjetaCredito\"", "d.\"IDSucursal\"", doc == "Factura" ? "d.\"IDPOS\"" : "NULL::bigint");
                    // Each payment becomes a CuponesConciliacion flagged EsPago, next to the
                    // coupons.
                    foreach (var r in Store.Rows(q, sql, args))
                    {
                        var p = new CuponesConciliacion
                        {
                            ID = (long)r["marca"], EsPago = true, Fecha = (DateTime)r["fecha"], IDTarjetaCredito = (long)r["tc"], TarjetaCodigo = (string)r["tcod"],
                            NroTarjeta = (string)r["nro"], Cuotas = (int)r["cuotas"], Autorizacion = (string)r["aut"], IDMoneda = (long?)r["mon"], MonedaCodigo = (string)r["mcod"],
                            Monto = (decimal)r["monto"], IDSucursal = (long?)r["suc"], IDPOS = (long?)r["pos"], TipoConciliacion = (TipoConciliacion)(int)r["tipo"],
                            Comentarios = (string)r["com"], IDUsuarioConciliacion = (long?)r["usr"]
                        };
                        // Which link is set tells SaveConciliacion whether the payment came from
                        // an invoice or a receipt.
                        if (tabla == "FacturaMedioPago") p.IDFacturaMedioPago = (long)r["id"]; else p.IDReciboMedioPago = (long)r["id"];
                        pagos.Add(p);
                    }
                }
                // Both lists are sorted by date.
                return Tuple.Create(cupones, pagos.OrderBy(x => x.Fecha).ToList());
            });

        /// <summary>
        /// Stores the coupons' reconciliation and deletes the coupons given. A payment marked
        /// without counterpart keeps its own mark; a payment set back to unreconciled loses its
        /// mark and the coupon linked to it. A payment reconciles one coupon only.
        /// </summary>
        public void SaveConciliacion(List<CuponesConciliacion> cambios, List<CuponesConciliacion> borrar) => Run(null, q => Store.InTransaction(q, () =>
        {
            // Only stored imported coupons are deleted. Payments and unsaved rows in borrar are
            // ignored.
            foreach (var c in borrar.Where(x => x.ID != 0 && !x.EsPago)) Store.Delete(q, c);
            // Payments are handled before coupons. A payment set back to unreconciled first
            // unlinks its coupon, and a coupon linked in the same save is then applied after that.
            foreach (var c in cambios.Where(x => x.EsPago))
            {
                // The link that is set picks the column. IDFacturaOReciboMP is passed as its
                // value.
                string col = c.IDFacturaMedioPago != null ? "IDFacturaMedioPago" : "IDReciboMedioPago";
                if (c.TipoConciliacion == TipoConciliacion.Sin_Conciliar)
                {
                    // Removes the payment's mark.
                    Store.Execute(q, "DELETE FROM \"CuponesConciliacion\" WHERE \"EsPago\" AND " + Store.Q(col) + " = @p0", c.IDFacturaOReciboMP);
                    // Any coupon linked to the payment goes back to type 0, loses both links, its
                    // comments and its user, and becomes free to reconcile again.
                    Store.Execute(q, "UPDATE \"CuponesConciliacion\" SET \"TipoConciliacion\" = 0, \"IDFacturaMedioPago\" = NULL, \"IDReciboMedioPago\" = NULL, \"Comentarios\" = NULL, " +
                                     "\"IDUsuarioConciliacion\" = NULL WHERE " + Store.Q(col) + " = @p0", c.IDFacturaOReciboMP);
                    // The mark row no longer exists, so the object drops its ID.
                    c.ID = 0;
                }
                else Store.Save(q, c);
            }
            // Coupons are handled after the payments.
            foreach (var c in cambios.Where(x => !x.EsPago))
            {
                if (c.IDFacturaOReciboMP != null)
                {
                    string col = c.IDFacturaMedioPago != null ? "IDFacturaMedioPago" : "IDReciboMedioPago";
                    // A payment reconciles one coupon only. Another coupon already linked to it
                    // stops the whole save.
                    if ((bool)Store.Scalar(q, "SELECT EXISTS (SELECT 1 FROM \"CuponesConciliacion\" WHERE NOT \"EsPago\" AND " + Store.Q(col) + " = @p0 AND \"IDCuponesConciliacion\" <> @p1)", c.IDFacturaOReciboMP, c.ID))
                        throw new BusinessException(string.Format(Messages.ConciliacionTC_PagoYaConciliado, c));
                    // The coupon now holds the reconciliation, so the payment's own mark is
                    // removed.
                    Store.Execute(q, "DELETE FROM \"CuponesConciliacion\" WHERE \"EsPago\" AND " + Store.Q(col) + " = @p0", c.IDFacturaOReciboMP);
                }
                Store.Save(q, c);
            }
            // Cleared only after every change was stored inside the transaction.
            cambios.ForEach(x => x.Modified = false);
        }));
    }
}
