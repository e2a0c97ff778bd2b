/*
 * Loads and edits a product's configuration for the session's company, and builds an editable grid
 * of SKU prices across the active price lists. LoadConfiguracionEmpresa fetches or creates the
 * ProductoEmpresa, makes sure it has a Costo, starts change tracking and fills the last-purchase
 * display fields. It then calls PreparePrecios, which rebuilds the PreciosData table and grid
 * columns and fills one row per SKU. RefreshPreciosIva turns each list's base price into the
 * displayed price when the IVA-included box is checked, and GetPreciosChanges reverses that for
 * edited cells. SetConfiguracionEmpresa clears product-level data whose level flag is off.
 */
#region Using Directives
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Util;
using IPoint.Common.BL.ParamObjects;
using IPoint.Commons.Utils;
using System;
using System.Windows;
using IPoint.Entities;
using System.Windows.Controls;
using IPoint.Commons.UI;
using DevExpress.Xpf.Core;
using BeldeVik.Busquedas;
using DevExpress.Data;
using DevExpress.Xpf.Bars;
#endregion

namespace BeldeVik.Ediciones.Productos
{
    public partial class ProductoEdit : EntityEditForm<Producto>
    {
        private void LoadConfiguracionEmpresa(WaitCursorHelper wait)
        {
           // Runs only while a session company exists and nothing is loaded yet, so a later call
           // is a no-op until ActualEmpresa is reset to null.
           if (App.SessionManager.Empresa != null && ActualEmpresa == null)
            {
                // Inside this branch the second argument is always true, because the session
                // company was just checked.
                ValidationService.SetIsValidationContainer(ConfiguracionEmpersaValidationContainer, App.SessionManager.Empresa != null);
                ActualEmpresa = Facade.GetProductoEmpresa(IDsHelper.GetEntityID(Actual), _QueryHelper);
                if (ActualEmpresa != null)
                {
                    // The cost and competitor/supplier price tabs follow the matching
                    // product-level flags of the loaded configuration; a newly created
                    // configuration leaves them as they are.
                    TabConfiguracionEmpresaCosto.Visibility = BoolToVisibility(ActualEmpresa.CostoNivelProducto, true);
                    TabConfiguracionEmpresaPrecioComp.Visibility = BoolToVisibility(ActualEmpresa.PrecioCompetenciaNivelProducto, true);
                    TabConfiguracionEmpresaPrecioProv.Visibility = BoolToVisibility(ActualEmpresa.PrecioProveedorNivelProducto, true);
                }
                else
                {
                    // No stored configuration: a new one is tied to this product and the session
                    // company.
                    ActualEmpresa = new ProductoEmpresa()
                    {
                        Producto = Actual,
                        IDEmpresa = App.SessionManager.Empresa.ID
                    };
                    // Tax defaults to the company's IVA from the lookup; it stays null if that ID
                    // is not in ImpuestosLookup.
                    ActualEmpresa.Impuesto = ImpuestosLookup.Where(x=>x.ID == App.SessionManager.Empresa.IDImpuestoIVA).FirstOrDefault();
                }
                // Reads the saldo flag from the first SKU only, and only when saldo is kept at
                // product level and SKUs exist; otherwise false.
                bool saldo = ActualEmpresa.SaldoNivelProducto && ActualEmpresa.SKUsEmpresa.Any() ? ActualEmpresa.SKUsEmpresa.First().EsSaldo : false;
                ChkProductoEsSaldo.IsChecked = saldo;
                // Guarantees a Costo object for the cost bindings: a new one in local currency for
                // this company, and in both branches tracking starts before any edit.
                if (ActualEmpresa.Costo == null )
                {
                    Costo c = new Costo
                    {
                        Moneda = Facade.GetMonedaLocal(_QueryHelper),
                        IDEmpresa = ActualEmpresa.IDEmpresa
                       
                    };
                    c.StartTracking();
                    ActualEmpresa.Costo = c;
                }
                else ActualEmpresa.Costo.StartTracking();
                // Tracks these collections so that later edits, including the clears in
                // SetConfiguracionEmpresa, are recorded.
                ActualEmpresa.StartTrackings(x => x.PreciosCompetencia,
                                             x => x.PreciosProveedores,
                                             x => x.Propiedades);
                UltimaCompraCosto = ActualEmpresa.Costo?.UltimaCompraCosto ?? null;
                // The currency symbol is fetched only when a last-purchase currency ID exists, so
                // the fallback 0 is never queried.
                UltimaCompraMoneda =
                    ActualEmpresa.Costo?.UltimaCompraIDMoneda != null
                        ? Facade.GetObjectByID<Moneda>(ActualEmpresa.Costo?.UltimaCompraIDMoneda ?? 0, _QueryHelper).Simbolo
                        : null;

                FacturaCompraSelectionData compraData = null;
                // Purchase header data is loaded only when a last-purchase document is recorded;
                // otherwise compraData stays null.
                if (ActualEmpresa.Costo?.UltimaCompraIDDocumento != null)
                    compraData = Facade.GetDatosCabezalFacturaCompra(new EntityID<FacturaCompra>(ActualEmpresa.Costo.UltimaCompraIDDocumento.Value));
                // With no document the date shows DateTime.MinValue, formatted as "01/01/0001
                // 00:00".
                UltimaCompraFecha = (compraData?.FechaDocumento ?? DateTime.MinValue).ToString("dd/MM/yyyy HH:mm");
                UltimaCompraSerie = compraData?.SerieInterna;
                // Number becomes an empty string without a document, while series and supplier
                // become null.
                UltimaCompraNumero = compraData?.NumeroInterno.ToString() ?? "";
                UltimaCompraProveedor = compraData?.ProveedorNombre;
                // Recosting always starts off with the start date set to yesterday, so its date
                // controls start hidden.
                RecostearVentas = false;
                FechaDesdeRecostear = DateTime.Today.AddDays(-1);
                DateFromRecostear.Visibility = RecostearVentas ? Visibility.Visible : Visibility.Collapsed;
                LabelDateFromRecostear.Visibility = RecostearVentas ? Visibility.Visible : Visibility.Collapsed;
                // Notifies bindings of every value set above, including the nested Impuesto path,
                // since they were assigned directly.
                RaisePropertyChanged(x => x.ActualEmpresa);
                RaisePropertyChanged(x => x.UltimaCompraMoneda);
                RaisePropertyChanged(x => x.UltimaCompraCosto);
                RaisePropertyChanged(x => x.UltimaCompraFecha);
                RaisePropertyChanged(x => x.UltimaCompraSerie);
                RaisePropertyChanged(x => x.UltimaCompraNumero);
                RaisePropertyChanged(x => x.UltimaCompraProveedor);
                RaisePropertyChanged(x => x.ActualEmpresa.Impuesto);
                RaisePropertyChanged(x => x.RecostearVentas);
                RaisePropertyChanged(x => x.FechaDesdeRecostear);
                // The price grid is built last, after ActualEmpresa and its tracking are ready.
                PreparePrecios(wait);
            }

        }
        /// <summary>
        /// Code search for the supplier editor in the supplier-price grid.
        /// </summary>
        private object BtnEditPrecioProveedor_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            return Facade.GetObjectByCode<Proveedor>(code, _QueryHelper, true);
        }

