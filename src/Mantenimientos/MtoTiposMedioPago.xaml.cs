/*
 * Runs the maintenance screen for payment method types on top of the generic MtoBasico base.
 * Company and currency lookups are loaded into the grid resources; when the session has a company,
 * only that company is offered. The selected type's label is shown read-only. Each type has a
 * detail grid of company and currency settings, and its toolbar is built in code once the grid,
 * the bar manager and the bar container have all raised Loaded. Saving is refused when two detail
 * rows repeat a company and currency pair, and deleting a detail row goes to the facade at once.
 */
#region USING
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.Generic;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using IPoint.Server.BL;
using IPoint.Entities;
using IPoint.Commons.Utils;
using IPoint.Commons.UI;
using IPoint.Commons.UI.Util;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Exceptions;

#endregion

namespace BeldeVik.Mantenimientos
{
    public partial class MtoTiposMedioPago : MtoBasico<TipoMedioPago>
    {
        #region UI CONTROLS

        /// <summary>
        /// Both are assigned in Controls_Loaded by matching each control's Tag, so they stay null
        /// until their controls have loaded.
        /// </summary>
        DevExpress.Xpf.Grid.GridControl GridEmpresas;
        DevExpress.Xpf.Editors.TextEdit TxtTipoMedioPago;

        #endregion

        /// <summary>
        /// Session company, loaded with its Moneda so TableView_InitNewRow can default the
        /// currency; it is null when the session has no company.
        /// </summary>
        private Empresa _Empresa;
        private List<Empresa> _AllEmpresas;
        private List<Moneda> _AllMonedas;
        /// <summary>
        /// Backing field for the label of the selected type's TipoMPago, which the TipoMedioPago
        /// property also pushes to the text box.
        /// </summary>
        private string _TipoMedioPago;

        /// <summary>
        /// These are set by Controls_Loaded and CreateBarManagerItemsAndBars; UpdateControls does
        /// nothing while any of them it checks is still null.
        /// </summary>
        private DevExpress.Xpf.Bars.BarManager DetailBarManager;
        private BarButtonItem BtnBarNewDetail;
        private BarButtonItem BtnBarDeleteDetail;
        private BarContainerControl BarConfigEmpresasContainer;

        /// <summary>
        /// Narrows the base facade with an as-cast, so it yields null if the base facade is of
        /// another type.
        /// </summary>
        public new ServerFacade Facade
        {
            get { return base.Facade as ServerFacade; }
        }

        public string TipoMedioPago
        {
            get { return _TipoMedioPago; }
            // Before TxtTipoMedioPago has loaded, the value is only kept in the field.
            set { _TipoMedioPago = value; if (TxtTipoMedioPago != null) TxtTipoMedioPago.Text = value; }
        }

        public MtoTiposMedioPago(IIPointApp app)
            : base(app)
        {
            MtoControl.Grid.Columns["TipoMPago"].ReadOnly = true; // the form shows it read-only
        }

        protected override List<TipoMedioPago> NewItemList()
        {
            return Facade.GetAllTiposMedioPago(_QueryHelper);
        }

        protected override void SaveEntity(TipoMedioPago e, WaitCursorHelper wait)
        {
            Facade.SaveTipoMedioPago(e);
        }

        protected override InitParams Initialize()
        {
            // Loaded before InitializeComponent because ComboBoxEdit_Initialized reads this list
            // when the combo box is created.
            TipoMedioPagoLookup = Facade.GetAllObject<TipoMedioPago>(_QueryHelper, true);
            _AllMonedas = Facade.GetAllEmptyObject<Moneda>(_QueryHelper, true).OrderBy(x => x.Nombre).ToList();

            // With a session company the lookup holds just that company. Otherwise it holds every
            // company, sorted by name.
            if (App.SessionManager.Empresa != null)
            {
                _Empresa = Facade.GetEmptyObjectByID<Empresa>(App.SessionManager.Empresa.ID, _QueryHelper, true,
                    x => x.Moneda);
                _AllEmpresas = new List<Empresa> {_Empresa};
            }
            else
                _AllEmpresas = Facade.GetAllEmptyObject<Empresa>(_QueryHelper, true).OrderBy(x => x.Nombre).ToList();

            // The CollectionViewSource resources below exist only after InitializeComponent has
            // built MtoControl.
            InitializeComponent();

            //Set the ItemsSource control for the datagrid
            (MtoControl.Resources["EmpresaLookup"] as CollectionViewSource).Source = _AllEmpresas;
            (MtoControl.Resources["MonedaLookup"] as CollectionViewSource).Source = _AllMonedas;

            var p = new InitParams {ControlBasico = MtoControl};
            return p;
        }

