/*
 * Lets the user mark products as assigned or unassigned to one chosen Empresa and then save all
 * those changes in one batch. The grid's unbound "Asignado" column reads its value from two
 * pending lists, productosAsignados and productosDesAsignados, and falls back to each product's
 * stored ProductosEmpresa links when a product is in neither list. Checking or unchecking a row,
 * or using select all / select none, moves products between the lists and marks the screen
 * modified. Changing the company or running a new product search while changes are pending asks
 * the user to discard them first. DoSave confirms with the user, sends both lists together with
 * the company ID, tax ID and AgregarCodigosEmpresas flag to the facade, and then resets the
 * pending state.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Entities;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using DevExpress.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Server.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;

namespace BeldeVik.Ediciones.Productos
{
    public partial class AsignacionProdcutosEmpresa : CasoUso
    {
        /// <summary>
        /// Tells Select_UnSelect_GridItems whether to queue the visible rows for assignment or for
        /// unassignment.
        /// </summary>
        public enum GridSelectionType
        {
            Select_All,
            Select_None
        }


        /// <summary>
        /// The constructor throws if the base facade is not a ServerFacade, so later code can use
        /// this property without a null check.
        /// </summary>
        ServerFacade Facade => base.Facade as ServerFacade;



        public List<Empresa> Empresas { get; set; }
        public List<Impuesto> Impuestos { get; set; }
        public Empresa SelectedEmpresa { get; set; }
        public Impuesto SelectedImpuesto { get; set; }
        /// <summary>
        /// Passed unchanged to AsignarProductosAEmpresa on save. It starts as true and is set back
        /// to true after every successful save.
        /// </summary>
        public Boolean AgregarCodigosEmpresas { get; set; }


        /// <summary>
        /// These are the pending changes since the last save or discard. A product sits in at most
        /// one of the two lists, because the grid setter removes it from the other list before
        /// adding it, and Select_UnSelect_GridItems clears both lists before refilling only one of
        /// them.
        /// </summary>
        List<ProductoSelectionData> productosAsignados = new List<ProductoSelectionData>();
        List<ProductoSelectionData> productosDesAsignados = new List<ProductoSelectionData>();


        /// <summary>
        /// Holds the last accepted company combo index, so the combo can be put back when the user
        /// refuses to discard pending changes.
        /// </summary>
        int oldEmpresaSelectedIndex = 0;
        /// <summary>
        /// While this is true, Empresa_EditValueChanged skips the confirmation and refresh block.
        /// It is true from construction until the Loaded event, and while the combo is being
        /// reverted programmatically.
        /// </summary>
        Boolean loading = false;
        /// <summary>
        /// Running count for the custom total summary of the Asignado column. It is reset at Start
        /// and handed to the grid at Finalize.
        /// </summary>
        private int TotalAsignados;


        public AsignacionProdcutosEmpresa(IIPointApp app) : base(app)
        {
            #region Validaciones tempranas
            if (Facade == null)
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
            #endregion

            // Set before InitializeComponent, so company change events raised while the control is
            // being built skip the confirmation path. The Loaded handler clears it again.
            loading = true;

            this.AgregarCodigosEmpresas = true;

            Empresas = Facade.GetAllObject<Empresa>(_QueryHelper);
            Impuestos = Facade.GetAllObject<Impuesto>(_QueryHelper);

            // With no session company, the first company is selected. If there are no companies,
            // both SelectedEmpresa and SelectedImpuesto stay null. With a session company, that
            // company is fixed and the combo is disabled below.
            if (App.SessionManager.Empresa == null)
            {
                SelectedEmpresa = Empresas.FirstOrDefault();

                if (SelectedEmpresa != null)
                    SelectedImpuesto = SelectedEmpresa.ImpuestoIVA;
            }
            else
            {
                SelectedEmpresa = App.SessionManager.Empresa;
                SelectedImpuesto = SelectedEmpresa.ImpuestoIVA;
            }

            InitializeComponent();

            if (App.SessionManager.Empresa != null)
                CmbEmpresa.IsEnabled = false;

            //Inicializar el control de filtrado de productos por empresa
            ProductoEmpresaFilterControl.Init(Facade, _QueryHelper);


            this.Loaded += (sender, args) =>
            {
                loading = false;
            };

        }

        /// <summary>
        /// Returns false without calling the server when nothing is pending or the user declines.
        /// For example, with 3 queued assignments and 2 queued removals, the message is the base
        /// text filled with 3 and the company name, plus part 2 filled with 2, plus part 3.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            if (productosAsignados.Any() || productosDesAsignados.Any())
            {
                string message = StringUtils.FormatString(Properties.Labels.AsginacionProdEmpresa_ConfirmMessage,
                                                            productosAsignados.Count, SelectedEmpresa.Nombre);
                
                if (productosDesAsignados.Any())
                    message += StringUtils.FormatString(Properties.Labels.AsginacionProdEmpresa_ConfirmMessagePart2, productosDesAsignados.Count);

                message += Properties.Labels.AsginacionProdEmpresa_ConfirmMessagePart3;

                if (MessageHandler.ShowConfirmationMessage(ContainerWindow, message, wait))
                {
                    Facade.AsignarProductosAEmpresa(productosAsignados, productosDesAsignados,
                                                    SelectedEmpresa.GetEntityID(), SelectedImpuesto.GetEntityID(),
                                                    AgregarCodigosEmpresas);
                    // Clears the pending state so the next edit starts from empty. The change
                    // notification lets controls bound to the flag show it as true again.
                    productosAsignados.Clear();
                    productosDesAsignados.Clear();
                    AgregarCodigosEmpresas = true;
                    RaisePropertyChanged<AsignacionProdcutosEmpresa>(this, x => x.AgregarCodigosEmpresas);
                    return true;
                }
            }

            return false;
        }

        protected override System.Windows.Media.Visual ModificationControlContainer
        {
            get { return null; }
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        #region Events

        #region Header Events
        /// <summary>
        /// This handler runs only after loading. If changes are pending and the user agrees to
        /// discard them, it clears both lists and refreshes the grid so Asignado is recomputed for
        /// the new company. If the user refuses, it restores the previous index, and canContinue
        /// stops the tax from following the unwanted company.
        /// </summary>
        private void Empresa_EditValueChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                Boolean canContinue = true;
                if (!loading)
                {
                    using (WaitCursorHelper wait = WaitCursor())
                    {
                        if (IsModified)
                        {
                            try
                            {
                                //Necesario para que no se vuelva a ejecutar este evento (al cambiar el seleted index mas abajo en el codigo)
                                loading = true;
                                
                                if (MessageHandler.ShowConfirmationMessage(ContainerWindow, IPoint.Commons.Properties.Messages.Confimation_ExitWithoutSave, wait))
                                {
                                    productosAsignados.Clear();
                                    productosDesAsignados.Clear();
                                    IsModified = false;
                                    GridProductos.RefreshData();
                                    GridProductos.UpdateTotalSummary();
                                }
                                else
                                {
                                    canContinue = false;
                                    CmbEmpresa.SelectedIndex = oldEmpresaSelectedIndex;
                                }
                            }
                            finally
                            {
                                loading = false;
                            }
                        }
                        else
                        {
                            //Significa que ya esta inicializado el ProductoEmpresaFilter
                            if (ProductoEmpresaFilterControl != null)
                            {
                                GridProductos.RefreshData();
                                GridProductos.UpdateTotalSummary();
                            }
                        }
                        // In the refuse case this is the restored index, so the remembered value
                        // stays the same.
                        oldEmpresaSelectedIndex = CmbEmpresa.SelectedIndex;
                    }
                }

                // The selected tax always follows the chosen company's IVA tax. This step also
                // runs while loading is true.
                if (canContinue)
                {
                    if (SelectedEmpresa != null)
                    {
                        SelectedImpuesto = SelectedEmpresa.ImpuestoIVA;
                        RaisePropertyChanged<AsignacionProdcutosEmpresa>(this, x => x.SelectedImpuesto);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Grid Events
        /// <summary>
        /// For the "Asignado" column, a set stores the user's check into the pending lists. A get
        /// first looks at the pending lists, then at the stored links. For example, a product
        /// linked to the selected company that the user unchecks goes into productosDesAsignados,
        /// and it reads false until the change is saved or discarded.
        /// </summary>
        private void GridControl_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            try
            {
                var lista = GridProductos.ItemsSource as IList;
                // A row index at or past the end of the current items list is ignored and leaves
                // the value unset.
                if (e.ListSourceRowIndex < lista.Count)
                {
                    var producto = (ProductoSelectionData)lista[e.ListSourceRowIndex];
                    switch (e.Column.FieldName)
                    {
                        case "Asignado":

                            if (e.IsSetData)
                            {
                                if ((bool)e.Value)
                                {
                                    productosDesAsignados.Remove(producto);
                                    if (!productosAsignados.Contains(producto))
                                        productosAsignados.Add(producto);
                                    SetModified(sender as Control);
                                }
                                else
                                {
                                    productosAsignados.Remove(producto);
                                    if (!productosDesAsignados.Contains(producto))
                                        productosDesAsignados.Add(producto);
                                    SetModified(sender as Control);
                                }
                            }
                            else if (e.IsGetData)
                            {
                                // When no company is selected, the getter leaves e.Value unset.
                                if (SelectedEmpresa != null)
                                {
                                    if (productosAsignados.Contains(producto))
                                    {
                                        e.Value = true;
                                    }
                                    else if (productosDesAsignados.Contains(producto))
                                    {
                                        e.Value = false;
                                    }
                                    else
                                    {
                                        e.Value = producto.ProductosEmpresa.Any(x => x.IDEmpresa == SelectedEmpresa.ID);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
         #endregion

        #region Production Filter

        /// <summary>
        /// The grid calls this handler with Start, then Calculate once per row, then Finalize. It
        /// counts rows whose stored ProductosEmpresa include the selected company. Checks still
        /// pending in the two lists do not change this count.
        /// </summary>
        private void GridProductos_CustomSummary(object sender, CustomSummaryEventArgs e)
        {
            try
            {
                if (!e.IsTotalSummary) return;

                var summaryItem = e.Item as GridSummaryItem;

                if (summaryItem == null) return;


                if (summaryItem.FieldName == "Asignado")
                {
                    if (e.SummaryProcess == CustomSummaryProcess.Start)
                        TotalAsignados = 0;
                    else if (e.SummaryProcess == CustomSummaryProcess.Finalize)
                        e.TotalValue = TotalAsignados;
                    else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                    {
                        var selectionData = GridProductos.GetRow(e.RowHandle) as ProductoSelectionData;
                        if (selectionData.ProductosEmpresa.Where(x => x.IDEmpresa == SelectedEmpresa.ID).Any())
                            TotalAsignados++;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        #endregion

        #region ProductoEmpresa Filter

        /// <summary>
        /// If changes are pending and the user refuses to discard them, the current grid contents
        /// and both pending lists are kept. Otherwise the grid is reloaded with the search results,
        /// the total is recomputed, and the modified flag is cleared.
        /// </summary>
        private void ProductoEmpresaFilter_SearchExcecuted(object sender, IPoint.Commons.UI.Controls.SearchSKUsEventArgs e)
        {
            try
            {
                Boolean shouldClean = true;
                if (IsModified)
                {
                    if (MessageHandler.ShowConfirmationMessage(ContainerWindow,
                                                            IPoint.Commons.Properties.Messages.Confimation_ExitWithoutSave, e.WaitCursor))
                    {
                        productosAsignados.Clear();
                        productosDesAsignados.Clear();
                        shouldClean = true;
                    }
                    else
                    {
                        shouldClean = false;
                    }
                }

                if (shouldClean)
                {
                    productosAsignados.Clear();
                    productosDesAsignados.Clear();

                    // The ArrayList copy gives CustomUnboundColumnData an IList it can index by
                    // ListSourceRowIndex.
                    GridProductos.ItemsSource = new ArrayList(e.FilteredObjects);
                    GridProductos.UpdateTotalSummary();
                    IsModified = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ProductoEmpresaFilterControl_ClearFilterClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears only the grid's own column filter. The items loaded by the last search
                // stay in place.
                GridProductos.FilterString = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region CommandBar Events
        private void bSelectAll_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                Select_UnSelect_GridItems(GridSelectionType.Select_All);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bSelectNone_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                Select_UnSelect_GridItems(GridSelectionType.Select_None);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Rebuilds the pending lists from scratch using only the rows still visible after grid
        /// filtering, so pending edits on hidden rows are dropped. Select_All queues only rows not
        /// already linked, and Select_None queues only linked ones. For example, with 10 visible
        /// rows of which 4 are linked, Select_All queues 6 and Select_None queues 4.
        /// </summary>
        private void Select_UnSelect_GridItems(GridSelectionType selection)
        {
            List<ProductoSelectionData> selectedItems = GridControlHelper.GetVisibleRows<ProductoSelectionData>(GridProductos);

            productosAsignados.Clear();
            this.productosDesAsignados.Clear();

            if (selection == GridSelectionType.Select_All)
            {
                for (int i = 0; i < selectedItems.Count; i++)
                {
                    ProductoSelectionData selectedObject = (ProductoSelectionData)selectedItems[i];
                    //lo agrego solo cuando no estan ya asignados o se esta de nuevo seleccionando el mismo item 
                    if (!selectedObject.ProductosEmpresa.Any(x => x.IDEmpresa == SelectedEmpresa.ID))
                    {
                        productosAsignados.Add(selectedObject);
                    }
                }

                // RefreshData makes the grid query the unbound Asignado values again, so the rows
                // show the new checks.
                GridProductos.RefreshData();
            }

            if (selection == GridSelectionType.Select_None)
            {

                for (int i = 0; i < selectedItems.Count; i++)
                {
                    var selectedObject = selectedItems[i];
                    //lo agrego solo cuando  estan asignados
                    if (selectedObject.ProductosEmpresa.Any(x => x.IDEmpresa == SelectedEmpresa.ID))
                    {
                        productosDesAsignados.Add(selectedObject);
                    }
                }

                GridProductos.RefreshData();
            }

            if (productosAsignados.Any() || productosDesAsignados.Any())
                SetModified(GridProductos);
        }

        #endregion

        #endregion
    }
}