        /// <summary>
        /// Opens the supplier selector and reloads the full entity by the chosen ID; returns null
        /// when nothing is chosen.
        /// </summary>
        private object BtnEditPrecioProveedor_SearchButtonClick(WaitCursorHelper wait)
        {
            EntitySelectionData selected = SelectEntity<Proveedor>(wait);
            if (selected != null)
                return Facade.GetObjectByID<Proveedor>(selected.ID, _QueryHelper, true);
            else return null;
        }

        private object CuentaContable_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            // Uses the "empty object" lookup for the account, unlike the supplier lookups above.
            return Facade.GetEmptyObjectByCode<CuentaContable>(code, _QueryHelper, true);
        }

        /// <summary>
        /// Returns null both when the popup is cancelled and when it closes without a selected
        /// item.
        /// </summary>
        private object CuentaContable_SerachButtonClick(WaitCursorHelper wait)
        {
            var casoUso = CuentaContableSelection.GetSingle(App, wait, true);
            if (casoUso.ShowPopup(ContainerWindow, wait))
            {
                var selectedCuentaContable = casoUso.SelectedItem;
                if (selectedCuentaContable != null)
                    return Facade.GetEmptyObjectByID<CuentaContable>(selectedCuentaContable.ID, _QueryHelper, true);
            }
            return null;
        }

        /// <summary>
        /// Clears competitor and supplier prices and zeroes cost values whose product-level flag is
        /// off; the Costo object itself and its last-purchase data are kept.
        /// </summary>
        private void SetConfiguracionEmpresa()
        {
            if (ActualEmpresa != null)
            {
                if (!ActualEmpresa.PrecioCompetenciaNivelProducto)
                    ActualEmpresa.PreciosCompetencia.Clear();
                if (!ActualEmpresa.PrecioProveedorNivelProducto)
                    ActualEmpresa.PreciosProveedores.Clear();
                
                if (!ActualEmpresa.CostoNivelProducto)
                {
                    if (ActualEmpresa.Costo != null)
                    {
                        ActualEmpresa.Costo.CostoFinanciero = 0;
                        ActualEmpresa.Costo.CostoValor = 0;
                        ActualEmpresa.Costo.PorcentajePrevisionObs = 0;
                        ActualEmpresa.Costo.PorcetajeCostoSegunda = 0;
                        ActualEmpresa.Costo.Vigencia = null;
                    }
                }
            }
        }

        /// <summary>
        /// New products get no price tab or grid; the lists and rows are loaded only for saved
        /// products.
        /// </summary>
        private void PreparePrecios(WaitCursorHelper wait)
        {
            if (!Actual.IsNewEntity())
            {
                TabConfiguracionEmpresaPrecioArts.Visibility = Visibility.Visible;
                
                // Newest lists first; this order sets both the column layout and which columns
                // txtCantListasMostrar keeps visible.
                ListasActivas = Facade.GetListasPreciosActivas(_QueryHelper).OrderByDescending(x => x.FechaCreacion).ToList();
                // Must run before CreateListaPreciosColumn, since it replaces PreciosData and
                // hides the old price columns.
                PreparePreciosDataStructures();

                foreach (var lista in ListasActivas)
                    CreateListaPreciosColumn(lista);

                // The row-loading work is passed as a callback to HandleSearch together with the
                // wait helper.
                GridControlHelper.HandleSearch(GridPreciosArticulos, wait, waitCursor => {
                    ProductoFilterParam filter = new ProductoFilterParam() { IDProducto = Actual.IDProducto };
                    List<SKUEmpresaSelectionData> skusEmpresa = Facade.GetSKUsEmpresaByFilter(filter, null, PrincipalBase.SKUFilterUnidadesGestionAll, true, false, null, false, null, _QueryHelper);
                    var idsListaPrecio = ListasActivas.Select(p => new EntityID<ListaPrecio>(p.IDListaPrecio)).ToList();
                    List<SKUPrecioEdit> preciosSKU = Facade.GetPreciosSKU(skusEmpresa, idsListaPrecio, _QueryHelper);
                    // Maps each SKU-company ID to its SKU data for ActualizarPreciosIguales;
                    // repeated IDs keep the first entry.
                    foreach (var precio in preciosSKU)
                    {
                        if (!SKUsEmpresaDatas.ContainsKey(precio.IDSKUEmpresa))
                            SKUsEmpresaDatas.Add(precio.IDSKUEmpresa, precio.SKU);
                    }

                    // One grid row per SKU group; SKUs with no price entries get no row.
                    var grouped = preciosSKU.GroupBy(x => x.SKU).ToList();
                    foreach (var group in grouped)
                    {
                        // Layout: slots 0–9 are fixed SKU data, then five slots per list in
                        // ListasActivas order, matching CreateListaPreciosColumn. With two lists a
                        // row has 20 slots: 10–14 and 15–19.
                        var newRowData = new object[PreciosData.Columns.Count];
                        newRowData[0] = group.Key.ID;
                        newRowData[1] = group.Key.CodigoInterno;
                        newRowData[2] = group.Key.EsSaldo;
                        newRowData[3] = group.Key.Calidad;
                        newRowData[4] = group.Key.Talle;
                        newRowData[5] = group.Key.TemporadaNombre;
                        newRowData[6] = group.Key.Producto;
                        newRowData[7] = group.Key.ProductoCodigo;
                        newRowData[8] = group.Key.ImpuestoTasa;                        
                        // True only when every price of this SKU is zero.
                        newRowData[9] = group.All(x => x.Precio == 0.0M);
                        // Starts at 9 because of the pre-increments, so the first list writes to
                        // slot 10.
                        int idx = 9;
                        foreach (var lista in ListasActivas)
                        {
                            var precioLista = group.Where(x => x.IDListaPrecio == lista.ID).FirstOrDefault();
                            // A list with no price for this SKU skips its five slots and leaves
                            // them DBNull.
                            if (precioLista == null)
                                idx = idx + 5;
                            else
                            {
                                // The same price fills the current, original and base columns;
                                // RefreshPreciosIva then recomputes the first two from the base.
                                newRowData[++idx] = precioLista.Precio;
                                newRowData[++idx] = precioLista.Precio;
                                newRowData[++idx] = precioLista.Precio;
                                newRowData[++idx] = precioLista.IDPrecioSKU;
                                newRowData[++idx] = precioLista.EsHeredado;
                            }
                        }
                        PreciosData.Rows.Add(newRowData);

                    }
                    // The IVA adjustment runs before AcceptChanges so adjusted values become the
                    // baseline; otherwise GetChanges would report every row as modified.
                    RefreshPreciosIva();
                    PreciosData.AcceptChanges();
                    // Clearing ItemsSource first forces the grid to rebind to the rebuilt table.
                    GridPreciosArticulos.ItemsSource = null;
                    GridPreciosArticulos.ItemsSource = PreciosData;
                    GridPreciosArticulos.RefreshData();
                    // A null sender applies the stored CantListasMostrar without reading the bar
                    // editor.
                    txtCantListasMostrar_EditValueChanged(null, null);
                    GridControlHelper.ReloadTableViewEditableColumnsStyle(GridPreciosArticulos);
                }                    
                , null);
            }
        }

        /// <summary>
        /// Disposes the previous table and detaches it from the grid before building a fresh one
        /// with the ten fixed columns.
        /// </summary>
        private void PreparePreciosDataStructures()
        {
            if (PreciosData != null)
            {
                PreciosData.AcceptChanges();
                PreciosData.Clear();
                PreciosData.Dispose();
                GridPreciosArticulos.ItemsSource = null;
                GridPreciosArticulos.RefreshData();
            }

            PreciosData = new DataTable();
            SKUsEmpresaDatas = new Dictionary<long, SKUEmpresaSelectionData>();
            PreciosData.Columns.Add("ID_SKUEMPRESA", typeof(long));
            PreciosData.Columns.Add("CODIGO_INTERNO", typeof(string));
            PreciosData.Columns.Add("ES_SALDO", typeof(bool));
            PreciosData.Columns.Add("CALIDAD", typeof(string));
            PreciosData.Columns.Add("TALLE", typeof(string));
            PreciosData.Columns.Add("TEMPORADA", typeof(string));
            PreciosData.Columns.Add("PRODUCTO_NOMBRE", typeof(string));
            PreciosData.Columns.Add("PRODUCTO_CODIGO", typeof(string));
            PreciosData.Columns.Add("PRODUCTO_IMPUESTO_TASA", typeof(double));
            PreciosData.Columns.Add("TODOS_PRECIOS_CERO", typeof(Boolean));

            // Hides every price grid column; CreateListaPreciosColumn shows again only those of
            // active lists, so columns of lists no longer active stay hidden.
            List<GridColumn> precioCols = GridPreciosArticulos.Columns.Where(x => ((BaseColumn)x).Name.StartsWith(COLUMN_NAME_PREFIX)).ToList();
            precioCols.ForEach(x => ((BaseColumn)x).Visible = ((ColumnBase)x).ShowInColumnChooser = false);
        }

        /// <summary>
        /// Adds the list's five data columns in the same order PreparePrecios fills them, then adds
        /// or reuses its grid column.
        /// </summary>
        private void CreateListaPreciosColumn(ListaPrecio lista)
        {
            string dataColumnName = "PRECIO_" + lista.ID.ToString();
            PreciosData.Columns.Add(dataColumnName, typeof(decimal));
            PreciosData.Columns.Add("PRECIOORIGINAL_" + lista.ID.ToString(), typeof(decimal));
            PreciosData.Columns.Add("PRECIOORIGINALSINIVA_" + lista.ID.ToString(), typeof(decimal));
            PreciosData.Columns.Add("IDPRECIOSKU_" + lista.ID.ToString(), typeof(long));
            PreciosData.Columns.Add("ESHEREDADO_" + lista.ID.ToString(), typeof(bool));

            string colName = string.Format(COLUMN_NAME_PREFIX + "{0}", lista.ID);
            // Grid columns are found by name, so reloading reuses a column instead of adding a
            // duplicate.
            GridColumn col = GridPreciosArticulos.Columns.Where(x => x.Name == colName).FirstOrDefault();
            if (col == null)
            {


                col = new GridColumn()
                {
                    FieldName = dataColumnName,
                    Name = colName,
                    HeaderToolTip = lista.Nombre,
                    Header = lista.Nombre,
                    Visible = true,
                    Width = 80,
                    AllowEditing = DevExpress.Utils.DefaultBoolean.True,
                    UnboundType = UnboundColumnType.Decimal,
                    FixedWidth = true,
                    Tag = lista.ID
                    
                };
                // The validation handler is attached only when the column is created, so reuse
                // never subscribes twice.
                col.Validate += PrecioEdit_Validate;
                GridPreciosArticulos.Columns.Add(col);
            }
            else
                ((BaseColumn)col).Visible = ((ColumnBase)col).ShowInColumnChooser = true;
            // The cell template is set on both the new and the reused column.
            col.CellTemplate = FindResource("PrecioEditTemplate") as DataTemplate;
        }

        /// <summary>
        /// Copies an edited price into every row with the same product and quality, including the
        /// edited row, for one list's PRECIO_ column.
        /// </summary>
        private void ActualizarPreciosIguales(long idListaPrecios, DataRowView modifiedRow,  decimal precio)
        {
            if (modifiedRow == null) return;
            SKUEmpresaSelectionData sku = SKUsEmpresaDatas[modifiedRow.Row.Field<long>("ID_SKUEMPRESA")];
            foreach (DataRow row in PreciosData.Rows)
            {
                var sku1 = SKUsEmpresaDatas[row.Field<long>("ID_SKUEMPRESA")];
                if (sku1.IDProducto == sku.IDProducto && sku1.IDCalidad == sku.IDCalidad)
                {
                    var columnName = "PRECIO_" + idListaPrecios.ToString();
                    row.SetField(columnName, precio);
                }                
            }
        }


        private void PrecioEdit_Validate(object sender, GridCellValidationEventArgs e)
        {
            // Price propagation happens only while chkCatProducto is checked.
            if (chkCatProducto.IsChecked == false)
                return;
            // Tag carries the list ID set in CreateListaPreciosColumn.
            var IDListaPrecio = (long)e.Column.Tag;
            DataRowView rowView = ((GridRowValidationEventArgs)e).Row as DataRowView;
            decimal precio = Convert.ToDecimal(((DevExpress.Xpf.Editors.ValidationEventArgs)e).Value);
            ActualizarPreciosIguales(IDListaPrecio, rowView, precio);

        }



        /// <summary>
        /// Shows the first CantListasMostrar price columns in ListasActivas order; with 2 and four
        /// lists, the two newest stay visible and the others are hidden.
        /// </summary>
        private void txtCantListasMostrar_EditValueChanged(object sender, RoutedEventArgs e)            
        {
            if (ListasActivas == null) return;
            if (sender != null) CantListasMostrar = int.Parse(((BarEditItem)sender).EditValue.ToString());
            int cant = CantListasMostrar;
            foreach (var lista in ListasActivas)
            {
                var colName = string.Format("PRECIO_{0}", lista.ID);
                // Looks up each grid column by its PRECIO_ field name.
                GridPreciosArticulos.Columns[colName].Visible = cant > 0;
                cant--;
            }
        }

        /// <summary>
        /// Recomputes displayed prices from each list's base column: with base 100 and a 22% rate,
        /// checked gives 122, unchecked gives 100. Both PRECIO_ and PRECIOORIGINAL_ are
        /// overwritten, so any unsaved edit is replaced.
        /// </summary>
        private void RefreshPreciosIva()
        {
            if (Actual != null &&
                !Actual.IsNewEntity() &&
                PreciosData != null)
            {
                foreach (DataRow row in PreciosData.AsEnumerable())
                {
                    double impuestoTasa = row.Field<double>("PRODUCTO_IMPUESTO_TASA");
                    foreach (var lista in ListasActivas)
                    {
                        decimal precio = row.Field<decimal>("PRECIOORIGINALSINIVA_" + lista.ID.ToString());
                        decimal workPrecio = precio;
                        if (chkPreciosIvaInc.IsChecked.Value)
                        {
                            workPrecio = precio * (1 + ((decimal)impuestoTasa / 100));
                        }
                        row.SetField("PRECIOORIGINAL_" + lista.ID.ToString(), workPrecio);
                        row.SetField("PRECIO_" + lista.ID.ToString(), workPrecio);
                    }
                }
            }
        }
        /// <summary>
        /// Returns null for a new product or when no row is modified; otherwise one SKUPrecioEdit
        /// per changed list cell, which can be an empty list.
        /// </summary>
        private List<SKUPrecioEdit> GetPreciosChanges()
        {
            if (Actual != null &&
                !Actual.IsNewEntity() &&
                PreciosData != null)
            {
                // Moving focus away and back commits a pending cell edit so GetChanges sees it.
                GridControlHelper.ChangeFocusedRowAndSetBack(GridPreciosArticulos);
                // Only Modified rows count, since every loaded row was accepted as unchanged.
                DataTable preciosAModificar = PreciosData.GetChanges(DataRowState.Modified);
                if (preciosAModificar == null)
                {
                    return null;
                }
                else
                {
                    var modifiedRows = preciosAModificar.AsEnumerable();
                    List<SKUPrecioEdit> preciosAModificarParam = new List<SKUPrecioEdit>();
                    foreach (var row in modifiedRows)
                    {
                        foreach (var lista in ListasActivas)
                        {
                            decimal precio = row.Field<decimal>("PRECIO_" + lista.ID.ToString());                            
                            decimal precioOriginalGrid = row.Field<decimal>("PRECIOORIGINAL_" + lista.ID.ToString());
                            // Only lists whose price differs from the original are sent; a value
                            // edited back to the original produces nothing.
                            if (precio != precioOriginalGrid)
                            {
                                var idsku = row.Field<long>("ID_SKUEMPRESA");
                                double impuestoTasa = row.Field<double>("PRODUCTO_IMPUESTO_TASA");
                                var idPreciosku = row.Field<long>("IDPRECIOSKU_" + lista.ID.ToString());
                                var EsHeredadoOriginal = row.Field<bool>("ESHEREDADO_" + lista.ID.ToString());
                                var paramSKu = new SKUPrecioEdit()
                                {
                                    IDPrecioSKU = idPreciosku,
                                    IDListaPrecio = lista.ID,
                                    IDSKUEmpresa = idsku, 
                                    Precio = precio, 
                                    EsHeredado = EsHeredadoOriginal,                                    
                                    TipoListaPrecio = lista.TipoListaPrecios,
                                    SimboloMoneda = lista.Moneda.Simbolo
                                };
                                // Displayed prices include IVA when checked, so the tax is
                                // removed: 122 at 22% becomes 100.
                                if (chkPreciosIvaInc.IsChecked.Value)
                                {
                                    paramSKu.Precio = paramSKu.Precio / (1 + ((decimal)impuestoTasa / 100));
                                }
                                preciosAModificarParam.Add(paramSKu);

                            }
                        }
                    }
                    return preciosAModificarParam;
                }
            }
            return null;
        }
    }
}
