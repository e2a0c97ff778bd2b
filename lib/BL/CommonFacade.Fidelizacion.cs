using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The signed-in user, where the facade has one.</summary>
        protected virtual long? IDUsuarioActual => null;

        /// <summary>Adds (sumar) or takes the points from the card and records the manual movement; the balance can't go below zero.</summary>
        public void MovimientoFidelizacionManual(EntityID<FidelizacionCliente> fidelizacion, decimal puntos, bool sumar, string observaciones, QueryHelper qh = null)
        {
            Run(qh, q => Store.InTransaction(q, () =>
            {
                var saldo = Store.Scalar(q, "SELECT \"Puntos\" FROM \"FidelizacionCliente\" WHERE \"IDFidelizacionCliente\" = @p0 FOR UPDATE", fidelizacion.ID)
                    ?? throw new ErrorDeProgramacionException("No existe la fidelización " + fidelizacion.ID);
                var delta = sumar ? puntos : -puntos;
                if ((decimal)saldo + delta < 0) throw new BusinessException(Messages.Fidelizacion_PuntosNegativos);
                Store.Execute(q, "UPDATE \"FidelizacionCliente\" SET \"Puntos\" = \"Puntos\" + @p0 WHERE \"IDFidelizacionCliente\" = @p1", delta, fidelizacion.ID);
                Store.Execute(q, "INSERT INTO \"MovimientoFidelizacion\" (\"Fecha\", \"Puntos\", \"Manual\", \"Observaciones\", \"IDFidelizacionCliente\", \"IDUsuario\") " +
                                 "VALUES (now(), @p0, true, @p1, @p2, @p3)", delta, observaciones, fidelizacion.ID, IDUsuarioActual);
            }));
        }

        /// <summary>Gives the card with number actual the number nuevo, which no other card may hold.</summary>
        public void UpdateNumeroTarjetaFidelizacion(long actual, long nuevo, QueryHelper qh = null)
        {
            Run(qh, q => Store.InTransaction(q, () =>
            {
                if ((bool)Store.Scalar(q, "SELECT EXISTS (SELECT 1 FROM \"FidelizacionCliente\" WHERE \"Numero\" = @p0)", nuevo))
                    throw new BusinessException(string.Format(Messages.Fidelizacion_NumeroTarjetaEnUso, nuevo));
                Store.Execute(q, "UPDATE \"FidelizacionCliente\" SET \"Numero\" = @p0 WHERE \"Numero\" = @p1", nuevo, actual);
            }));
        }

        public void SaveAutorizacion(Autorizacion autorizacion, QueryHelper qh = null) => SaveObject(autorizacion, qh);

        /// <summary>Whether one of the user's roles, on any level, grants one of the functions.</summary>
        public bool UsuarioTieneFuncion(long idUsuario, string[] funciones, QueryHelper qh = null) =>
            Run(qh, q => (bool)Store.Scalar(q, "SELECT EXISTS (SELECT 1 FROM \"PermisoSeguridad\" p JOIN \"RolFuncion\" rf ON rf.\"IDRol\" = p.\"IDRol\" " +
                "JOIN \"Funcion\" f ON f.\"IDFuncion\" = rf.\"IDFuncion\" WHERE p.\"IDUsuario\" = @p0 AND f.\"Nombre\" = ANY(@p1))", idUsuario, funciones));

        /// <summary>Retail customers whose document is the text, or whose name or surname contains it.</summary>
        public List<ClienteRetail> GetClientesRetail(string filtro, QueryHelper qh = null)
        {
            var t = (filtro ?? "").Trim();
            return Filter<ClienteRetail>(qh, false, "\"NumeroDocumento\" = @p0 OR (\"Nombre\" || ' ' || coalesce(\"Apellido\", '')) ILIKE @p1", t, "%" + t + "%")
                .OrderBy(x => x.NombreApellido).ToList();
        }
    }
}
