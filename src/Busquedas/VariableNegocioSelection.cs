/*
 * Search window for VariableNegocio entries with removal enabled. GetFilteredItems filters by the
 * name in one text box, and DeleteEntity deletes by a row's name. Button_Click fills the selected
 * row's Promociones text with the promotions that use that variable. The private Facade property
 * shadows the base one with a ServerFacade cast, so these server-specific calls are reachable.
 * Controls_Initialized captures the name box and hides the company column when the session already
 * has a company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using IPoint.Server.BL;
using IPoint.Entities;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Properties;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.BaseWindows;

namespace BeldeVik.Busquedas
{
    /// <summary>
    /// Interaction logic for VariableNegocioSelection.xaml
    /// </summary>
    public partial class VariableNegocioSelection : SingletonEntitySelectionWindow<VariableNegocio, VariableNegocioSelection>
    {
        //Referencias a los controles definidos en el Xaml
        private TextEdit TxtNombre;

        /// <summary>
        /// The as cast yields null when the base facade is some other type.
        /// </summary>
        private ServerFacade Facade
        {
            get { return base.Facade as ServerFacade; }
        }

        protected VariableNegocioSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            this.InitializeComponent();
            ShowRemoveButton = true;
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            //Cargar las variables de negocio
            return Facade.GetVariablesNegocioByFilters(this.TxtNombre.Text)
                                      .Cast<EntitySelectionData>().ToList();
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            return null;
        }

        private void Controls_Initialized(object sender, EventArgs e)
        {
            try
            {
                // Reads Tag from either element kind, so content elements such as grid columns can
                // share this handler with ordinary controls.
                string tag = sender is FrameworkContentElement
                    ? (sender as FrameworkContentElement).Tag.ToStringOrEmpty()
                    : (sender as FrameworkElement).Tag.ToStringOrEmpty();

                switch (tag)
                {
                    case "TxtNombre":
                        this.TxtNombre = sender as TextEdit;
                        break;
                    case "ColEmpresa":
                        // Hides the company column only when the session has a company selected;
                        // otherwise the column keeps its XAML visibility.
                        if (App.SessionManager.Empresa != null)
                            (sender as DevExpress.Xpf.Grid.GridColumn).Visible = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Deletes by the row's Nombre and reports success; a null entity makes no server call and
        /// still returns true.
        /// </summary>
        public override bool DeleteEntity(EntitySelectionData entity, WaitCursorHelper wait)
        {
            if(entity != null)
                Facade.DeleteVariableNegocio((entity as VariableNegocioSelectionData).Nombre);
            return true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VariableNegocioSelectionData data = this.MainGrid.SelectedItem as VariableNegocioSelectionData;
                if (data == null) return;

                // Fetches the names of the promotions that use this variable, matched by the row's
                // Nombre.
                List<string> promociones = this.Facade.GetPromocionesQueUilizanVariableNegocio(data.Nombre);   

                if (promociones.Count > 0)
                {
                    // Example: two promotions give "(2)" followed by their names, joined by
                    // Flatten with a newline separator.
                    data.Promociones = "(" + promociones.Count.ToString() + ")" + promociones.Flatten<string>("\n");
                
                }else
                {
                    data.Promociones = BeldeVik.Properties.Labels.VariablesNegocioSelection_SinUtilizar;
                }

                // RefreshData redraws the grid so the row's new Promociones text appears.
                this.MainGrid.RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
    }
}
