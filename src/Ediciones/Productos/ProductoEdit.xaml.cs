/*
 * Code-behind for the product edit form. It changes a product's internal code and management unit,
 * and switches between a single code box and a two-part prefix/number code. It checks a tab's
 * validation before the user may leave it, loads images and per-web category rows when their tabs
 * are first shown, and saves with optional follow-up windows. Handlers share the entity Actual and
 * the query helper: after a server-side code or unit change, the helper is disposed and recreated
 * before Actual is re-read, then RaiseActualChanged refreshes the form. The web-category grid
 * writes each row back to the server when that row is validated.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using BeldeVik;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace BeldeVik.Ediciones.Productos
{
    /// <summary>
    /// Interaction logic for ProductoEdit.xaml
    /// </summary>
    public partial class ProductoEdit : EntityEditForm<IPoint.Entities.Producto>, INotifyPropertyChanged
    {
        /// <summary>
        /// When a company is selected in the session, the notification carries that company's entry
        /// from ProductosEmpresa instead of the whole product. That entry is the first one whose
        /// IDEmpresa matches, or null when none does. With no company selected, Actual itself is
        /// passed on.
        /// </summary>
        protected override void OnNotify(object obj, bool isCreation, bool isRemoval, WaitCursorHelper wait)
        {
            if (App.SessionManager.Empresa != null)
                base.OnNotify(Actual.ProductosEmpresa.Where(x => x.IDEmpresa == App.SessionManager.Empresa.ID).FirstOrDefault(), isCreation, isRemoval, wait);
            else
                base.OnNotify(Actual, isCreation, isRemoval, wait);
        }

        private void ModificarCodigoInterno_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing happens unless the user confirms. The popup then asks for the new code
                // using the same mask type and mask as TxtCodigoInterno, so the typed value
                // follows the same format as the normal code box.
                if (MessageHandler.ShowConfirmationMessage(ContainerWindow, Properties.Labels.ProductoEdito_ConfirmacionCambioCodigoInterno))
                {
                    MessageInputPopup popup = new MessageInputPopup(StringUtils.FormatString(Properties.Labels.ProductoEdit_CambioCodigoInternoTitle, Actual.CodigoInterno), null, true, true);
                    popup.AddTextField(Properties.Labels.NuevoCodigo, null, true, (MaskType?)TxtCodigoInterno.MaskType, TxtCodigoInterno.Mask);
                    var result = popup.ShowWindowDialog();
                    // ShowWindowDialog returns a nullable bool, and only an explicit true
                    // continues, so cancelling or closing the popup ends the handler here.
                    if (result == true)
                    {
                        string newCode = popup.GetFieldValue(Properties.Labels.NuevoCodigo).ToStringOrEmpty();
                        // Blank or whitespace-only input is dropped without any server call or
                        // message.
                        if (!newCode.IsNullOrWhiteSpace())
                        {
                            using (var wait = WaitCursor())
                            {
                                // After the server renames the code, the query helper is replaced
                                // with a fresh one before RetriveActual. RaiseActualChanged then
                                // pushes the reloaded entity to the form under the same wait
                                // cursor.
                                Facade.CambiarCodigoInternoProducto(Actual.GetEntityID(), newCode);
                                _QueryHelper.Dispose();
                                _QueryHelper = new IPoint.Common.BL.Utils.QueryHelper();
                                RetriveActual();
                                RaiseActualChanged(wait);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ModificarUnidadGestion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MessageHandler.ShowConfirmationMessage(ContainerWindow, Properties.Labels.ProductoEdit_ConfirmacionCambioUnidadGestion))
                {
                    using (var wait = WaitCursor())
                    {
                        // SelectUnidadGestion runs inside the wait cursor, and a null result means
                        // no unit was picked, so nothing changes.
                        var newUG = SelectUnidadGestion(wait);
                        if (newUG != null)
                        {
                            // An unsaved product changes only in memory. The unit is assigned, the
                            // code boxes are rebuilt for it, ValoresProducto is emptied and the
                            // categories are reloaded for the new unit.
                            if (Actual.IsNewEntity())
                            {
                                Actual.UnidadGestion = newUG;
                                CodProdAutomaticoSwitch(newUG);
                                ValoresProducto.Clear();
                                LoadCategorias();
                            }
                            else
                            {
                                // A saved product is changed on the server and then reloaded
                                // through a fresh query helper, in the same order as the code
                                // change above.
                                Facade.CambiarUGProducto(Actual.GetEntityID(), newUG.GetEntityID());
                                _QueryHelper.Dispose();
                                _QueryHelper = new IPoint.Common.BL.Utils.QueryHelper();
                                RetriveActual();
                            }
                            // Both branches end by notifying the form, so the new or reloaded
                            // Actual is shown either way.
                            RaiseActualChanged(wait);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Chooses the layout of the product code. When the unit generates codes automatically, the
        /// editable prefix box and the read-only number box are shown; otherwise the single
        /// TxtCodigoInterno box is shown. Validation rules are switched on and off together with
        /// visibility, so hidden boxes are not validated.
        /// </summary>
        private void CodProdAutomaticoSwitch(IPoint.Entities.UnidadGestion unidad)
        {
            TxtCodigoEditable.Visibility = unidad.CodigoProducoAutomatico ? Visibility.Visible : Visibility.Collapsed;
            TxtCodigoEditable.SetValidationRulesActive(unidad.CodigoProducoAutomatico);

            TxtCodigoNoEditable.Visibility = unidad.CodigoProducoAutomatico ? Visibility.Visible : Visibility.Collapsed;
            TxtCodigoNoEditable.SetValidationRulesActive(unidad.CodigoProducoAutomatico);

            if (!Actual.IsNewEntity())
            {
                // A saved product's stored code is read as prefix-number; for example "ABC-0042"
                // splits into "ABC" for the prefix box and "0042" for the number box.
                var partes = Actual.CodigoInterno.Split('-');
                // Any other shape, such as "ABC" or "A-B-C", falls back to the single box holding
                // the whole code. The automatic flag on Actual's unit is then set to false, and
                // the method returns before the numbering step.
                if (partes.Length != 2)
                {
                    TxtCodigoEditable.Visibility = Visibility.Collapsed;
                    TxtCodigoEditable.SetValidationRulesActive(false);

                    TxtCodigoNoEditable.Visibility = Visibility.Collapsed;
                    TxtCodigoNoEditable.SetValidationRulesActive(false);

                    TxtCodigoInterno.Visibility = Visibility.Visible;
                    TxtCodigoInterno.SetValidationRulesActive(true);
                    TxtCodigoInterno.Text = Actual.CodigoInterno;

                    Actual.UnidadGestion.CodigoProducoAutomatico = false;
                    return;
                }
                TxtCodigoEditable.Text = partes[0];
                TxtCodigoNoEditable.Text = partes[1];
            }

            if (unidad.CodigoProducoAutomatico && Actual.IsNewEntity())
            {
                // Only new products in automatic mode ask the server for the next number, based on
                // the prefix currently typed in TxtCodigoEditable.
                string nextnumber = Facade.GetNextNumeroProducto(TxtCodigoEditable.Text);
                TxtCodigoNoEditable.Text = nextnumber.ToString();

                // Seteo max. longitud disponible
                var sizeMax = Actual.UnidadGestion.LargoMaxCodProd - nextnumber.Length - 1;
                // The hint shows how long the prefix may be. For example, LargoMaxCodProd 12 with
                // next number "00042" (5 characters) gives 12 - 5 - 1 = 6, the 1 leaving room for
                // the dash between prefix and number.
                TxtCodigoEditable.NullText = $"(Max {sizeMax} caracteres)";
            }

            // The single code box ends up shown and validated exactly when the unit is not
            // automatic.
            TxtCodigoInterno.Visibility = unidad.CodigoProducoAutomatico ? Visibility.Collapsed : Visibility.Visible;
            TxtCodigoInterno.SetValidationRulesActive(!unidad.CodigoProducoAutomatico);
        }



        /// <summary>
        /// Runs before a tab switch and checks the validation container of the tab being left. Only
        /// the basic-data and company-configuration tabs are checked; leaving any other tab, or
        /// having no previous tab, never blocks the switch.
        /// </summary>
        private void DXTabControl_SelectionChanging(object sender, DevExpress.Xpf.Core.TabControlSelectionChangingEventArgs e)
        {
            try
            {
                isLoading = true;
                var tab1 = e.OldSelectedItem as DevExpress.Xpf.Core.DXTabItem;
                var tab2 = e.NewSelectedItem as DevExpress.Xpf.Core.DXTabItem;
                using (var wait = WaitCursor())
                {
                    bool hasErrors = false;
                    if (tab1 != null)
                    {
                        switch (tab1.Name)
                        {
                            case nameof(TabDatosBasicos):
                                hasErrors = ValidationService.GetHasValidationError(this.DatosBasicosValidationContainer);
                                var g = ValidationService.GetValidationErrors(this.DatosBasicosValidationContainer);
                                break;

                            case nameof(TabConfiguracionEmpresa):
                                hasErrors = ValidationService.GetHasValidationError(this.ConfiguracionEmpersaValidationContainer);
                                break;
                        }
                    }

                    // On errors the switch is cancelled, the old tab is selected again, and the
                    // message is shown with the current wait cursor passed along.
                    if (hasErrors)
                    {
                        e.Cancel = true;
                        Tabs.SelectedItem = tab1;
                        MessageHandler.ShowInformationMessage(ContainerWindow, IPoint.Commons.Properties.Messages.Validation_HasHerrors2, wait);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                // isLoading is reset here even when an exception was caught and handled above.
                isLoading = false;
            }
        }

        /// <summary>
        /// Polls every 100 ms while the product has a main-image ID but the image itself is not yet
        /// loaded. It stops early once the query helper reports it is closing, and returns at once
        /// when there is no main-image ID or the image is already present.
        /// </summary>
        async Task WiatForImagenPrincipalCargada()
        {
            while (Actual.IDImagenPrincipal.HasValue && Actual.ImagenPrincipal == null && !_QueryHelper.isClosing)
            {
                await Task.Delay(100);
            }
        }

        /// <summary>
        /// The using block and try/finally span the awaits, so isLoading stays true and the wait
        /// cursor stays open until the tab's data has finished loading.
        /// </summary>
        private async void DXTabControl_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
        {
            try
            {
                isLoading = true;
                using (var wait = WaitCursor())
                {
                    var item = Tabs.SelectedItem as DevExpress.Xpf.Core.DXTabItem;
                    if (item != null)
                    {
                        if (item == TabImagenes)
                        {
                            // Keeps the colour tile selected before the list is rebuilt. colores
                            // is the distinct set of category values used across all of the
                            // product's SKUs.
                            ValorCategoria catVariante = tileColores.SelectedItem as ValorCategoria;
                            colores = Actual.SKUs.SelectMany(s => s.Valores, (s, v) => v).Distinct().ToList();

                            if (!Actual.IsNewEntity())
                            {
                                // Images are fetched only for a saved product with an empty image
                                // list. The handler first waits for the main image, then loads
                                // images at the converter's height and width on a worker thread,
                                // attaches them to the parent and raises EstanTodasEnviadas.
                                if (!Actual.Imagenes.Any())
                                {
                                    await WiatForImagenPrincipalCargada();
                                    await Task.Run(() =>
                                    {
                                        var imagenes = Facade.GetProductoImagenes(Actual.GetEntityID(), BinaryImageConverter.imageHeight, BinaryImageConverter.imageWidth)
                                                             .ToList();
                                        Actual.Imagenes = imagenes;
                                        Actual.Imagenes.PopulateParent(null);
                                        Actual.Imagenes.InvokePropertyChanged(nameof(Actual.EstanTodasEnviadas), new PropertyChangedEventArgs(nameof(Actual.EstanTodasEnviadas)));
                                    });
                                }
                            }

                            List<BitmapImage> imagenes2 = new List<BitmapImage>();
                            allImagenes = new List<ImageProducto>();

                            // Builds the display list in NroImagen order, skipping entries without
                            // image bytes. Each item is flagged as main when its ID equals
                            // IDImagenPrincipal.
                            foreach (var imagen in Actual.Imagenes.OrderBy(x => x.NroImagen))
                            {
                                if (imagen.Imagen != null)
                                {
                                    BitmapImage img = new BinaryImageConverter().Convert(imagen.Imagen, null, null, null) as BitmapImage;

                                    allImagenes.Add(new ImageProducto
                                    {
                                        IdImagen = imagen.IDImagen,
                                        Imagen = img,
                                        Orden = imagen.NroImagen,
                                        CategoriaVariante = imagen.CategoriaVariante,
                                        esPrincipal = Actual.IDImagenPrincipal == imagen.IDImagen
                                    });
                                }
                            }

                            tileColores.ItemsSource = colores;
                            // The colour tiles and the see-all-images button are shown only when
                            // at least one variant value exists.
                            tileColores.Visibility = colores.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                            ButtonVerTodasImagenes.Visibility = colores.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

                            if (tileColores.SelectedItem == null && tileColores.Items.Count > 0)
                            {
                                tileColores.SelectedItem = 1;
                                catVariante = tileColores.SelectedItem as ValorCategoria;
                            }
                            // With a variant selected, only images whose CategoriaVariante ID
                            // matches it are listed, and images with no variant drop out. With no
                            // variant selected, every image is listed.
                            layoutImages.ItemsSource = catVariante != null ? allImagenes.Where(x => x.CategoriaVariante?.ID == catVariante.ID).ToList() : allImagenes;
                        }
                        else if (item == TabCategoriasWeb)
                        {
                            // Web categories are loaded once per form and only for saved products;
                            // later visits reuse CategoriasWeb. LoadComboBox runs before
                            // SetNombresCategoriasColumnas because the latter reads the Web that
                            // LoadComboBox selects.
                            if (!Actual.IsNewEntity() && CategoriasWeb == null)
                            {
                                CategoriasWeb = Facade.GetCategoriasProductosWeb(Actual.CodigoInterno, null);
                                GridData.ItemsSource = CategoriasWeb;
                                GridData.RefreshData();
                                LoadComboBox();
                                SetNombresCategoriasColumnas();
                                (GridData.View as DevExpress.Xpf.Grid.TableView).BestFitColumns();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                isLoading = false;
            }
        }

        /// <summary>
        /// Validating a row of the web-category grid also saves it. The focused row's product code
        /// must be non-blank and must resolve to a product; otherwise the row is marked invalid
        /// with a message and nothing is saved.
        /// </summary>
        private void TableView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            DataRowView rowView = GridData.GetFocusedRow() as DataRowView;
            string codigoProducto = rowView.Row["Codigo_Interno"].ToString();

            if (codigoProducto.IsNullOrWhiteSpace())
            {
                e.IsValid = false;
                e.SetError("Ingrese el Código de Producto");
                return;
            }

            Producto producto = Facade.GetProductoByCodigo(codigoProducto);
            if (producto == null)
            {
                e.IsValid = false;
                e.SetError(StringUtils.FormatString("No se encontró el Producto {0}", codigoProducto));
                return;
            }

            string idProducto = producto.IDProducto.ToString();
            string webName = rowView.Row["WEB"].ToString();
            // A DBNull HABILITADO counts as enabled. Null priorities and safety stock become 0,
            // while a null name or e-commerce code stays null. Attribute columns go through
            // ToString, so DBNull becomes an empty string.
            bool habilitado = rowView.Row["HABILITADO"] == DBNull.Value || (bool)rowView.Row["HABILITADO"];
            string nombreProducto = rowView.Row["NOMBRE_PRODUCTO"] == DBNull.Value ? null : (string)rowView.Row["NOMBRE_PRODUCTO"];
            int prioridadHome = rowView.Row["Prioridad_HOME"] == DBNull.Value ? 0 : (int)rowView.Row["Prioridad_HOME"];
            int prioridadCategoria = rowView.Row["Prioridad_CATEGORIA"] == DBNull.Value ? 0 : (int)rowView.Row["Prioridad_CATEGORIA"];
            int stockSeguridad = rowView.Row["Stock_Seguridad"] == DBNull.Value ? 0 : (int)rowView.Row["Stock_Seguridad"];
            string codeEcommerce = rowView.Row["CodeECommerce"] == DBNull.Value ? null : (string)rowView.Row["CodeECommerce"];
            string atributo1 = rowView.Row["VAL_CAT_1"].ToString();
            string atributo2 = rowView.Row["VAL_CAT_2"].ToString();
            string atributo3 = rowView.Row["VAL_CAT_3"].ToString();
            string atributo4 = rowView.Row["VAL_CAT_4"].ToString();
            string atributo5 = rowView.Row["VAL_CAT_5"].ToString();
            string atributo6 = rowView.Row["VAL_CAT_6"].ToString();
            string atributo7 = rowView.Row["VAL_CAT_7"].ToString();
            string atributo8 = rowView.Row["VAL_CAT_8"].ToString();
            string atributo9 = rowView.Row["VAL_CAT_9"].ToString();
            string atributo10 = rowView.Row["VAL_CAT_10"].ToString();

            // The row is saved under the product's ID as a string and the web name, together with
            // all ten attribute values.
            Facade.SaveCategoriasProductosWeb(idProducto, webName, habilitado, nombreProducto, prioridadHome, prioridadCategoria
                                              , stockSeguridad, codeEcommerce, atributo1
                                              , atributo2, atributo3, atributo4
                                              , atributo5, atributo6, atributo7
                                              , atributo8, atributo9, atributo10);
        }

        /// <summary>
        /// Fits the ten attribute columns to the current web's categories. Every column is made
        /// visible first; then the categories, sorted by Item1, map in order onto Atributo_1,
        /// Atributo_2 and so on. For example, categories named "Color", "" and "Talle" give
        /// Atributo_1 the header Color, hide Atributo_2 and give Atributo_3 the header Talle.
        /// </summary>
        private void SetNombresCategoriasColumnas()
        {
            try
            {
                // With no web selected the columns are left exactly as they are.
                if (this.Web == null)
                    return;

                foreach (DevExpress.Xpf.Grid.GridColumn column in this.GridData.Columns)
                {
                    column.Visible = true;
                }

                var categorias = Facade.GetCategoriasWeb(Web.Nombre).OrderBy(x => x.Item1).ToList();

                for (int i = 1; i <= categorias.Count(); i++)
                {
                    var column = GridData.Columns.Where(x => x.Name.Equals(StringUtils.FormatString("Atributo_{0}", i))).FirstOrDefault();
                    if (categorias[i - 1].Item2.IsNullOrWhiteSpace())
                        column.Visible = false;
                    else
                        column.Header = categorias[i - 1].Item2;
                }

                // Columns past the category count, up to ten, are hidden; with three categories,
                // Atributo_4 through Atributo_10 are hidden.
                for (int i = categorias.Count() + 1; i <= 10; i++)
                {
                    var column = GridData.Columns.Where(x => x.Name.Equals(StringUtils.FormatString("Atributo_{0}", i))).FirstOrDefault();
                    column.Visible = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Fills the web selector and the ten category value lists. Webs is rebuilt on every call,
        /// while the list of web names from the server is cached in WebsCategorias after the first
        /// call.
        /// </summary>
        public void LoadComboBox()
        {
            var selectedWeb = this.Web;

            Webs = new List<Web>();

            if (WebsCategorias == null)
                WebsCategorias = Facade.GetWebsFromCategoriasWeb();

            // With no webs the categories tab is disabled, and the value lists and selection are
            // left untouched.
            if (WebsCategorias.Count == 0)
            {
                TabCategoriasWeb.IsEnabled = false;
                return;
            }

            foreach (string webName in WebsCategorias)
            {
                Webs.Add(new Web { Nombre = webName.ToString() });
            }

            // The first web becomes the current one. Any previously selected web is matched again
            // by name on the combo box at the end.
            this.Web = Webs.First();
            ListWebs = WebsCategorias;
            VAL_CAT1 = Facade.GetValoresCategoriaWeb(1);
            VAL_CAT2 = Facade.GetValoresCategoriaWeb(2);
            VAL_CAT3 = Facade.GetValoresCategoriaWeb(3);
            VAL_CAT4 = Facade.GetValoresCategoriaWeb(4);
            VAL_CAT5 = Facade.GetValoresCategoriaWeb(5);
            VAL_CAT6 = Facade.GetValoresCategoriaWeb(6);
            VAL_CAT7 = Facade.GetValoresCategoriaWeb(7);
            VAL_CAT8 = Facade.GetValoresCategoriaWeb(8);
            VAL_CAT9 = Facade.GetValoresCategoriaWeb(9);
            VAL_CAT10 = Facade.GetValoresCategoriaWeb(10);

            // Notifications are raised only after all assignments, so bindings read the completed
            // lists.
            this.RaisePropertyChanged(x => x.ListWebs);
            this.RaisePropertyChanged(x => x.Webs);

            this.RaisePropertyChanged(x => x.VAL_CAT1);
            this.RaisePropertyChanged(x => x.VAL_CAT2);
            this.RaisePropertyChanged(x => x.VAL_CAT3);
            this.RaisePropertyChanged(x => x.VAL_CAT4);
            this.RaisePropertyChanged(x => x.VAL_CAT5);
            this.RaisePropertyChanged(x => x.VAL_CAT6);
            this.RaisePropertyChanged(x => x.VAL_CAT7);
            this.RaisePropertyChanged(x => x.VAL_CAT8);
            this.RaisePropertyChanged(x => x.VAL_CAT9);
            this.RaisePropertyChanged(x => x.VAL_CAT10);

            if (selectedWeb != null && Webs != null)
                this.CmbInterfaz.SelectedItem = Webs.Where(x => x.Nombre.Equals(selectedWeb.Nombre)).ToList().FirstOrDefault();
        }

        /// <summary>
        /// Saves first. Then, if "new after save" is checked, it opens a prefilled copy. Then, when
        /// a company-level product entry exists, it closes any open SKU configuration document and
        /// opens a new one for that entry.
        /// </summary>
        private void SaveAndConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    base.Save(false, wait);
                    if (ChkNuevoAfterSave.IsChecked == true)
                    {
                        CreateCopyProductoWindow(wait);
                    }
                    if (ActualEmpresa != null)
                    {
                        // The main window is cast to Principal2 to find and close an already open
                        // SKU configuration document before a new one is attached.
                        Principal2 d = Application.Current.MainWindow as Principal2;
                        var config = d.DocumentOpened(d.SubMenu_MantConfigSKU, wait);
                        if (config != null)
                            d.CloseOpenDocument(config, wait);
                        var casoUso = new ConfiguracionSKUEmpresa(new BeldeVikApp(new CasoUsoID(d.SubMenu_MantConfigSKU)));
                        casoUso.SetProducto(ActualEmpresa.GetEntityID());
                        App.Attach(casoUso, ContainerWindow, wait);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Builds a new edit form prefilled from the current product. It gets this form's
        /// ValoresProducto and a new item of the same unit, and copies classification, season,
        /// size, lot, unit and stock settings. The internal code and images are not among the
        /// copied fields. Its checkbox stays checked, so saving the copy can open another copy.
        /// </summary>
        private void CreateCopyProductoWindow(WaitCursorHelper wait)
        {
            ProductoEdit f = new ProductoEdit(App);
            f.ChkNuevoAfterSave.IsChecked = true;
            f.ValoresProducto = ValoresProducto;
            Producto copy = f.NewItem(Actual.IDUnidadGestion);
            copy.ValoresCategoria = Actual.ValoresCategoria;
            copy.IDTipoProducto = Actual.IDTipoProducto;
            copy.CambiarDescripcion = Actual.CambiarDescripcion;
            copy.CambiarPrecio = Actual.CambiarPrecio;
            copy.Temporalidad = Actual.Temporalidad;
            copy.TemporadaANivelProducto = Actual.TemporadaANivelProducto;
            copy.IDTemporada = Actual.IDTemporada;
            copy.RequiereTalle = Actual.RequiereTalle;
            copy.IDTalleria = Actual.IDTalleria;
            copy.UsaLote = Actual.UsaLote;
            copy.IDUnidadMedida = Actual.IDUnidadMedida;
            copy.IDUnidadStockDefecto = Actual.IDUnidadStockDefecto;
            copy.IDUnidadVtaDefecto = Actual.IDUnidadVtaDefecto;
            copy.StockANivelProducto = Actual.StockANivelProducto;
            f.Actual = copy;
            App.Attach(f, ContainerWindow, wait);
        }
    }
}
