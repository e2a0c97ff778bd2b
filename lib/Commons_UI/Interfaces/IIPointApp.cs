using System.Collections.Generic;
using System.Windows;
using IPoint.Common.BL;
using IPoint.Common.BL.Model;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Interfaces
{
    /// <summary>The signed-in session: user, company, branch and the facade built for them.</summary>
    public partial interface ISessionManager
    {
        CommonFacade Facade { get; }
        CommonFacade FacadeMainServerConnection { get; }
        Empresa Empresa { get; }
        Sucursal Sucursal { get; }
        GrupoComercial GrupoComercial { get; }
        Usuario Usuario { get; }
        long? POSid { get; }
        List<PermisoFuncionUsuario> PermisosUsuario { get; }
        Usuario GetUsuario(string username, string password);
        void CheckUser(string usuario, string password);
        void Login(string usuario, string password, Empresa empresa, Sucursal sucursal);
        void Logout();
        ISTEntity GetEntidadParaPermisoSeguridad();
    }

    /// <summary>What a screen asks of the program that hosts it.</summary>
    public partial interface IIPointApp
    {
        CommonFacade Facade { get; }
        ISessionManager SessionManager { get; }
        CasoUsoID CasoUsoID { get; }
        ApplicationID ApplicationID { get; }
        IIPointApp CreateNew(CasoUsoID id);
        IIPointApp CreateNew(CommonFacade facade);
        IIPointApp CreateNew(CommonFacade facade, CasoUsoID id);
        /// <summary>Shows the use case in the main window (as a document).</summary>
        bool Attach(CasoUso casoUso, Window caller, WaitCursorHelper wait);
        EntityEditForm NewEditForm<T>() where T : ISTEntity, new();
        /// <summary>Whether NewEditForm has a form for the type.</summary>
        bool HasEditForm(System.Type type);
        CasoUso NewViewForm<T>(long id) where T : ISTEntity, new();
        EntitySelectionWindow<T> GetEntitySelectionWindow<T>(WaitCursorHelper wait) where T : ISTEntity, new();
        /// <summary>Opens the selection window of T over the caller; null when the user cancels.</summary>
        EntitySelectionData<T> SelectEntity<T>(Window caller, WaitCursorHelper wait) where T : ISTEntity, new();
    }
}
