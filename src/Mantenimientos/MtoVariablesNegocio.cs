/*
 * Edits one named business variable as a grid of value rows, each row tied to an Empresa and a
 * ValidoDesde date and holding a date, number or text value. When the current entity is set, the
 * form takes its name and works out its kind from whichever value field is filled, then loads
 * every row stored under that name into Valores. Rows added in the grid get the current name, the
 * first Empresa on offer and today's date, and rows removed from the grid are queued in
 * DeletedVariables. On save, each kept row loses the value fields of the other kinds and takes the
 * form's name, and then kept and deleted rows go to the facade in one call. The constructor loads
 * the name list and the Empresa list before the XAML is built.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DevExpress.XtraEditors.DXErrorProvider;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using IPoint.Commons.UI.Util;
using System;
using BeldeVik.Properties;
using DevExpress.Xpf.Editors.Settings;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Interaction logic for MtoVariablesNegocio.xaml
    /// </summary>
    public partial class MtoVariablesNegocio : EntityEditForm<VariableNegocio>
    {
        /// <summary>
        /// Holds rows removed through DeleteValor_Click since the last save; it goes to
        /// SaveValoresVariableNegocio with Valores and is emptied once that call returns.
        /// </summary>
        private List<VariableNegocio> DeletedVariables;
        /// <summary>
        /// Holds every VariableNegocio, loaded once in the constructor; TxtNombre_Validate checks
        /// new names against it.
        /// </summary>
        private List<VariableNegocio> AllVariables;
        /// <summary>
        /// Holds the Empresa choices for the grid column: only the session's Empresa when one is
        /// set, otherwise all of them. TableView_InitNewRow takes its first element.
        /// </summary>
        private List<Empresa> Empresas;

        /// <summary>
        /// The constructor throws if the app's facade is not a ServerFacade, so later members can
        /// use this without a null check.
        /// </summary>
        public ServerFacade Facade => base.Facade as ServerFacade;
        public bool IsNewEntity { get; set; }
        public string Nombre { get; set; }
        public TipoVariableNegocio Tipo { get; set; }
        /// <summary>
        /// Holds the rows stored under the current Nombre and is bound to the grid; RetriveValores
        /// refills it.
        /// </summary>
        public ObservableCollection<VariableNegocio> Valores { get; set; }

        #region Public (Constructors)
        public MtoVariablesNegocio(IIPointApp app) : base(app)
        {
            if (Facade == null) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
            IsNewEntity = true;
            Valores = new ObservableCollection<VariableNegocio>();
            AllVariables = Facade.GetAllEmptyObject<VariableNegocio>(_QueryHelper);
            DeletedVariables = new List<VariableNegocio>();
            // This list is filled before InitializeComponent because ColEmpresa_Initialized reads
            // it as the column is built.
            if (app.SessionManager.Empresa != null) Empresas = new List<Empresa> { Facade.GetEmptyObjectByID<Empresa>(app.SessionManager.Empresa.ID, _QueryHelper) };
            else Empresas = Facade.GetAllEmptyObject<Empresa>(_QueryHelper);

            InitializeComponent();
        }
        #endregion

        #region Protected (Methods)
        protected override VariableNegocio RetrieveSelectedEntity(long id)
        {
            // Passes x => x.Empresa along with the id so the loaded entity comes with its Empresa.
            return Facade.GetEmptyObjectByID<VariableNegocio>(id, _QueryHelper, true, x => x.Empresa);
        }

        protected override void OnActualSetted(WaitCursorHelper wait)
        {
            base.OnActualSetted(wait);
            if (Actual == null) return;
            Nombre = Actual.Nombre;
            RaisePropertyChanged(this, x => x.Nombre);
            // Date is checked first, then number. A row with ValorFecha null and ValorNum 5 gives
            // NUMERO, and a row with both null gives TEXTO.
            if (Actual.ValorFecha != null) Tipo = TipoVariableNegocio.FECHA;
            else if (Actual.ValorNum != null) Tipo = TipoVariableNegocio.NUMERO;
            else Tipo = TipoVariableNegocio.TEXTO;
            RaisePropertyChanged(this, x => x.Tipo);
            // This call must come after Nombre is set, because the rows are looked up by that
            // name.
            RetriveValores();
            IsNewEntity = Actual.IsNewEntity();
            RaisePropertyChanged(this, x => x.IsNewEntity);
        }
        protected override void SaveEntity(WaitCursorHelper wait)
        {
            // Refuses a save only when nothing is kept and nothing is deleted. Deleting every row
            // still saves, because DeletedVariables is then not empty.
            if (Valores.Count == 0 && DeletedVariables.Count == 0) throw new BusinessException(Labels.MtoVariablesNegocio_SaveEntity_ErrorSinValor);
            foreach (var item in Valores)
            {
                // Keeps only the field for the chosen kind. With Tipo NUMERO, a row that also has
                // a leftover ValorStr keeps just ValorNum. Any other Tipo leaves all three fields
                // as they are.
                switch (Tipo)
                {
                    case TipoVariableNegocio.FECHA:
                        item.ValorStr = null;
                        item.ValorNum = null;
                        break;
                    case TipoVariableNegocio.NUMERO:
                        item.ValorStr = null;
                        item.ValorFecha = null;
                        break;
                    case TipoVariableNegocio.TEXTO:
                        item.ValorNum = null;
                        item.ValorFecha = null;
                        break;
                    default:
                        break;
                }
                // Every row takes the form's name, so a rename in the form carries to all values.
                item.Nombre = Nombre;
            }
            Facade.SaveValoresVariableNegocio(Valores.ToList(), DeletedVariables);
            // Runs only after the facade call returns; if that call throws, the deletions stay
            // queued.
            DeletedVariables.Clear();

            if (Actual != null)
            {
                // Actual takes the first saved row's name and id, so the form's entity points at a
                // stored row.
                if (Valores.Any())
                {
                    Actual.Nombre = Valores[0].Nombre;
                    Actual.IDVariableNegocio = Valores[0].IDVariableNegocio;
                }
            }
        }
        #endregion //Protected

        #region Overriden Properties
        /// <summary>
        /// Gives no delete button for the variable as a whole; values are removed row by row.
        /// </summary>
        protected override Button DeleteButton => null;
        protected override List<FrameworkElement> ControlsToFocus => new List<FrameworkElement> { ValidationContainer };
        public override FrameworkElement ContentTitleElement => ContentTitle;
        #endregion

        #region Events handlers
        #region CmbTipo_SelectedIndexChanged
        private void CmbTipo_SelectedIndexChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Shows exactly one value column and offers it in the column chooser. It reads the
                // Tipo property, not the combo's index.
                ColValorNum.ShowInColumnChooser = ColValorNum.Visible = Tipo == TipoVariableNegocio.NUMERO;
                ColValorTexto.ShowInColumnChooser = ColValorTexto.Visible = Tipo == TipoVariableNegocio.TEXTO;
                ColValorFecha.ShowInColumnChooser = ColValorFecha.Visible = Tipo == TipoVariableNegocio.FECHA;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
        #endregion
        #region TxtNombre_Validate
        private void TxtNombre_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            try
            {
                // The emptiness check runs first. The duplicate check runs only for new entities
                // and compares upper-cased names, so "iva" clashes with a stored "IVA".
                if (e.Value == null || e.Value.ToString().IsNullOrWhiteSpace()) e.SetError(Messages.Validation_Empty.FormatString("Nombre"), ErrorType.Critical);
                else if (Actual != null && Actual.IsNewEntity() && AllVariables.Any(x => x.Nombre.ToUpper() == e.Value.ToString().ToUpper()))
                    e.SetError(Labels.MtoVariablesNegocio_NombreExiste.FormatString(Nombre), ErrorType.Critical);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
        #endregion
        #region ColEmpresa_Initialized
        private void ColEmpresa_Initialized(object sender, System.EventArgs e)
        {
            try
            {
                // With a session Empresa there is only one choice, so the column is hidden. Its
                // ItemsSource is still set so the column keeps its Empresa list.
                if (base.App.SessionManager.Empresa != null) ColEmpresa.Visible = false;
                (ColEmpresa.EditSettings as ComboBoxEditSettings).ItemsSource = Empresas;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
        #endregion
        #region NewValor_Click
        private void NewValor_Click(object sender, ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(GridData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
        #endregion
        #region DeleteValor_Click
        private void DeleteValor_Click(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Only a row that RemoveFromGrid actually returns is queued for deletion; a null
                // result adds nothing.
                var deleted = RemoveFromGrid(GridData, Valores, false);
                if (deleted != null) DeletedVariables.Add(deleted);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
        #endregion
        #region GridData_Events
        private void TableView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            try
            {
                // Marks the form as modified from grid edits.
                GridControlHelper.SetModified((sender as TableView).Grid, e, this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
        private void TableView_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            try
            {
                // The new row is prefilled with the current name and defaults before the user
                // edits it.
                var row = (VariableNegocio)(sender as TableView).Grid.GetRow(e.RowHandle);
                if (row != null)
                {
                    row.Nombre = Nombre;
                    // First() throws when Empresas is empty; the catch below passes that to
                    // ExceptionHandler.
                    row.Empresa = Empresas.First();
                    row.ValidoDesde = DateTime.Today;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
        private void TableView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            try
            {
                // The row needs an Empresa and at least one of the three value fields. Only the
                // first failing check sets the error.
                if (e.Row is VariableNegocio row)
                {
                    if (row.Empresa == null) e.SetError(Messages.Validation_Empty.FormatString("Empresa"), ErrorType.Critical);
                    else if (!row.ValorFecha.HasValue && !row.ValorNum.HasValue && row.ValorStr.IsNullOrWhiteSpace()) 
                        e.SetError(Messages.Validation_Empty.FormatString("Valor"), ErrorType.Critical);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
        private void ColValor_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                if (e.Row is VariableNegocio row)
                {
                    // Blocks an empty cell as it is edited, ahead of the row-level check in
                    // TableView_ValidateRow.
                    if (e.Value == null || e.Value.ToStringOrEmpty().IsNullOrWhiteSpace())
                        e.SetError(Messages.Validation_Empty.FormatString("Valor"), ErrorType.Critical);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
        #endregion
        #endregion
        #region Private (Methods)
        private void RetriveValores()
        {
            // Clearing first keeps a reload from doubling the rows, because OnActualSetted calls
            // this each time the entity changes.
            Valores.Clear();
            var list = Facade.GetValoresVariablesNegocio(Nombre, _QueryHelper);
            list.ForEach(x => Valores.Add(x));
            // Tracking starts only after all loaded rows are added.
            Valores.StartCollectionTrackings();
            RaisePropertyChanged(this, x => x.Valores);
        }
        #endregion
    }
}