        public List<TipoMedioPago> TipoMedioPagoLookup { get; set; }
        public TipoMedioPago TipoMedioPagoRemesaSelected { get; set; }

        public override void ReloadData()
        {
            // Repeats the lookup loading from Initialize, without the sorting by name and without
            // reloading TipoMedioPagoLookup.
            _AllMonedas = Facade.GetAllEmptyObject<Moneda>(_QueryHelper, true);
            if (App.SessionManager.Empresa != null)
            {
                _Empresa = Facade.GetEmptyObjectByID<Empresa>(App.SessionManager.Empresa.ID, _QueryHelper, true,
                    x => x.Moneda);
                _AllEmpresas = new List<Empresa> { _Empresa };
            }
            else
                _AllEmpresas = Facade.GetAllEmptyObject<Empresa>(_QueryHelper, true);

            (MtoControl.Resources["EmpresaLookup"] as CollectionViewSource).Source = _AllEmpresas;
            (MtoControl.Resources["MonedaLookup"] as CollectionViewSource).Source = _AllMonedas;
        }

        public override void RowSelected()
        {
            // With no row selected the label is cleared, and removal and tracking are left
            // unchanged.
            if (Actual == null)
            {
                TipoMedioPago = "";
            }
            else
            {
                TipoMedioPago =
                    new TipoMPagoLabelConverter().Convert(Actual.TipoMPago, null, null, null).ToString();
                // Only records of type Comun can be removed from the main grid.
                MtoControl.SetCanRemove(Actual.TipoMPago == TipoMPago.Comun);
                // Starts change tracking on the detail collection so that edits made to the
                // company rows are recorded.
                Actual.TiposMediosPagoEmpresa.StartCollectionTrackings();
            }
        }

        /// <summary>
        /// New records are always of type Comun, which leaves their code editable and the record
        /// removable.
        /// </summary>
        public override object NewItem()
        {
            var value = base.NewItem();

            (value as TipoMedioPago).TipoMPago = TipoMPago.Comun;
            TipoMedioPago = new TipoMPagoLabelConverter().Convert(TipoMPago.Comun, null, null, null).ToString();

            return value;
        }

        /// <summary>
        /// Code and the collection checkbox are editable only for a Comun record while editing is
        /// on; for a non-Comun record with b true, IsReadOnly = !false || false = true. The remesa
        /// lookup only needs a selected record, and its IsEnabled mirrors the read-only flag.
        /// </summary>
        public override void EnableControl(Control c, bool b)
        {
            if (c.Tag != null && c.Tag.ToString() == "TxtCodigo")
                (c as TextEdit).IsReadOnly = !(Actual != null && Actual.TipoMPago == TipoMPago.Comun) || !b;
            else if (c.Tag != null && c.Tag.ToString() == "ChkHabilitadoCobranza")
                (c as CheckEdit).IsReadOnly = !(Actual != null && Actual.TipoMPago == TipoMPago.Comun) || !b;
            else if (c.Tag != null && c.Tag.ToString() == "LUETipoMedioPagoRemesa")
            {
                (c as LookUpEditExtended).IsReadOnly = Actual == null || !b;
                (c as LookUpEditExtended).IsEnabled = !(c as LookUpEditExtended).IsReadOnly;

            }
            else
                base.EnableControl(c, b);
        }

