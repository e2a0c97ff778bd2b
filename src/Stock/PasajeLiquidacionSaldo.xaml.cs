/*
 * A window with two grid tabs, one for company products and one for company SKUs, where the user
 * edits the EsSaldo flag and, for products, the ALiquidar flag, then saves the edits through the
 * server facade. Each search loads its list and copies the current flags into the *Original
 * fields. Cell edits compare against those copies to mark the window modified, and DoSave sends
 * only the rows whose Modified is set and then resets the copies. Two import buttons read a list
 * of codes from a text file, pass it to the facade in batches of ten and report the counts. Row
 * buttons switch a product's saldo handling between product level and SKU level and put the
 * refreshed rows back into the lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using Microsoft.Win32;

namespace BeldeVik.Stock
{
    public partial class PasajeLiquidacionSaldo : CasoUso
    {
        /// <summary>
        /// The base facade is cast with 'as', so any facade that is not a ServerFacade comes back
        /// as null here.
        /// </summary>
        public ServerFacade Facade
        {
            get { return base.Facade as ServerFacade; }
        }

        /// <summary>
        /// Stays null until the first product search, which is why DoSave checks for null before
        /// using it.
        /// </summary>
        public List<ProductoEmpresaSelectionData> ListProductos { get; set; }
        public List<SKUEmpresaSelectionData> ListSKUs { get; set; }

        private int PageSize = 500;
        public PasajeLiquidacionSaldo(IIPointApp app)
            : base(app)
        {
            InitializeComponent();
            // The filters are set up after InitializeComponent because ProdFilter and SkuFilter
            // are controls that it creates.
            ProdFilter.Init(Facade, _QueryHelper);
            SkuFilter.Init(Facade, _QueryHelper, app);
        }
        protected override System.Windows.Media.Visual ModificationControlContainer
        {
            get { return null; }
        }

        /// <summary>
        /// Saves the modified rows of both tabs, the products first, whichever tab is showing.
        /// Returns true even when no row was modified, so an empty save still counts as
        /// successful.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            if (ListProductos != null)
            {
                // Only rows whose Modified is set are sent, so rows loaded by a search but never
                // edited are not saved again.
                List<ProductoEmpresaSelectionData> toUpdate = ListProductos.Where(x => x.Modified).ToList();
                if (toUpdate.Any())
                    Facade.PasajeLiquidacionSaldo(toUpdate);

                // The snapshots are reset only after the facade call returns. If the call throws,
                // this loop is skipped and the rows stay modified for the next save.
                foreach (var item in toUpdate)
                {
                    item.ALiquidarOriginal = item.ALiquidar;
                    item.EsSaldoOriginal = item.EsSaldo;
                }
                // Refreshes the grid so it shows the rows with their new baseline values.
                GridDataProd.RefreshData();
            }
            if (ListSKUs != null)
            {
                List<SKUEmpresaSelectionData> toUpdate = ListSKUs.Where(x => x.Modified).ToList();
                if (toUpdate.Any())
                    Facade.PasajeLiquidacionSaldo(toUpdate);

                // SKU rows carry only the EsSaldo flag, so that is the only snapshot reset here.
                foreach (var item in toUpdate)
                {
                    item.EsSaldoOriginal = item.EsSaldo;
                }
                GridDataSKU.RefreshData();
            }

            return true;
        }

        private void DXTabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            try
            {
                // The SKU tip is visible only while the SKU tab is selected and is collapsed on
                // every other tab.
                SKUTip.Visibility = TabSKU.IsSelected ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void bImportDataSaldo_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.DefaultExt = ".txt";
                fileDialog.Multiselect = false;
                // The filter uses the dialog's "label|patterns" format, offering .txt and .csv
                // files under a single entry.
                fileDialog.Filter = Labels.ArchivosDeDatos + " (*.txt,*.csv)|*.txt;*.csv";
                bool? dialog = fileDialog.ShowDialog();
                if (dialog == true)
                {
                    using (var ws = WaitCursor())
                    {
                        // all counts every line read, blank and repeated ones included, while list
                        // keeps only the first copy of each non-blank line. The comparison is
                        // exact, so "A" and "A " are kept as two codes.
                        int all = 0;
                        string line;
                        List<string> list = new List<string>();

                        // The using statement covers the whole while loop, so the file is closed
                        // once the last line has been read.
                        using (StreamReader reader = new StreamReader(fileDialog.FileName))
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (!StringUtils.IsNullOrWhiteSpace(line))
                            {
                                if (!list.Contains(line))
                                    list.Add(line);
                            }
                            all++;
                        }
                        if (list.Any())
                        {
                            List<string> notFound = new List<string>();
                            List<string> productosNoEncontrados = new List<string>();

                            // Sends the codes in batches of ten. For example, 23 codes give i = 0,
                            // 10 and 20, which means three calls with 10, 10 and 3 codes.
                            for (int i = 0; i < list.Count; i += 10)
                            {
                                var current = list.Skip(i).Take(10).ToList();
                                notFound.AddRange(Facade.PasajeMasivoSaldo(current, App.SessionManager.Empresa.ID, _QueryHelper));
                            }

                            // The codes reported are those from the file that the facade did not return.
                            foreach (var item in list)
                                if (!notFound.Contains(item))
                                    productosNoEncontrados.Add(item);

                            // The message receives three numbers: the distinct codes read from the
                            // file, the codes returned by the facade, and the codes from the file
                            // that were not returned.
                            MessageHandler.ShowInformationMessage(ContainerWindow, StringUtils.FormatString(Labels.PasajeLiquidacionSaldo_InfoActualizados, list.Count, notFound.Count, productosNoEncontrados.Count), ws);
                            if (productosNoEncontrados.Any())
                            {
                                productosNoEncontrados = productosNoEncontrados.Distinct().ToList();

                                // The second count subtracts from all, which includes blank and
                                // repeated lines. For example, a 12-line file with 2 blank lines
                                // and 1 repeat gives 9 codes; if 3 of them are not returned, the
                                // title gets 3 and 9.
                                string title = string.Format(Labels.PasajeLiquidacionSaldo_ProductosNoEncontrados, productosNoEncontrados.Count, all - productosNoEncontrados.Count);
                                string cods = "";
                                // Joins the codes one per line, leaving a newline after the last
                                // one as well.
                                productosNoEncontrados.ToList().ForEach(x => { cods += x + Environment.NewLine; });
                                TextViewer viewer = new TextViewer(title, cods, false);
                                viewer.ShowWindowDialog(ws);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Follows the same steps as the saldo import, but each batch of ten goes to
        /// PasajeMasivoLiquidacion instead.
        /// </summary>
        private void bImportDataLiquidacion_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.DefaultExt = ".txt";
                fileDialog.Multiselect = false;
                fileDialog.Filter = Labels.ArchivosDeDatos + " (*.txt,*.csv)|*.txt;*.csv";
                bool? dialog = fileDialog.ShowDialog();
                if (dialog == true)
                {
                    using (var ws = WaitCursor())
                    {
                        int all = 0;
                        string line;
                        List<string> list = new List<string>();

                        using (StreamReader reader = new StreamReader(fileDialog.FileName))
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (!StringUtils.IsNullOrWhiteSpace(line))
                            {
                                if (!list.Contains(line))
                                    list.Add(line);
                            }
                            all++;
                        }
                        if (list.Any())
                        {
                            List<string> notFound = new List<string>();
                            List<string> productosNoEncontrados;

                            // The batches are ten codes each here too, with the last batch holding
                            // whatever remains.
                            for (int i = 0; i < list.Count; i += 10)
                            {
                                var current = list.Skip(i).Take(10).ToList();
                                notFound.AddRange(Facade.PasajeMasivoLiquidacion(current, App.SessionManager.Empresa.ID, _QueryHelper));
                            }

                            productosNoEncontrados = new List<string>();
                            foreach (var item in list)
                                if (!notFound.Contains(item))
                                    productosNoEncontrados.Add(item);

                            MessageHandler.ShowInformationMessage(ContainerWindow, StringUtils.FormatString(Labels.PasajeLiquidacionSaldo_InfoActualizados, list.Count, notFound.Count, productosNoEncontrados.Count), ws);
                            if (productosNoEncontrados.Any())
                            {
                                productosNoEncontrados = productosNoEncontrados.Distinct().ToList();

                                // As in the saldo import, the second number is based on every line
                                // read, including blank and repeated ones.
                                string title = string.Format(Labels.PasajeLiquidacionSaldo_ProductosNoEncontrados, productosNoEncontrados.Count, all - productosNoEncontrados.Count);
                                string cods = "";
                                productosNoEncontrados.ToList().ForEach(x => { cods += x + Environment.NewLine; });
                                TextViewer viewer = new TextViewer(title, cods, false);
                                viewer.ShowWindowDialog(ws);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void BtnSearchProd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    GridControlHelper.HandleSearch(GridDataProd, wait, delegate
                    {
                        // The snapshots are copied before the grid is notified, so the first cell
                        // edit is compared against the loaded values rather than against default
                        // ones.
                        ListProductos = Facade.GetProductosEmpresaByFilter(ProdFilter.GetFilter(), PrincipalBase.SKUFilterUnidadesGestionHabilitadas, _QueryHelper);
                        foreach (var item in ListProductos)
                        {
                            item.EsSaldoOriginal = item.EsSaldo;
                            item.ALiquidarOriginal = item.ALiquidar;
                        }
                        RaisePropertyChanged(this, x => x.ListProductos);

                        // Collapses the filter panel after a search so the grid gets more room.
                        FilterExpanderProd.IsExpanded = false;
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void BtnClearProd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Clears both the filter control and the grid's own column filter string, so no
                // earlier filter keeps hiding rows.
                if (ProdFilter != null)
                    ProdFilter.ClearFilter(true);

                if (GridDataProd != null)
                    GridDataProd.FilterString = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void TableView_Prod_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                var data = e.Row as ProductoEmpresaSelectionData;

                if (data == null)
                    return;

                // The window is marked modified only when a value differs from its snapshot.
                // Editing a value back to its original does not clear the mark here.
                if (data.ALiquidar != data.ALiquidarOriginal || data.EsSaldo != data.EsSaldoOriginal)
                    SetModified(GridDataProd);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void BtnManjarPorProducto_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // The row is read from the button's Tag. A Tag of another type ends the handler
                // without doing anything.
                var sData = (sender as System.Windows.Controls.Button).Tag as ProductoEmpresaSelectionData;
                if (sData == null)
                    return;
                using (var ws = WaitCursor())
                {
                    if (MessageHandler.ShowConfirmationMessage(ContainerWindow, StringUtils.FormatString(Labels.PasajeLiquidacionSaldo_Saldo_ManejarPorProductoConfirmacion, sData.CodigoInterno), ws))
                    {
                        // Passing true asks the facade for saldo handling at product level, and
                        // the returned entity is wrapped as a new grid row.
                        ProductoEmpresa prodUpdated = Facade.UpdateProductoEmpresaSaldoNivelProducto(sData.GetSelectionEntityID(), true);
                        ProductoEmpresaSelectionData pDataUpdated = ProductoEmpresaSelection.CreateSelectionData(prodUpdated, App);
                        // The new row takes the old row's position in the list. If the old row is
                        // no longer in the list, IndexOf returns -1 and the assignment throws,
                        // which is caught below.
                        int i = ListProductos.IndexOf(sData);
                        ListProductos[i] = pDataUpdated;

                        // The flag is set on the new row after it is built, and only the focused
                        // grid row is refreshed.
                        pDataUpdated.SaldoANivelProducto = true;
                        GridDataProd.RefreshRow(GridDataProd.View.FocusedRowHandle);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void BtnSearchSKU_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    GridControlHelper.HandleSearch(GridDataSKU, wait, delegate
                    {
                        var listSKUs = Facade.GetSKUsEmpresaByFilter(SkuFilter.GetFilter(), null, PrincipalBase.SKUFilterUnidadesGestionAll, false, false, null, false, null, _QueryHelper, false, false);

                        //Solo 1 SKU por producto. Quedarse solo con el q tiene la calidad mas alta
                        ListSKUs = new List<SKUEmpresaSelectionData>();
                        // Qualities are sorted by Orden so that the loop can keep the one with the
                        // lowest Orden.
                        var calidades = Facade.GetAllEmptyObject<Calidad>(_QueryHelper, true).OrderBy(x => x.Orden).ToList();
                        // Groups the rows by IDSKU, and each group contributes at most one row to
                        // ListSKUs.
                        var groupByPrd = listSKUs.GroupBy(x => x.IDSKU);
                        foreach (var item in groupByPrd)
                        {
                            Calidad calidadMin = null;
                            foreach (var sku in item)
                            {
                                // A row with no quality, or one missing from the loaded
                                // calidades, is not chosen.
                                Calidad cal = calidades.Where(x => x.ID == sku.IDCalidad).FirstOrDefault();
                                // For example, a group with qualities of Orden 3 and 1, plus one
                                // row with an unknown IDCalidad, keeps the Orden 1 row. A group
                                // with no known quality adds nothing.
                                if (cal != null && (calidadMin == null || cal.Orden < calidadMin.Orden))
                                    calidadMin = cal;
                            }
                            if (calidadMin != null)
                            {
                                // When several rows in the group share the chosen quality, First
                                // keeps the earliest one in the order the facade returned them.
                                var itemMin = item.Where(x => x.IDCalidad == calidadMin.ID).First();
                                // Only the chosen rows get an EsSaldo snapshot, since they are the
                                // only ones shown and saved.
                                itemMin.EsSaldoOriginal = itemMin.EsSaldo;
                                ListSKUs.Add(itemMin);
                            }
                        }

                        RaisePropertyChanged(this, x => x.ListSKUs);

                        FilterExpanderSKU.IsExpanded = false;
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void BtnClearSKU_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (SkuFilter != null)
                    SkuFilter.ClearFilter();

                if (GridDataSKU != null)
                    GridDataSKU.FilterString = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void TableView_SKU_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                var data = e.Row as SKUEmpresaSelectionData;

                if (data == null)
                    return;

                // SKU rows are compared on EsSaldo only, because that is the only flag DoSave
                // sends for them.
                if (data.EsSaldo != data.EsSaldoOriginal)
                    SetModified(GridDataProd);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void BtnManjarPorSKU_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // As on the product tab, the row comes from the button's Tag, and a Tag of another
                // type ends the handler.
                var sData = (sender as System.Windows.Controls.Button).Tag as SKUEmpresaSelectionData;
                if (sData == null)
                    return;
                using (var ws = WaitCursor())
                {
                    if (MessageHandler.ShowConfirmationMessage(ContainerWindow, StringUtils.FormatString(Labels.PasajeLiquidacionSaldo_Saldo_ManejarPorSKUConfirmacion, sData.ProductoCodigo), ws))
                    {
                        // Passing false asks the facade for saldo handling at SKU level. The
                        // facade returns the product together with its SKUsEmpresa.
                        var prodUpdated = Facade.UpdateProductoEmpresaSaldoNivelProducto(new EntityID<ProductoEmpresa>(sData.IDProductoEmpresa), false);
                        foreach (var skuUpdated in prodUpdated.SKUsEmpresa)
                        {
                            // Only SKUs already in ListSKUs are replaced, so SKUs left out by the
                            // quality choice are skipped. Each replaced SKU keeps its position in
                            // the list.
                            var sDataUpdated = ListSKUs.Where(x => x.ID == skuUpdated.ID).FirstOrDefault();
                            if (sDataUpdated != null)
                            {
                                int i = ListSKUs.IndexOf(sDataUpdated);
                                ListSKUs[i] = new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(skuUpdated) as SKUEmpresaSelectionData;
                            }
                        }
                        // The whole grid is refreshed because a single click can replace several
                        // SKU rows of the same product.
                        GridDataSKU.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
    }
}
