/*
 * Stores and reads the entry and exit records of users at branches through the facade's Run, Store
 * and SaveObject helpers. Both read methods go through FindEntradasSalidas, which loads each
 * record with its user's employee type and photo, then sort in memory by entry time. Every save
 * path applies one rule through CheckSalida before anything is written: an exit, when present, may
 * not come before the entry. A record whose exit is null is still open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // Entries and exits of users at branches.
    public partial class ServerFacade
    {
        /// <summary>
        /// Navigation paths loaded with every record, so callers can show the user's employee type
        /// and photo without further queries.
        /// </summary>
        static readonly Expression<Func<EntradaSalida, object>>[] EntradaSalidaIncludes =
            { x => x.Usuario.Empleado.TipoEmpleado, x => x.Usuario.Foto };

        List<EntradaSalida> FindEntradasSalidas(QueryHelper qh, string where, params object[] args)
            => Run(qh, q => Store.GetAll<EntradaSalida>(q, true, false, EntradaSalidaIncludes, where, args));

        /// <summary>The records of the branch and user (null = any) whose entry falls in the range, by entry time.</summary>
        public List<EntradaSalida> GetEntradasSalidas(EntityID<Sucursal> sucursal, EntityID<Usuario> usuario, DateTime desde, DateTime hasta, QueryHelper qh = null)
            => FindEntradasSalidas(qh, "(@p0::bigint IS NULL OR \"IDSucursal\" = @p0) AND (@p1::bigint IS NULL OR \"IDUsuario\" = @p1) AND \"Entrada\" BETWEEN @p2 AND @p3",
                sucursal?.ID, usuario?.ID, desde, hasta).OrderBy(x => x.Entrada).ToList();

        /// <summary>The user's latest records at the branch, newest first.</summary>
        public List<EntradaSalida> GetUltimosRegistrosEntradaSalida(EntityID<Usuario> usuario, EntityID<Sucursal> sucursal, int cantidad, QueryHelper qh)
            => FindEntradasSalidas(qh, "\"IDUsuario\" = @p0 AND \"IDSucursal\" = @p1", usuario.ID, sucursal.ID)
                .OrderByDescending(x => x.Entrada).Take(cantidad).ToList();

        /// <summary>Records an entry (and its exit, null while open) of the user at the branch in the given role.</summary>
        public void SaveEntrada(EntityID<Usuario> usuario, EntityID<Sucursal> sucursal, DateTime entrada, DateTime? salida, EntityID<TipoEmpleado> puesto, string comentarios)
        {
            // The user and the branch are required, while the role and the exit are optional.
            if (usuario == null || sucursal == null) throw new BusinessException(Messages.Validation_Empty);
            // The exit is checked only when it is given, so an open record is accepted with any
            // entry time.
            if (salida.HasValue) CheckSalida(entrada, salida.Value);
            var e = new EntradaSalida { IDUsuario = usuario.ID, IDSucursal = sucursal.ID, Entrada = entrada, Salida = salida, ComentariosRegistro = comentarios };
            // The role is set as a raw foreign key, so no TipoEmpleado entity has to be loaded.
            // Without a role the column is left unset.
            if (puesto != null) e.SetFK("IDTipoEmpleado", puesto.ID);
            SaveObject(e);
        }

        /// <summary>Closes a record with its exit time and comment.</summary>
        public void SaveSalida(EntityID<EntradaSalida> registro, DateTime salida, string comentarios)
        {
            // The stored record is loaded so the new exit can be checked against its own entry
            // time. A missing record raises EntradaSalida_NoExiste before any check runs.
            var e = GetEmptyObjectByID<EntradaSalida>(registro.ID, null, true) ?? throw new BusinessException(Messages.EntradaSalida_NoExiste);
            CheckSalida(e.Entrada, salida);
            e.Salida = salida;
            e.ComentariosRegistro = comentarios;
            SaveObject(e);
        }

        /// <summary>
        /// Saves the whole record as given and applies the same exit rule. Unlike SaveEntrada, it
        /// does not require a user or a branch.
        /// </summary>
        public void SaveEntradaSalida(EntradaSalida e)
        {
            if (e.Salida.HasValue) CheckSalida(e.Entrada, e.Salida.Value);
            SaveObject(e);
        }

        /// <summary>
        /// A record that no longer exists raises the same not-found error as SaveSalida, so the
        /// call does not quietly delete nothing.
        /// </summary>
        public void EliminarEntradaSalida(EntityID<EntradaSalida> registro)
            => DeleteObject(GetEmptyObjectByID<EntradaSalida>(registro.ID) ?? throw new BusinessException(Messages.EntradaSalida_NoExiste));

        /// <summary>
        /// An exit equal to the entry passes. For example, an entry at 09:00 with an exit at 08:30
        /// throws, while an exit at 09:00 is accepted.
        /// </summary>
        static void CheckSalida(DateTime entrada, DateTime salida)
        {
            if (salida < entrada) throw new BusinessException(Messages.EntradaSalida_SalidaAnteriorEntrada);
        }
    }
}