        /// <summary>
        /// Detail rows are grouped by their Empresa and Moneda pair. For example, two rows with
        /// company A and the same currency give a group of count 2, so an error is shown and false
        /// is returned without calling the base save.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            var groupedM = 
                Actual.TiposMediosPagoEmpresa.GroupBy(x => new { x.Empresa, x.Moneda }).ToList();
            foreach (var item in groupedM)
            {
                if (item.Count() > 1)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, 
                        string.Format(Properties.Labels.MtoTiposMedioPago_Unique_ConfigEmpresa, 
                        item.Key.Empresa.Nombre, item.Key.Moneda.Nombre), wait);
                    return false;
                }
            }

            return base.DoSave(closing, wait);
        }

        /// <summary>
        /// Until the toolbar is built and the grid has loaded there is nothing to enable.
        /// </summary>
        public override void UpdateControls()
        {
            if (BtnBarDeleteDetail == null || GridEmpresas == null || BtnBarNewDetail == null) return;

            // For a record that has not been saved yet, both detail buttons stay disabled.
            var notNew = State != EditState.New;
            BtnBarDeleteDetail.IsEnabled = notNew && GridControlHelper.GetFocusedItem<TipoMedioPagoEmpresa>(GridEmpresas) != null;
            BtnBarNewDetail.IsEnabled = notNew;
        }

        /// <summary>
        /// Each tagged control registers itself as it loads. Once the grid, the bar manager and the
        /// container are all present, the toolbar is built. Later Loaded events call the builder
        /// again, but it returns early because items already exist. A control without a Tag throws
        /// here, and the handler below deals with it.
        /// </summary>
        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "GridEmpresas": GridEmpresas = sender as DevExpress.Xpf.Grid.GridControl; break;
                    case "DetailBarManager": DetailBarManager = sender as DevExpress.Xpf.Bars.BarManager; break;
                    case "BarConfigEmpresasContainer": BarConfigEmpresasContainer = sender as BarContainerControl; break;
                    case "TxtTipoMedioPago": TxtTipoMedioPago = sender as DevExpress.Xpf.Editors.TextEdit; break;
                }

                if (GridEmpresas != null && DetailBarManager != null && BarConfigEmpresasContainer != null)
                    CreateBarManagerItemsAndBars();
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void bNewConfigEmpresa_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Adds a new row to the detail grid, which raises TableView_InitNewRow to fill in
                // its defaults.
                UIHelper.HandleNewItem(GridEmpresas);
            }
            catch (Exception x)
            {
                ExceptionHandler.HandleException(x, this);
            }
        }

        /// <summary>
        /// The detail row is deleted through the facade right away, not at the next save, and then
        /// it is taken out of the grid and the source is refreshed.
        /// </summary>
        void bRemoveConfigEmpresa_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var focusedItem = GridControlHelper.GetFocusedItem<TipoMedioPagoEmpresa>(GridEmpresas);
                    if (focusedItem == null) return;

                    // A row that has cash movements is not deleted.
                    if (!Facade.TipoMPagoHasMovCaja(focusedItem))
                    {
                        Facade.DeleteTipoMPEmpresa(focusedItem);
                        RemoveFromGrid(GridEmpresas, Actual.TiposMediosPagoEmpresa, true);
                        RefreshSource(wait);
                    }
                    else
                    {
                        // Thrown inside the try, so the using block disposes the wait cursor and
                        // the handler below shows the message as a warning.
                        throw new BusinessException(
                            "Existen movimientos de caja asociados con este medio de pago \n No se puede eliminar", ExceptionType.Warning);
                    }
                }
            }
            catch (Exception x)
            {
                ExceptionHandler.HandleException(x, this);
            }
        }

        /// <summary>
        /// Only visible columns with a null value are marked, with the column header placed in the
        /// message.
        /// </summary>
        void GridColumn_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                if (e.Value == null && e.Column.Visible)
                    e.SetError(string.Format(IPoint.Commons.Properties.Messages.Validation_Empty, e.Column.Header.ToString()), 
                        DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
            }
            catch (Exception x)
            {
                ExceptionHandler.HandleException(x, this);
            }
        }

        /// <summary>
        /// Both checks run, so a row missing both company and currency gets SetError called twice.
        /// </summary>
        void TableView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null) return;
                TipoMedioPagoEmpresa detail = (TipoMedioPagoEmpresa)e.Value;
                if (detail == null) return;

                if (detail.Empresa == null)
                    e.SetError(string.Format(IPoint.Commons.Properties.Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(Empresa).Name)),
                        DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);

                if (detail.Moneda == null)
                    e.SetError(string.Format(IPoint.Commons.Properties.Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(Moneda).Name)),
                        DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
            }
            catch (Exception x)
            {
                ExceptionHandler.HandleException(x, this);
            }
        }

        /// <summary>
        /// Marks the use case as modified whenever a detail cell changes, so the change counts as a
        /// pending edit.
        /// </summary>
        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                (this as CasoUso).SetModified(GridEmpresas);
            }
            catch (Exception x)
            {
                ExceptionHandler.HandleException(x, this);
            }
        }

        /// <summary>
        /// Defaults for a new row: the session company, or else the first company in the lookup,
        /// together with that company's currency, and automatic remesa turned on. An empty company
        /// list makes First throw, and the handler below catches it.
        /// </summary>
        private void TableView_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            try
            {
                var emp = _Empresa ?? _AllEmpresas.First();
                TipoMedioPagoEmpresa tipo = (TipoMedioPagoEmpresa)(sender as TableView).Grid.GetRow(e.RowHandle);
                tipo.Empresa = emp;
                tipo.Moneda = emp.Moneda;
                tipo.RemesaAutomatica = true;
            }
            catch (Exception x)
            {
                ExceptionHandler.HandleException(x, this);
            }
        }

        #region Others controls

        private DevExpress.Xpf.Editors.ComboBoxEdit CBoxTipoMedioPago;

        /// <summary>
        /// Fires while InitializeComponent runs, which is why Initialize fills TipoMedioPagoLookup
        /// first.
        /// </summary>
        private void ComboBoxEdit_Initialized(object sender, EventArgs e)
        {
            CBoxTipoMedioPago = sender as DevExpress.Xpf.Editors.ComboBoxEdit;
            CBoxTipoMedioPago.ItemsSource = TipoMedioPagoLookup;
        }

        private void CreateBarManagerItemsAndBars()
        {
            if (DetailBarManager != null)
            {


                // Stops a second build when Loaded fires again, so items and bars are not
                // duplicated.
                if (DetailBarManager.Items.Any()) return;

                DetailBarManager.Bars.Clear();
                DetailBarManager.Items.Clear();
                //Create some bar button items
                DevExpress.Xpf.Bars.BarButtonItem newEmpresa = new DevExpress.Xpf.Bars.BarButtonItem()
                {
                    Name = "bNewDetail",
                    Style = Application.Current.Resources["BarBtnNew"] as Style,
                    IsEnabled = false
                };

                // New and delete start disabled, and UpdateControls enables them later from the
                // edit state and the focused row.
                DevExpress.Xpf.Bars.BarButtonItem removeEmpresa = new DevExpress.Xpf.Bars.BarButtonItem()
                {
                    Name = "bRemoveDetail",
                    Style = Application.Current.Resources["BarBtnDelete"] as Style,
                    IsEnabled = false
                };
                
                // Move up and move down are bound to grid commands aimed at the detail grid's
                // view, so they need no click handlers.
                DevExpress.Xpf.Bars.BarButtonItem upEmpresa = new DevExpress.Xpf.Bars.BarButtonItem()
                {
                    Name = "bUpDetail",
                    Style = Application.Current.Resources["BarBtnMoveUp"] as Style,
                    Command = DevExpress.Xpf.Grid.GridCommands.MovePrevRow,
                    CommandTarget = GridEmpresas.View
                };

                DevExpress.Xpf.Bars.BarButtonItem downEmpresa = new DevExpress.Xpf.Bars.BarButtonItem()
                {
                    Name = "bDownDetail",
                    Style = Application.Current.Resources["BarBtnMoveDown"] as Style,
                    Command = DevExpress.Xpf.Grid.GridCommands.MoveNextRow,
                    CommandTarget = GridEmpresas.View
                };

                newEmpresa.ItemClick += new ItemClickEventHandler(bNewConfigEmpresa_ItemClick);
                removeEmpresa.ItemClick += new ItemClickEventHandler(bRemoveConfigEmpresa_ItemClick);

                DetailBarManager.Items.Add(newEmpresa);
                DetailBarManager.Items.Add(removeEmpresa);
                DetailBarManager.Items.Add(upEmpresa);
                DetailBarManager.Items.Add(downEmpresa);

                //Keep the references to the buttons
                BtnBarNewDetail = newEmpresa;
                BtnBarDeleteDetail = removeEmpresa;

                //Create the bar containing the bar items
                DevExpress.Xpf.Bars.Bar barEmpresa = new DevExpress.Xpf.Bars.Bar()
                {
                    Caption = Properties.Labels.OptionsBarCaption,
                    UseWholeRow = DevExpress.Utils.DefaultBoolean.True,
                    AllowQuickCustomization = DevExpress.Utils.DefaultBoolean.False,
                    ShowDragWidget = false,
                    GlyphSize = GlyphSize.Small,
                    DockInfo = new BarDockInfo() { ContainerName = "ListBarDetail" }
                };

                // Links point to items by Name, so these strings must match the names given to the
                // buttons above.
                barEmpresa.ItemLinks.Add(new BarButtonItemLink() { BarItemName = "bNewDetail" });
                barEmpresa.ItemLinks.Add(new BarButtonItemLink() { BarItemName = "bRemoveDetail" });
                barEmpresa.ItemLinks.Add(new BarItemLinkSeparator());
                barEmpresa.ItemLinks.Add(new BarButtonItemLink() { BarItemName = "bUpDetail" });
                barEmpresa.ItemLinks.Add(new BarButtonItemLink() { BarItemName = "bDownDetail" });
                barEmpresa.ItemLinks.Add(new BarItemLinkSeparator());

                // The bar docks into the container named in its DockInfo, which is why the
                // container's Name is then set to that same value.
                DetailBarManager.Bars.Add(barEmpresa);


                (BarConfigEmpresasContainer as FrameworkElement).Name = "ListBarDetail";
            }
        }

        #endregion

    }
}
