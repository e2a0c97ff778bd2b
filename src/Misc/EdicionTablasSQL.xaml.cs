/*
 * Lets a user pick one of the custom tables listed by the server facade, load its rows into a grid
 * and save edits back. The constructor that takes the app fills TablasCustom from
 * Facade.GetTablasCustomUsuario before InitializeComponent, so the list exists when the view is
 * built. The search button asks the facade for the selected table's data and shows it in GridData.
 * Row validation later takes that same DataTable back from ItemsSource and passes it to
 * Facade.UpdateTableCustom under its TableName.
 */
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;


namespace BeldeVik.Misc
{
    /// <summary>
    /// Holds one table name so it can be listed and selected; Nombre is the ToString text of an
    /// item returned by the facade.
    /// </summary>
    public class Tabla
    {
        #region Propiedades

        public string Nombre { get; set; }
        #endregion
        #region Constructor

        public Tabla()
        {
        }
        #endregion

    }
    /// <summary>
    /// Interaction logic for EdicionTablasSQL.xaml
    /// </summary>
    public partial class EdicionTablasSQL : CasoUso
    {
        #region Propiedades

        public Tabla Tabla { get; set; }
        public List<Tabla> TablasCustom { get; set; }

        private ServerFacade Facade { get { return base.Facade as ServerFacade; } }
        #endregion

        #region Constructor

        /// <summary>
        /// This constructor does not call the facade, so TablasCustom stays null.
        /// </summary>
        public EdicionTablasSQL()
        {
            IsModificationControlEnabled = false;
            InitializeComponent();
        }

        /// <summary>
        /// Each item from GetTablasCustomUsuario becomes one Tabla, in the same order; an empty
        /// result gives an empty list.
        /// </summary>
        public EdicionTablasSQL(IIPointApp app) : base(app)
        {
            TablasCustom = new List<Tabla>();
            var lista = Facade.GetTablasCustomUsuario();
            foreach (var item in lista)
            {               
                var linea = new Tabla()
                {
                    Nombre = item.ToString()
                };
                TablasCustom.Add(linea);
            }
            InitializeComponent();
        }
        #endregion

        #region Eventos

        private void Expander_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A MinHeight of 0 counts as unset, so only the first load fixes it; for example,
                // an Expander 200 high gives a MinHeight of 350, and later loads leave it alone.
                if (MinHeight == 0)
                    MinHeight = (sender as Expander).ActualHeight + 150;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // With no table selected, a null name is passed to the facade.
                    GridData.ItemsSource = Facade.GetDataTableCustom(Tabla?.Nombre);
                    GridData.RefreshData();
                    (GridData.View as TableView).BestFitColumns();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Every committed row saves the whole grid DataTable, named after the table it was loaded
        /// from, so the grid must have been loaded by a search first.
        /// </summary>
        private void TableView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            var dt = GridData.ItemsSource as DataTable;
            // The table name was set by the search that loaded the grid.
            if (dt == null || string.IsNullOrEmpty(dt.TableName))
                return;
            // The whole DataTable is sent, not only the row being validated in e.
            Facade.UpdateTableCustom(dt, dt.TableName);
        }

        private void TableView_InitNewRow(object sender, InitNewRowEventArgs e)
        {

        }

        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {

        }
        #endregion
    }
}
