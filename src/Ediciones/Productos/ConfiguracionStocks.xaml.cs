/*
 * A WPF screen for editing three stock levels (minimum, reorder point, maximum) per company branch
 * for one product's SKUs. Choosing a product can first offer to save pending edits, then builds
 * one lookup per SKU-defining category and loads levels through DoSearch. DoSearch turns the
 * product, the quality and the selected category values into a filter, fetches matching SKUs and
 * copies the first SKU's per-branch levels into the three rows of Data. The grid shows one unbound
 * column per branch, and its cells read and write those rows' dictionaries. Saving checks minimum
 * ≤ reorder point ≤ maximum for every branch before sending Data with the current product's
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Common.BL.ParamObjects;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using IPoint.Commons.Properties;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using IPoint.Commons.UI.Busquedas;
using IPoint.Common.BL;

namespace BeldeVik.Ediciones.Productos
{
    /// <summary>
    /// Interaction logic for ConfiguracionStocks.xaml
    /// </summary>
    public partial class ConfiguracionStocks : CasoUso
    {
        /// <summary>
        /// Casts the base facade; it is null when the app supplies another facade type, which the
        /// constructor rejects.
        /// </summary>
        ServerFacade Facade => base.Facade as ServerFacade;
        public ProductoEmpresa Producto { get; set; }
        /// <summary>
        /// The company's branches, ordered by abbreviation; this order sets the grid column order
        /// and the keys of every row in Data.
        /// </summary>
        List<Sucursal> Sucursales;
        public List<Calidad> Calidades { get; set; }
        public Calidad Calidad { get; set; }
        /// <summary>
        /// The grid's source: after ResetData, three rows in the order minimum, reorder point,
        /// maximum, each mapping a branch to its value.
        /// </summary>
        public List<SKUNivelStock> Data { get; set; }

        public ConfiguracionStocks(IIPointApp app)
            : base(app)
        {
            if (Facade == null) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
            Calidades = Facade.GetAllEmptyObject<Calidad>(_QueryHelper);
            // Loads the session company with its branches eagerly included, so only the branch
            // list is used from it.
            Sucursales = Facade.GetEmptyObjectByID<Empresa>(app.SessionManager.Empresa.ID, _QueryHelper, true, x => x.Sucursales).Sucursales.OrderBy(x => x.DescripcionAbreviada).ToList();

            InitializeComponent();

            foreach (var s in Sucursales)
            {
                var col = new GridColumn();
                // Columns are unbound, so the field name only needs to be unique per branch; cell
                // values come from GridData_CustomUnboundColumnData, which finds the branch
                // through Tag.
                col.FieldName = "SUC_" + s.Codigo;
                col.Tag = s;
                col.HeaderToolTip = s.Nombre;
                col.Header = s.DescripcionAbreviada;
                col.Visible = true;
                col.Width = 45;
                col.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
                col.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
                col.CellTemplate = FindResource("ColEditorTemplate") as DataTemplate;
                GridData.Columns.Add(col);
            }
            BtnEditProducto.Focus();
        }

        /// <summary>
        /// Only edits made in the grid mark the screen modified, so changing the product or a
        /// category lookup never triggers the save prompt.
        /// </summary>
        public override void SetModified(FrameworkElement sender)
        {
            if (sender == GridData) base.SetModified(sender);
        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            SKUNivelStock MinimoStockRow = Data.Where(x => x.Type == SKUNivelStockType.StockMinimo).First();
            SKUNivelStock MaximoStockRow = Data.Where(x => x.Type == SKUNivelStockType.StockMaximo).First();
            SKUNivelStock PuntoPedidoRow = Data.Where(x => x.Type == SKUNivelStockType.PuntoPedido).First();
            // Iterates the branch keys of the first row; ResetData builds all three rows from the
            // same Sucursales list.
            foreach (Sucursal s in Data[0].Data.Keys)
            {
                double minimo, maximo, pedido;
                minimo = MinimoStockRow.Data[s];
                maximo = MaximoStockRow.Data[s];
                pedido = PuntoPedidoRow.Data[s];
                // Checked in this order per branch: minimum 5, reorder 10, maximum 20 passes;
                // minimum 12 with reorder 10 fails here, and reorder 25 with maximum 20 fails the
                // next check. The first failing branch stops the save.
                if (minimo > pedido)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, StringUtils.FormatString(Labels.ConfiguracionStocks_StockMinimoMayorPuntoPedido, s.DescripcionAbreviada, s.Nombre), wait);
                    return false;
                }
                if (pedido > maximo)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, StringUtils.FormatString(Labels.ConfiguracionStocks_StockMaximoMenorPuntoPedido, s.DescripcionAbreviada, s.Nombre), wait);
                    return false;
                }
            }
            // The filter is built from the displayed product, so values brought in from another
            // product through import are saved onto this one.
            Facade.SaveConfiguracionNivelStock(GetFilter(IDsHelper.GetEntityID<Producto>(Producto.Producto)), Data, SKUFilterCalidadesHabilitadas, SKUFilterUnidadesGestionAll);
            return true;
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        private void BtnEditProducto_EntityChanged(object sender, EntityChangeEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    if (IsModified)
                    {
                        var savePrompt = PromptSave(wait);

                        if (savePrompt == PromptSaveResult.Yes)
                        {
                            if (!Save(true, wait))
                            {
                                // Setting NewValue back to OldValue undoes the product change when
                                // the save fails or the user cancels, keeping the pending edits on
                                // screen.
                                e.NewValue = e.OldValue;
                                return;
                            }
                        }
                        else if (savePrompt == PromptSaveResult.Cancel)
                        {
                            e.NewValue = e.OldValue; return;
                        }
                    }

                    // Data is cleared before loading; if the new value is null, the grid stays
                    // empty and Producto stays null.
                    ResetData();
                    Producto = null;
                    if (e.NewValue != null)
                    {
                        Producto = e.NewValue as ProductoEmpresa;
                        // Loads the nested SKU, quality, size, category and management-unit data
                        // that the category lookups and GetFilter read next.
                        Facade.LoadPropertiesIfNull(Producto, _QueryHelper, x => x.Producto.CurvaTalles.Items[0].Talle, x => x.Producto.ValoresCategoria[0].Categoria
                            , x => x.SKUsEmpresa[0].Calidad
                            , x => x.SKUsEmpresa[0].SKU.Talle
                            , x => x.SKUsEmpresa[0].SKU.Valores[0].Categoria
                            , x => x.Producto.UnidadGestion);

                        var estucturasUG = CommonFacade.GetAllEstructurasDeUnidadGestion(IDsHelper.GetEntityID<UnidadGestion>(Producto.Producto.UnidadGestion), SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias);
                        // Only categories whose structure entry defines the SKU get a lookup; with
                        // none, the category area is hidden.
                        var cats = estucturasUG.Where(x => x.DefineSKU).Select(x => x.Categoria).ToList();
                        ItemCats.Visibility = cats.Any() ? Visibility.Visible : Visibility.Collapsed;
                        foreach (LayoutItem li in CategoriasItems.Children.OfType<LayoutItem>().ToList())
                        {
                            // Lookups from the previous product have their handler detached and
                            // are revalidated before removal, so they are checked without the
                            // empty-value rule.
                            var cmb = li.Content as LookUpEditExtended;
                            cmb.Validate -= cmb_Validate;
                            cmb.DoValidate();
                            CategoriasItems.Children.Remove(li);

                        }
                        var controlStyle = Application.Current.FindResource("CampoLookUpExtended") as Style;
                        foreach (CategoriaProducto cat in cats)
                        {
                            var item = new LayoutItem
                            {
                                Label = new TextBlock()
                                {
                                    Text = cat.Nombre,
                                    Width = 100,
                                    ToolTip = cat.Nombre
                                }
                            };

                            // Collects the distinct values of this category across all of the
                            // product's SKUs, so the lookup offers only values that some SKU
                            // actually has.
                            var valores = Producto.SKUsEmpresa.SelectMany(se => se.SKU.Valores, (se, val) => new { se, val })
                                .Where(a => a.val.IDCategoria == cat.ID ).Select(a => a.val).Distinct().ToList();
                            var cmb = new LookUpEditExtended
                            {
                                DisplayMember = "Valor",
                                ItemsSource = valores,
                                Tag = cat,
                                Style = controlStyle,
                                Width = 150
                            };

                            cmb.Columns = new LookUpColumnCollection
                            {
                                new GridColumn(){FieldName="Codigo",Header= EntitiesFields.Property_Codigo},
                                new GridColumn(){FieldName="Valor",Header= EntitiesFields.Property_Valor}
                            };
                            // Preselects the first value so every category has a selection and
                            // GetFilter can build a filter right away.
                            cmb.SelectedIndex = 0;
                            cmb.Validate += cmb_Validate;
                            item.Content = cmb;
                            CategoriasItems.Children.Add(item);
                        }
                        // The quality defaults to the first loaded one; First throws when no
                        // qualities exist, and the catch below reports it.
                        Calidad = Calidades.First();
                        RaisePropertyChanged(() => Calidad);
                        DoSearch(wait, IDsHelper.GetEntityID<Producto>(Producto.Producto));
                    }
                    RaisePropertyChanged(() => Producto);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex,this);
            }
        }

        private void cmb_Validate(object sender, ValidationEventArgs e)
        {
            // Null, empty or whitespace values raise a critical error naming the category stored
            // in the editor's Tag.
            if (e.Value == null || StringUtils.IsNullOrWhiteSpace(e.Value.ToString()))
            {
                var c = ((sender as LookUpEditExtended).Tag as CategoriaProducto);
                e.SetError(StringUtils.FormatString(Messages.Validation_Empty, c.Nombre), DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
            }
        }

        private object BtnEditProducto_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            return Facade.GetProductoEmpresaByCodigo(code, false, _QueryHelper);
        }

        private object BtnEditProducto_SearchButtonClick(WaitCursorHelper wait)
        {
            var data = SelectEntity<ProductoEmpresa>(wait);
            // The search result is a summary, so the full entity is reloaded by its ID.
            return data == null ? null : Facade.GetObjectByID<ProductoEmpresa>(data.ID, _QueryHelper);
        }

        private void GridData_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            try
            {
                // ListSourceRowIndex selects the level row (0 minimum, 1 reorder point, 2 maximum)
                // and the column Tag selects the branch.
                var stock= Data[e.ListSourceRowIndex];
                var suc = e.Column.Tag as Sucursal;
                if (e.IsGetData)
                {
                    e.Value= stock.Data[suc];
                }
                if (e.IsSetData)
                {
                    // Edited values are parsed as long; text that does not parse throws and is
                    // reported, leaving the dictionary unchanged.
                    stock.Data[suc] = long.Parse(e.Value.ToString());
                }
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
                using (var wait = WaitCursor())
                {
                    DoSearch(wait, IDsHelper.GetEntityID<Producto>(Producto.Producto));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex,this);
            }
        }

        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                GridControlHelper.SetModified(GridData, e, this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex,this);
            }
        }

        private void bImportData_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    // Import is blocked while any category lookup fails validation, since
                    // GetFilter would have no value for it.
                    if (ValidationService.GetHasValidationError(ValidationContainer))
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.ConfiguracionStocks_ValidationErrors, wait);
                        return;
                    }
                    var selection = SingletonEntitySelectionWindow<ProductoEmpresa, ProductoEmpresaSelection>.GetSingle(App, wait);
                    // Only products with the same management unit as the current one can be
                    // picked; their levels load into the grid but are saved for the current
                    // product.
                    selection.SetUnidadGestion(Producto.Producto.UnidadGestion);
                    if (selection.ShowPopup(ContainerWindow, wait))
                    {
                        var data = selection.SelectedItem as ProductoEmpresaSelectionData;
                        DoSearch(wait, new EntityID<Producto>(data.IDProducto));
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Row order here fixes the grid row order that GridData_CustomUnboundColumnData maps
        /// through row indexes.
        /// </summary>
        void ResetData()
        {
            Data = new List<SKUNivelStock>();
            Data.Add(new SKUNivelStock(SKUNivelStockType.StockMinimo, Sucursales));
            Data.Add(new SKUNivelStock(SKUNivelStockType.PuntoPedido, Sucursales));
            Data.Add(new SKUNivelStock(SKUNivelStockType.StockMaximo, Sucursales));

            RaisePropertyChanged(() => Data);
        }

        private void DoSearch(WaitCursorHelper wait, EntityID<Producto> producto)
        {
            // The group header shows the quality the levels are loaded for.
            GroupBoxGrid.Header = StringUtils.FormatString(Labels.ConfiguracionStocks_GridGroup, Calidad);
            GridControlHelper.HandleSearch(GridData, wait, waitCursor =>
            {
                // Grid and import are enabled first and disabled again in the else branch when no
                // SKU matches.
                GridData.IsEnabled = bImportData.IsEnabled = true;
                List<SKUEmpresaSelectionData> skus = null;
                var filter = GetFilter(producto);
                // A null filter means some category has no selection; skus then stays null and the
                // branch below reports that no SKU was found.
                if (filter != null)
                {
                    skus = Facade.GetSKUsEmpresaByFilter(filter, SKUFilterCalidadesHabilitadas, SKUFilterUnidadesGestionAll, false, false, null, false, null, _QueryHelper, false, false);
                    ResetData();
                }
                if (skus != null && skus.Any())
                {
                    // Only the first matching SKU is read; missing levels become 0 through
                    // GetValueOrDefault.
                    var sku = Facade.GetSKUEmpresaByID(skus.First().GetSelectionEntityID(), false, true, null, false);
                    var sucursales = sku.Sucursales.ToList();
                    foreach (var suc in sucursales)
                    {
                        // Branches are matched by ID rather than by reference; First throws if the
                        // SKU lists a branch outside the company's list.
                        var s = Data[0].Data.Keys.Where(x => x.ID == suc.Sucursal.ID).First();
                        Data.Where(x => x.Type == SKUNivelStockType.PuntoPedido).First().Data[s] = suc.PuntoPedido.GetValueOrDefault();
                        Data.Where(x => x.Type == SKUNivelStockType.StockMinimo).First().Data[s] = suc.StockMinimo.GetValueOrDefault();
                        Data.Where(x => x.Type == SKUNivelStockType.StockMaximo).First().Data[s] = suc.StockMaximo.GetValueOrDefault();
                    }

                }
                else
                {
                    MessageHandler.ShowInformationMessage(ContainerWindow, Labels.ConfiguracionStocks_NoSKU, wait);
                    GridData.IsEnabled = bImportData.IsEnabled = false;
                }
            });
            GridData.RefreshData();
        }

        private ProductoFilterParam GetFilter(EntityID<Producto> producto)
        {
            var filter = new ProductoFilterParam
            {
                IDProducto = producto.ID,
                Calidad = Calidad,
                UnidadGestion = Producto.Producto.UnidadGestion
            };

            foreach (LayoutItem li in CategoriasItems.Children.OfType<LayoutItem>())
            {
                // Each category lookup adds its selected value to the filter; one empty lookup
                // makes the whole result null.
                var entity = (li.Content as LookUpEditExtended).SelectedItem as ValorCategoria;
                if (entity == null)
                    return null;
                filter.Filters.Add(entity);
            }

            return filter;
        }
    }
}
