/*
 * Handles the parts of the product editor that maintain the current company's product properties,
 * competitor and supplier prices, the visibility of the per-product cost and price tabs, related
 * products and the rich-text technical data. Grid handlers validate cells and rows, seed new rows
 * with defaults and remove rows from the collections on ActualEmpresa or Actual. Each edit then
 * calls SetModified with the grid or control involved, so the form records unsaved changes. The
 * technical data moves between the RichTextBox and Actual.DatosTecnicos as an RTF string, and
 * isLoadingDatosTecnicos keeps loading from counting as an edit. Each handler wraps its body in
 * try/catch and passes failures to HandleException.
 */
namespace BeldeVik.Ediciones.Productos
{
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Grid;
    using DevExpress.XtraEditors.DXErrorProvider;
    using IPoint.Commons;
    using IPoint.Commons.Interfaces;
    using IPoint.Commons.Properties;
    using IPoint.Commons.UI;
    using IPoint.Commons.UI.BaseWindows;
    using IPoint.Commons.UI.Controls;
    using IPoint.Commons.UI.Util;
    using IPoint.Commons.Utils;
    using IPoint.Common.BL.ParamObjects;
    using IPoint.Entities;
    using IPoint.Server.BL;
    using BeldeVik.Properties;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Text;
    using IPoint.Reports;

