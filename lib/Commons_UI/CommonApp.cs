using System;
using System.Windows;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI
{
    /// <summary>The program that hosts the screens.</summary>
    public enum ApplicationID { IPoint, Manager, Comercial, BELDEVIK }

    /// <summary>
    /// Base of the program object handed to every screen: the facade of the session, and the windows
    /// that the framework itself provides. The program adds its own screens by overriding.
    /// </summary>
    public abstract partial class CommonApp : IIPointApp
    {
        readonly CommonFacade _facade;

        protected CommonApp(CasoUsoID casoUsoID) : this(null, casoUsoID) { }
        protected CommonApp(CommonFacade facade) : this(facade, null) { }
        protected CommonApp(CommonFacade facade, CasoUsoID id)
        {
            _facade = facade;
            CasoUsoID = id;
        }

        /// <summary>The facade given to this app, else the session's.</summary>
        public CommonFacade Facade => _facade ?? SessionManager?.Facade;
        public CasoUsoID CasoUsoID { get; }

        public abstract ISessionManager SessionManager { get; }
        public abstract ApplicationID ApplicationID { get; }
        public abstract IIPointApp CreateNew(CasoUsoID id);
        public abstract IIPointApp CreateNew(CommonFacade facade);
        public abstract IIPointApp CreateNew(CommonFacade facade, CasoUsoID id);
        public abstract bool Attach(CasoUso casoUso, Window caller, WaitCursorHelper wait);

        /// <summary>The framework's own edit forms (orders); null lets the program supply one.</summary>
        public virtual EntityEditForm NewEditForm<T>() where T : ISTEntity, new() => typeof(T) == typeof(Pedido) ? new Stock.PedidoEdit(this) : null;
        /// <summary>Whether NewEditForm gives a form for the type.</summary>
        public virtual bool HasEditForm(Type type) => type == typeof(Pedido);

        /// <summary>The framework has no view form of its own; null lets the program supply one.</summary>
        public virtual CasoUso NewViewForm<T>(long id) where T : ISTEntity, new() => null;

        /// <summary>The framework's selection windows; null for a type it has none for.</summary>
        public virtual EntitySelectionWindow<T> GetEntitySelectionWindow<T>(WaitCursorHelper wait) where T : ISTEntity, new()
        {
            if (typeof(T) == typeof(Sucursal))
                return SucursalSelection.GetSingle(this, wait) as EntitySelectionWindow<T>;
            if (typeof(T) == typeof(Usuario))
                return UsuarioSelection.GetSingle(this, wait) as EntitySelectionWindow<T>;
            if (typeof(T) == typeof(ListaPrecio))
                return ListaPrecioSelection.GetSingle(this, wait) as EntitySelectionWindow<T>;
            if (typeof(T) == typeof(Proveedor))
                return ProveedorSelection.GetSingle(this, wait) as EntitySelectionWindow<T>;
            if (typeof(T) == typeof(Cliente))
                return ClienteSelection.GetSingle(this, wait) as EntitySelectionWindow<T>;
            if (typeof(T) == typeof(SKUEmpresa))
                return SKUEmpresaSelection.GetSingle(this, wait) as EntitySelectionWindow<T>;
            if (typeof(T) == typeof(Area))
                return NombreEntitySelection<Area>.GetSingle(this, wait) as EntitySelectionWindow<T>;
            if (typeof(T) == typeof(Temporada))
                return NombreEntitySelection<Temporada>.GetSingle(this, wait) as EntitySelectionWindow<T>;
            return null;
        }

        public EntitySelectionData<T> SelectEntity<T>(Window caller, WaitCursorHelper wait) where T : ISTEntity, new()
        {
            EntitySelectionWindow<T> window = GetEntitySelectionWindow<T>(wait);
            if (window == null)
                throw new ErrorDeProgramacionException("No hay ventana de selección para " + typeof(T).Name);
            return window.ShowPopup(caller, wait) ? window.SelectedItem : null;
        }
    }
}
