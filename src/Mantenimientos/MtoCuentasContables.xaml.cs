/*
 * Maintains accounting accounts by overriding the hooks of the generic MtoBasico base: loading the
 * list, creating a new item, saving and deleting. When the session has a company, the list, the
 * lookups and new accounts are limited to that company, and the company column and editor are
 * hidden. Save and delete go to the server facade and then refresh the accounts lookup of an open
 * ConfigContable document.
 */
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Misc;
using BeldeVik.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Mantenimientos
{
    public partial class MtoCuentasContables : MtoBasico<CuentaContable>
    {
        /// <summary>
        /// Companies loaded once in Initialize; they feed the company lookup and preset the company
        /// of a new account.
        /// </summary>
        List<Empresa> Empresas;

        public ServerFacade ServerFacade
        {
            get { return (ServerFacade)base.Facade; }
        }

        public MtoCuentasContables(IIPointApp app) : base(app)
        {
            
        }

        protected override List<CuentaContable> NewItemList()
        {
            // With a session company, only its accounts are listed. For example, session company
            // ID 3 keeps accounts whose IDEmpresa is 3. Without a session company, all accounts
            // are returned.
            if (base.App.SessionManager.Empresa != null)
                return ServerFacade.GetAllObject<CuentaContable>(null, true).Where(x => x.IDEmpresa == base.App.SessionManager.Empresa.ID).ToList();
            else
                return ServerFacade.GetAllObject<CuentaContable>(null, true);
        }

        protected override void DeleteEntity(CuentaContable e, WaitCursorHelper wait)
        {
            ServerFacade.DeleteCuentaContable(e);

            // Refresh Config Contable if opened.
            Principal2 mw = Application.Current.MainWindow as Principal2;
            var openedView = mw.DocumentOpened(mw.SubMenu_ConfigContable, wait);
            if (openedView != null)
                ((openedView as DevExpress.Xpf.Docking.DocumentPanel).Content as ConfigContable).RefreshCuentasLookup();

        }

        protected override void SaveEntity(CuentaContable e, WaitCursorHelper wait)
        {
            // An account moved by branch auxiliary drops its own auxiliary name and number before
            // saving. Likewise, moving by branch cost centre clears the cost centre number.
            if (e.MuevePorAuxSucursal)
            {
                e.NombreAuxiliar = null;
                e.NumeroAuxiliar = null;
            }

            if (e.MuevePorCCSucursal)
            {
                e.NumeroCentroCostos = null;
            }

            ServerFacade.SaveCuentaContable(e);

            // Refresh Config Contable if opened.
            Principal2 mw = Application.Current.MainWindow as Principal2;
            var openedView = mw.DocumentOpened(mw.SubMenu_ConfigContable, wait);
            if (openedView != null)
                ((openedView as DevExpress.Xpf.Docking.DocumentPanel).Content as ConfigContable).RefreshCuentasLookup();
        }

        protected override InitParams Initialize()
        {
            InitializeComponent();
            // The lookups apply the same company filter as the list. Auxiliary names are
            // de-duplicated with Distinct.
            List<CuentaContable> list = ServerFacade.GetAllEmptyObject<CuentaContable>(base._QueryHelper, true);
            if (base.App.SessionManager.Empresa != null)
                list = list.Where(x => x.IDEmpresa == base.App.SessionManager.Empresa.ID).ToList();

            (MtoControl.Resources["AuxiliaresLookup"] as System.Windows.Data.CollectionViewSource).Source = list.Select(x => x.NombreAuxiliar).Distinct();
            Empresas = ServerFacade.GetAllEmptyObject<Empresa>(base._QueryHelper, true);
            (MtoControl.Resources["EmpresasLookup"] as System.Windows.Data.CollectionViewSource).Source = Empresas;
            return new InitParams() { ControlBasico = MtoControl, CanRemove = true };
        }

        public override object NewItem()
        {
            if (base.App.SessionManager.Empresa != null)
                return new CuentaContable() { Empresa = Empresas.Where(x => x.ID == base.App.SessionManager.Empresa.ID).FirstOrDefault() };
            else
                return new CuentaContable();
        }

        private void EmpresaItem_Initialized(object sender, EventArgs e)
        {
            try
            {
                if (base.App.SessionManager.Empresa != null)
                    (sender as FrameworkElement).Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void MtoControl_GridLoaded(object sender, EventArgs e)
        {
            try
            {
                if (base.App.SessionManager.Empresa != null)
                {
                    // With a fixed company, the company column is hidden, removed from the column
                    // chooser and ungrouped.
                    DevExpress.Xpf.Grid.GridColumn col = MtoControl.Grid.Columns["Empresa.Nombre"];
                    col.ShowInColumnChooser = false;
                    col.Visible = false;
                    col.GroupIndex = -1;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
