/*
 * Customer lookups, a permission check and the issuing of manual vouchers. CrearVale validates its
 * inputs, then inside a transaction locks the voucher table so that reading a series' last number
 * and saving the next one cannot interleave with another issue. CrearValePorCSV calls CrearVale
 * for every imported row inside one outer transaction, passing the same query helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Model;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>Whether the function of that code is among the user's permissions, read for the session's level (entidad).</summary>
        public bool UsuarioTienePermiso(string codigoFuncion, ISTEntity entidad, List<PermisoFuncionUsuario> permisos)
            => permisos != null && permisos.Any(p => string.Equals(p.NombreFuncion, codigoFuncion, StringComparison.OrdinalIgnoreCase));

        public List<IReporteLayout> GetAllReprteLayout() => GetAllReprteLayout(null, null);

        /// <summary>
        /// Loads the customers whose key is in the list with one query; repeated keys do not repeat
        /// rows.
        /// </summary>
        public List<Cliente> GetAllClientesBase(List<long> ids, QueryHelper qh = null)
            => Filter<Cliente>(qh, true, "\"IDCliente\" = ANY(@p0)", ids.ToArray()).ToList();

        /// <summary>Customers by name part; soloContado keeps the cash customers.</summary>
        public List<Cliente> GetClientesByFilters(string nombre, bool soloContado, QueryHelper qh = null)
            => Filter<Cliente>(qh, false, "(@p0::text IS NULL OR \"Nombre\" ILIKE '%' || @p0 || '%') AND (NOT @p1 OR \"Contado\")",
                string.IsNullOrWhiteSpace(nombre) ? null : nombre.Trim(), soloContado).OrderBy(x => x.Nombre).ToList();

        /// <summary>
        /// Issues a manual voucher to the customer in the branch of that code of the company, numbered
        /// next in the series of the document type's prefix.
        /// </summary>
        public Vale CrearVale(EntityID<Cliente> cliente, EntityID<Moneda> moneda, decimal monto, EntityID<TipoDocumento> tipoDoc, string comentarios,
            string codigoSucursal, string referencia, DateTime? vencimiento, long idEmpresa, string codigoGiftCard, QueryHelper qh = null)
        {
            // Checked before any query runs: a zero or negative amount is refused.
            if (monto <= 0) throw new BusinessException("El monto del vale debe ser mayor a cero", ExceptionType.TYPE_BUSINESS);
            return Run(qh, q =>
            {
                Vale vale = null;
                Store.InTransaction(q, () =>
                {
                    // All lookups run inside the transaction. A missing document type, a missing
                    // branch (matched by exact code within the company) or a missing customer
                    // throws before the table lock is taken.
                    var tipo = GetEmptyObjectByID<TipoDocumento>(tipoDoc.ID, q) ?? throw new BusinessException("El tipo de documento no existe", ExceptionType.TYPE_BUSINESS);
                    var sucursal = Filter<Sucursal>(q, false, "\"Codigo\" = @p0 AND \"IDEmpresa\" = @p1", codigoSucursal, idEmpresa).FirstOrDefault()
                        ?? throw new BusinessException("No existe la sucursal " + codigoSucursal, ExceptionType.TYPE_BUSINESS);
                    if (GetEmptyObjectByID<Cliente>(cliente.ID, q) == null) throw new BusinessException("No existe el cliente " + cliente.ID, ExceptionType.TYPE_BUSINESS);
                    // SHARE ROW EXCLUSIVE conflicts with itself, so two issues cannot both read
                    // the same maximum. The lock lasts until the transaction ends, which also
                    // covers the insert done by SaveObject.
                    Store.Execute(q, "LOCK TABLE \"Vale\" IN SHARE ROW EXCLUSIVE MODE");
                    // IS NOT DISTINCT FROM lets a null prefix match vouchers whose series is null.
                    // Example: with vouchers numbered 7 and 12 in the series, the next is 13; an
                    // empty series gives null and numbering starts at 1.
                    var ultimo = Store.Scalar(q, "SELECT max(\"Numero\") FROM \"Vale\" WHERE \"Serie\" IS NOT DISTINCT FROM @p0", tipo.Prefijo);
                    vale = new Vale
                    {
                        Serie = tipo.Prefijo, Numero = (ultimo is DBNull || ultimo == null ? 0 : Convert.ToInt64(ultimo)) + 1,
                        Monto = monto, Comentarios = comentarios, Referencia = referencia, Vencimiento = vencimiento, CodigoGiftCard = codigoGiftCard,
                        IsValeManual = true, FechaCreacion = DateTime.Now, IDCliente = cliente.ID, IDSucursal = sucursal.ID, IDMoneda = moneda?.ID,
                    };
                    SaveObject(vale, q);
                });
                return vale;
            });
        }

        /// <summary>Issues one voucher per row of an imported file, all or none.</summary>
        public void CrearValePorCSV(List<ValeSelectionData> filas, EntityID<Moneda> moneda, EntityID<TipoDocumento> tipoDoc, QueryHelper qh = null)
        {
            Run(qh, q => Store.InTransaction(q, () =>
            {
                // Each voucher's reference is the amount followed by today's short date. Every
                // call passes the same q, so its work runs within this transaction.
                foreach (var f in filas)
                    CrearVale(new EntityID<Cliente>(f.IDCliente), moneda, f.Monto, tipoDoc, f.Comentarios, f.CodigoSucursal,
                        f.Monto + " " + DateTime.Today.ToShortDateString(), f.Vencimiento, f.IDEmpresa, f.CodigoGiftCard, q);
            }));
        }
    }
}
