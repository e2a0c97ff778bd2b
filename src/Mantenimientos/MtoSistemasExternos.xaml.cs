/*
 * Edits external systems through the generic maintenance base, supplying it with a loader for the
 * full list and a save for a single entity, both through the server facade. Initialization builds
 * the components, puts the loaded companies into the EmpresasLookup resource of the maintenance
 * control, and returns that control to the base class. A button opens an image picker for the bank
 * category and attaches the chosen image to the current item.
 */
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using System;
using System.Collections.Generic;
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Configuracion;
using IPoint.Common.BL.Utils;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI;
using IPoint.Commons.UI.Interfaces;
using IPoint.Entities;

namespace BeldeVik.Mantenimientos
{
    public partial class MtoSistemasExternos : MtoBasico<SistemaExterno>
    {
        /// <summary>
        /// This is a direct cast, so a facade of any other type throws InvalidCastException on
        /// first use.
        /// </summary>
        public IPoint.Server.BL.ServerFacade ServerFacade { get => (IPoint.Server.BL.ServerFacade)Facade; }
        public MtoSistemasExternos(IIPointApp app) : base(app) {}

        protected override List<SistemaExterno> NewItemList()
        {
            return ServerFacade.GetAllObject<SistemaExterno>(null, true);
        }

        protected override void SaveEntity(SistemaExterno e, WaitCursorHelper wait)
        {
            ServerFacade.SaveSistemaExterno(e);
        }

        #region Inicializacion
        private List<Empresa> Empresas;
      
        protected override InitParams Initialize()
        {
            InitializeComponent();
            Empresas = ServerFacade.GetAllEmptyObject<Empresa>(this._QueryHelper, true);
            // The companies are loaded before they are assigned as the lookup source, and Refresh
            // then updates the view of that source.
            var cvsSucursales = MtoControl.Resources["EmpresasLookup"] as System.Windows.Data.CollectionViewSource;
            cvsSucursales.Source = Empresas;
            cvsSucursales.View.Refresh();
            return new InitParams() { ControlBasico = MtoControl };
        }
        #endregion Inicializar
        private void BtnSelectImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // The picker is opened for the Banco image category with a zero final
                    // argument, and the result is used only if ShowPopup returns true.
                    MtoImagenes mtoImagenesBanco = new MtoImagenes(App, true, CategoriaImagen.Banco, this._QueryHelper, 0);
                    if (mtoImagenesBanco.ShowPopup(ContainerWindow, wait))
                    {
                        // The chosen image is fetched again by its ID and set on Actual, and the
                        // window then raises the change and marks itself modified so that the new
                        // image is saved.
                        Imagen imagen = Facade.GetEmptyObjectByID<Imagen>(mtoImagenesBanco.SelectedItem.ID, this._QueryHelper, true);
                        Actual.Imagen = imagen;
                        RaiseActualChanged();
                        SetModified(null);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }

}