    public partial class ProductoEdit : IPoint.Commons.UI.BaseWindows.EntityEditForm<IPoint.Entities.Producto>, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by both property-remove commands. It removes the item from
        /// ActualEmpresa.Propiedades and raises the change notification so bindings re-read the
        /// list. It then marks the properties grid modified.
        /// </summary>
        private void RemovePropiedad(PropiedadProducto selected)
        {
            try
            {
                ActualEmpresa.Propiedades.Remove(selected);
                this.RaisePropertyChanged(this, x => x.ActualEmpresa.Propiedades);
                this.SetModified(GridPropiedadesEmpresa);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        /// <summary>
        /// Acts on the focused row of the properties grid. It does nothing when no row is focused
        /// or the focused row is not a PropiedadProducto.
        /// </summary>
        private void cRemovePropiedadEmpresa_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                var selected = GridPropiedadesEmpresa.GetFocusedRow() as PropiedadProducto;
                if (selected == null) return;
                RemovePropiedad(selected);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        /// <summary>
        /// Only marks the grid modified and sets no default values, so the new row stays empty
        /// until the user fills it. The row validation below is what rejects an empty Nombre or
        /// Valor.
        /// </summary>
        private void PropiedadesEmpresa_InitNewRow(object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e)
        {
            try
            {
                this.SetModified(GridPropiedadesEmpresa);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        /// <summary>
        /// Any value that is not a non-empty string is flagged as critical: null, empty, or a
        /// non-string value (the as-cast turns it into null). The column header is inserted into
        /// the Labels.Propiedad_Empty message.
        /// </summary>
        private void ProuctoEmpresaProperty_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(e.Value as string))
                {
                    e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        /// <summary>
        /// Checks Nombre and then Valor on the whole row. The messages use display names from
        /// ResourceHelper rather than column headers, because the error belongs to the row, not to
        /// a single cell.
        /// </summary>
        private void ProuctoEmpresaProperty_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                // A null row value skips all row checks.
                if (e.Value == null) return;
                var prop = (PropiedadProducto)e.Value;
                if (string.IsNullOrEmpty(prop.Nombre))
                {
                    e.SetError(string.Format(Labels.Propiedad_Empty, ResourceHelper.GetPropertyDisplayName(typeof(PropiedadProducto).Name, "Nombre")), ErrorType.Critical);
                }
                if (string.IsNullOrEmpty(prop.Valor))
                {
                    e.SetError(string.Format(Labels.Propiedad_Empty, ResourceHelper.GetPropertyDisplayName(typeof(PropiedadProducto).Name, "Valor")), ErrorType.Critical);
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        /// <summary>
        /// The cost tab is shown only when VerCostos is true and the company sets costs at product
        /// level. With VerCostos false, the tab stays collapsed whatever the checkbox says.
        /// </summary>
        private void CostoNivelProd_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (VerCostos)
                {
                    // Reads the bound ActualEmpresa flag rather than the sender's checked state.
                    TabConfiguracionEmpresaCosto.Visibility = BoolToVisibility(ActualEmpresa.CostoNivelProducto);
                }
                else
                {
                    TabConfiguracionEmpresaCosto.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        /// <summary>
        /// The competitor-price tab visibility follows ActualEmpresa.PrecioCompetenciaNivelProducto
        /// through BoolToVisibility.
        /// </summary>
        private void PrecioCompNievelProd_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                TabConfiguracionEmpresaPrecioComp.Visibility = BoolToVisibility(ActualEmpresa.PrecioCompetenciaNivelProducto);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        /// <summary>
        /// The supplier-price tab visibility follows ActualEmpresa.PrecioProveedorNivelProducto in
        /// the same way.
        /// </summary>
        private void PrecioProvNievelProd_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                TabConfiguracionEmpresaPrecioProv.Visibility = BoolToVisibility(ActualEmpresa.PrecioProveedorNivelProducto);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Picks the check by the edited column's FieldName: Empresa must be a non-empty string,
        /// Moneda non-null and Precio greater than zero. Any other column passes.
        /// </summary>
        private void PrecioCompetencia_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                if (e.Column.FieldName.Equals("Empresa"))
                {
                    if (string.IsNullOrEmpty((string)e.Value))
                    {
                        e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                    }
                }
                else if (e.Column.FieldName.Equals("Moneda"))
                {
                    Moneda item = (Moneda)e.Value;
                    if (item == null)
                    {
                        e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                    }
                }
                else if (e.Column.FieldName.Equals("Precio"))
                {
                    decimal item = (decimal)e.Value;
                    // Zero and negative prices are rejected, so 0 fails and 0.01 passes.
                    if (item <= 0)
                    {
                        e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                    }
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        /// <summary>
        /// Row-level check on Empresa, FechaRelevado and Precio. Moneda is checked only at cell
        /// level. A non-positive price uses its own message label instead of
        /// Labels.Propiedad_Empty.
        /// </summary>
        private void PreciosCompetenciaView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null) return;
                var item = (PrecioCompetencia)e.Value;
                if (item.Empresa == null)
                {
                    e.SetError(string.Format(Labels.Propiedad_Empty, ResourceHelper.GetPropertyDisplayName(typeof(PrecioCompetencia).Name, "Empresa")), ErrorType.Critical);
                }
                if (item.FechaRelevado == null)
                {
                    e.SetError(string.Format(Labels.Propiedad_Empty, ResourceHelper.GetPropertyDisplayName(typeof(PrecioCompetencia).Name, "FechaRelevado")), ErrorType.Critical);
                }
                if (item.Precio <= 0)
                {
                    e.SetError(string.Format(Labels.ConfigSKUEmpresa_PrecioCompetencia_EmptyCosto, EntitiesFields.SKUEmpresa_PrecioCompetenciaPrecio), ErrorType.Critical);
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        /// <summary>
        /// Removes the row under the context menu's cell, not whichever row was focused before.
        /// Nothing happens unless the menu was opened over a row cell.
        /// </summary>
        private void CPrecioCompetenciaRemove_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var menuIfo = GridPreciosCompetencia.GetTableView().GridMenu.MenuInfo as GridCellMenuInfo;
                if (menuIfo != null && menuIfo.Row != null)
                {
                    var rowHandle = (int)menuIfo.Row.RowHandle.Value;
                    // Focus is moved to the clicked row before it is read and removed. This keeps
                    // the grid's focused row in step with the row being acted on.
                    GridPreciosCompetencia.View.FocusedRowHandle = rowHandle;
                    var row = (PrecioCompetencia)GridPreciosCompetencia.GetRow(rowHandle);
                    // Removal goes through RemoveWithDelete on ActualEmpresa.PreciosCompetencia,
                    // not through the grid.
                    ActualEmpresa.PreciosCompetencia.RemoveWithDelete(row);
                    this.SetModified(GridPreciosCompetencia);
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Seeds a new competitor price with today's date, the first currency in MonedasLookup and
        /// a price of 0.
        /// </summary>
        private void PreciosCompetenciaView_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            try
            {
                this.GridPreciosCompetencia.SetCellValue(e.RowHandle, this.GridPreciosCompetencia.Columns["FechaRelevado"], DateTime.Today);
                // MonedasLookup.First() throws when the lookup is empty, and the exception then
                // goes to HandleException.
                this.GridPreciosCompetencia.SetCellValue(e.RowHandle, this.GridPreciosCompetencia.Columns["Moneda"], MonedasLookup.First());
                // The price starts at 0, which the Precio cell check and the row check both
                // reject. The user must therefore enter a positive amount before the row passes
                // validation.
                this.GridPreciosCompetencia.SetCellValue(e.RowHandle, this.GridPreciosCompetencia.Columns["Precio"], 0);
                this.SetModified(GridPreciosCompetencia);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Checks supplier-price cells by FieldName: Costo must be greater than zero, and Proveedor
        /// and Moneda must be non-null.
        /// </summary>
        private void PrecioProveedor_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                if (e.Column.FieldName.Equals("Costo"))
                {
                    decimal item = (decimal)e.Value;
                    if (item <= 0)
                    {
                        e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                    }
                }
                else if (e.Column.FieldName.Equals("Proveedor"))
                {
                    Proveedor item = (Proveedor)e.Value;
                    if (item == null)
                    {
                        e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                    }
                }
                else if (e.Column.FieldName.Equals("Moneda"))
                {
                    Moneda item = (Moneda)e.Value;
                    if (item == null)
                    {
                        e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                    }
                }
                else if (e.Column.FieldName.Equals("Fecha"))
                {
                    DateTime item = (DateTime)e.Value;
                }

            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Same flow as the competitor-price removal, applied to the supplier grid and
        /// ActualEmpresa.PreciosProveedores. It moves focus to the clicked row, reads it and
        /// removes it with RemoveWithDelete.
        /// </summary>
        private void CPrecioPrveedorRemove_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var menuIfo = this.GridPreciosProveedor.GetTableView().GridMenu.MenuInfo as GridCellMenuInfo;
                if (menuIfo != null && menuIfo.Row != null)
                {
                    var rowHandle = (int)menuIfo.Row.RowHandle.Value;
                    this.GridPreciosProveedor.View.FocusedRowHandle = rowHandle;
                    var row = (PrecioProveedor)this.GridPreciosProveedor.GetRow(rowHandle);
                    ActualEmpresa.PreciosProveedores.RemoveWithDelete(row);
                    this.SetModified(GridPreciosProveedor);
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Row-level check on Proveedor and Costo only. Moneda and Fecha receive defaults when the
        /// row is created.
        /// </summary>
        private void PreciosProveedoresView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null) return;
                var item = (PrecioProveedor)e.Value;
                if (item.Proveedor == null)
                {
                    e.SetError(string.Format(Labels.Propiedad_Empty, ResourceHelper.GetPropertyDisplayName(typeof(PrecioProveedor).Name, "Proveedor")), ErrorType.Critical);
                }
                if (item.Costo <= 0)
                {
                    e.SetError(string.Format(Labels.ConfigSKUEmpresa_PrecioProveedor_EmptyCosto, (
                        EntitiesFields.SKUEmpresa_PrecioProveedorCosto)), ErrorType.Critical);
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Seeds a new supplier price with today's date and the first currency in MonedasLookup.
        /// Costo is not set here, so the cost checks decide whether the row is accepted.
        /// </summary>
        private void PreciosProveedoresView_InitNewRow(object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e)
        {
            try
            {
                this.GridPreciosProveedor.SetCellValue(e.RowHandle, this.GridPreciosProveedor.Columns["Fecha"], DateTime.Today);
                this.GridPreciosProveedor.SetCellValue(e.RowHandle, this.GridPreciosProveedor.Columns["Moneda"], MonedasLookup.First());
                this.SetModified(GridPreciosProveedor);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Copies the entity picked in the supplier editor button onto the focused row. A NewValue
        /// that is not a Proveedor sets the row's Proveedor to null, and with no focused row
        /// nothing changes.
        /// </summary>
        private void BtnEditPrecioProveedor_EntityChanged(object sender, EntityChangeEventArgs e)
        {
            try
            {
                var row = this.GridPreciosProveedor.GetFocusedRow() as PrecioProveedor;
                if (row != null) row.Proveedor = (e.NewValue as Proveedor);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Pushes the checkbox state to every SKU of the current company. StartTrackings on
        /// SKUsEmpresa runs before the updates, and ToList takes a snapshot so ForEach can run over
        /// the collection. Without a current company nothing is changed.
        /// </summary>
        private void ChkProductoEsSaldo_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                var esSaldo = this.ChkProductoEsSaldo.IsChecked.Value;
                if (ActualEmpresa != null)
                {
                    ActualEmpresa.StartTrackings(x => x.SKUsEmpresa);
                    ActualEmpresa.SKUsEmpresa.ToList().ForEach(x => x.EsSaldo = esSaldo);
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        /// <summary>
        /// Switches the price grid between VAT-included and VAT-excluded figures. It is skipped for
        /// a product that has not been saved yet or when no price data is loaded. The active cell
        /// editor is closed first, so a pending cell edit is part of what GetPreciosChanges
        /// compares.
        /// </summary>
        private void chkPreciosIvaInc_CheckedChanged(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                if (Actual == null || Actual.IsNewEntity() || PreciosData == null) return;
                this.GridPreciosArticulos.View.CloseEditor();
                using (WaitCursorHelper wait = WaitCursor())
                {
                    var itemChanges = this.GetPreciosChanges();
                    if (itemChanges != null && itemChanges.Any())
                    {
                        // When unsaved price edits exist, the user must confirm that switching
                        // discards them.
                        if (!MessageHandler.ShowConfirmationMessage(this.ContainerWindow, Labels.ProductoEdit_PreciosNotSaved, wait))
                        {
                            // If the user declines, the checkbox is toggled back, so it keeps
                            // matching the prices still shown.
                            this.chkPreciosIvaInc.IsChecked = !this.chkPreciosIvaInc.IsChecked.Value;
                            return;
                        }
                    }
                    // Reloads the prices for the new VAT mode, then AcceptChanges marks every row
                    // unchanged. This way the reloaded values are not counted as edits by the next
                    // GetPreciosChanges call.
                    this.RefreshPreciosIva();
                    PreciosData.AcceptChanges();
                    this.GridPreciosArticulos.RefreshData();
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        /// <summary>
        /// Same behavior as cRemovePropiedadEmpresa_ItemClick, triggered from a different command.
        /// </summary>
        private void bRemovePropiedad_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var selected = GridPropiedadesEmpresa.GetFocusedRow() as PropiedadProducto;
                if (selected == null) return;
                RemovePropiedad(selected);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// La lista de productos relacionados actuales.
        /// </summary>
        public List<ProductoRelacionado> ProductosRelacionados => this.Actual == null ? null :
                this.Actual.ProductosRelacionadosOrigen.Where(x => x.ProductoDestino.Borrado == false).ToList();

        /// <summary>
        /// Categorias Web del producto.
        /// </summary>
        public DataTable CategoriasWeb { get; private set; }
        public List<string> WebsCategorias { get; private set; }

        /// <summary>
        /// Lets the user pick a product and reloads it through Facade.GetObjectByID. It then
        /// appends a relation with the description "Combinación" to
        /// Actual.ProductosRelacionadosOrigen. Cancelling the selection changes nothing.
        /// </summary>
        private void bAddProductoRelacionado_ItemClick(object sender, ItemClickEventArgs ea)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    EntitySelectionData<Producto> sel = this.SelectEntity<Producto>(wait);
                    if (sel != null)
                    {
                        Producto prod = Facade.GetObjectByID<Producto>(sel.ID, this._QueryHelper);
                        this.SetModified(gridProductosRelacionados);
                        ProductoRelacionado rel = new ProductoRelacionado();
                        rel.ProductoDestino = prod;
                        rel.Descripcion = "Combinación";
                        this.Actual.ProductosRelacionadosOrigen.Add(rel);
                        // ProductosRelacionados builds a new filtered list on every read, so this
                        // notification is what makes the grid show the added relation. Relations
                        // whose target product is marked Borrado are excluded from that list.
                        this.RaisePropertyChanged(this, x => x.ProductosRelacionados);
                    }
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        /// <summary>
        /// RemoveFromGrid takes the selected relation out of Actual.ProductosRelacionadosOrigen.
        /// The list notification is raised only when something was actually removed.
        /// </summary>
        private void bRemoveProductoRelacionado_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var selected = this.RemoveFromGrid<ProductoRelacionado>(gridProductosRelacionados, this.Actual.ProductosRelacionadosOrigen, false);
                if (selected != null)
                    this.RaisePropertyChanged(this, x => x.ProductosRelacionados);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Lookup callback for picking a related product through the selection dialog. It returns
        /// the product loaded by ID, or null when the dialog is cancelled.
        /// </summary>
        public object SearchProductoRelacionadoClick(WaitCursorHelper wait)
        {
            var res = SelectEntity<Producto>(wait);
            if (res != null)
                return Facade.GetObjectByID<Producto>(res.ID, _QueryHelper);
            return null;
        }
        /// <summary>
        /// Lookup callback that finds a related product by code. Whatever
        /// Facade.GetProductoByCodigo returns is passed back as is.
        /// </summary>
        public object SearchProductoRelacionado(string code, WaitCursorHelper wait)
        {
            return Facade.GetProductoByCodigo(code, _QueryHelper);
        }

        /// <summary>
        /// Serializes the whole rich-text document as RTF into memory and decodes the bytes as
        /// UTF-8.
        /// </summary>
        private void SaveDatosTecnicosText()
        {
            TextRange range = new TextRange(RTxtDatosTecnicos.Document.ContentStart, RTxtDatosTecnicos.Document.ContentEnd);

            MemoryStream stream = new MemoryStream();
            range.Save(stream, DataFormats.Rtf);
            string rtfText = Encoding.UTF8.GetString(stream.ToArray());
            // The property is assigned only when the text differs, so an unchanged document leaves
            // Actual.DatosTecnicos untouched.
            if (!rtfText.Equals(this.Actual.DatosTecnicos)) this.Actual.DatosTecnicos = rtfText;
        }

        /// <summary>
        /// Fills the rich-text box from Actual.DatosTecnicos. A null or empty value leaves the box
        /// as it is.
        /// </summary>
        private void LoadDatosTecnicos()
        {
            // While this flag is set, the TextChanged handler ignores the changes caused by
            // loading. The finally block clears the flag even when loading throws.
            isLoadingDatosTecnicos = true;
            try
            {
                if (!string.IsNullOrEmpty(this.Actual.DatosTecnicos))
                {
                    TextRange range = new TextRange(RTxtDatosTecnicos.Document.ContentStart, RTxtDatosTecnicos.Document.ContentEnd);
                    string rtfText = this.Actual.DatosTecnicos;
                    MemoryStream stream = new MemoryStream();
                    StreamWriter writer = new StreamWriter(stream);
                    writer.Write(rtfText);
                    writer.Flush();
                    // The writer leaves the stream positioned at its end, so it must be rewound
                    // before the range can read from it.
                    stream.Seek(0, SeekOrigin.Begin);
                    try
                    {
                        range.Load(stream, DataFormats.Rtf);
                    }
                    catch
                    {
                        // If the stored text cannot be loaded as RTF, the same bytes are rewound
                        // and loaded again as plain text.
                        stream.Seek(0, SeekOrigin.Begin);
                        range.Load(stream, DataFormats.Text);
                    }
                }
            }
            finally
            {
                isLoadingDatosTecnicos = false;
            }
        }

        /// <summary>
        /// Opens a color chooser that starts at black and applies the chosen color as the
        /// foreground of the current text selection. Nothing changes if the dialog is not
        /// confirmed.
        /// </summary>
        private void FontColorButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    ColorChooser f = new ColorChooser(Colors.Black);
                    if (f.ShowWindowDialog(wait).Value)
                    {
                        TextRange selection = new TextRange(RTxtDatosTecnicos.Selection.Start, RTxtDatosTecnicos.Selection.End);
                        selection.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(f.Color));
                    }
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Marks the editor modified only for user edits, not for changes made while
        /// LoadDatosTecnicos runs.
        /// </summary>
        private void RTxtDatosTecnicos_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!isLoadingDatosTecnicos)
                    SetModified(RTxtDatosTecnicos);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
    }
}
