/*
 * Holds the login session as one lazily created shared instance. Login builds a server facade from
 * the credentials, company and branch, copies the user, company, branch, commercial group and
 * permissions from it, and publishes the user, company, branch and a null POS to
 * ApplicationHelper. The other members read that state, so Login must run before GetUsuario,
 * Logout or GetEntidadParaPermisoSeguridad, which otherwise find a null facade or user.
 */
using System;
using System.Collections.Generic;
using IPoint.Commons.UI.Interfaces;
using IPoint.Entities;
using IPoint.Commons.Utils;
using IPoint.Server.BL;
using IPoint.Common.BL.Model;
using IPoint.Common.BL;
using System.Windows;


namespace BeldeVik
{
    public class SessionManager : ISessionManager
    {
        /// <summary>
        /// Set on the first GetInstance call and reused afterwards; IsCreated reports whether that
        /// has happened.
        /// </summary>
        private static SessionManager instance = null;
        public CommonFacade Facade { get; private set; }
        /// <summary>
        /// Reads Facade cast to ServerFacade, so this is null when Facade holds another
        /// CommonFacade type; setting it writes Facade.
        /// </summary>
        public ServerFacade ServerFacade { get { return Facade as ServerFacade; } set { Facade = value; } }

        public Empresa Empresa { get; private set; }
        public Sucursal Sucursal { get; private set; }
        public GrupoComercial GrupoComercial { get; private set; }
        public Usuario Usuario { get; private set; }
        /// <summary>
        /// This session never has a POS, matching the null POS that Login publishes.
        /// </summary>
        public long? POSid { get { return null; } }
        public List<PermisoFuncionUsuario> PermisosUsuario { get; private set; }

        public static bool IsCreated
        {
            get
            {
                return instance != null;
            }
        }

        public IPoint.Common.BL.CommonFacade FacadeMainServerConnection
        {
            get
            {
                return Facade;
            }
        }

        public static SessionManager GetInstance()
        {
            if (instance == null)
                instance = new SessionManager();

            return instance;
        }

        public Usuario GetUsuario(String username, String password)
        {
            return ServerFacade.GetUsuario(username, password);
        }

        public void CheckUser(string usuario, string password)
        {
            // Static call, so it works before Login and doesn't use this session's facade.
            CommonFacade.CheckUser(usuario, password);
        }

        public void Login(string usuario, string password, Empresa empresa, Sucursal sucursal)
        {
            ServerFacade = new ServerFacade(usuario, password, empresa, sucursal, true, null);
            Usuario = ServerFacade.CallerUser;
            Empresa = ServerFacade.Empresa;
            Sucursal = ServerFacade.Sucursal;
            GrupoComercial = ServerFacade.GrupoComercial;
            PermisosUsuario = ServerFacade.GetAllPermisosUsuario();
            ApplicationHelper.SetLoggedUser(Usuario);
            ApplicationHelper.SetLoggedEmpresa(Empresa);
            ApplicationHelper.SetLoggedSucursal(Sucursal);
            ApplicationHelper.SetLoggedPOS(null);
        }

        public void Logout()
        {
            // The session properties are left set, so the old user stays readable after logout.
            Facade.ResetFechaActual();
            LogHelper.LogLogout(Usuario.IDUsuario, Usuario.NombreUsuario);
        }

        public IPoint.Commons.Interfaces.ISTEntity GetEntidadParaPermisoSeguridad()
        {
            // Picks the narrowest scope that is set: with no branch but a company, the company is
            // returned.
            return (IPoint.Commons.Interfaces.ISTEntity)Sucursal ?? Empresa ?? (IPoint.Commons.Interfaces.ISTEntity)GrupoComercial;
        }
    }
}
