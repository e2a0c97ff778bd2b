/*
 * Handles the product editor's events for the active flag, category combos, unit of measure, main
 * image and size requirement, and copies form state back into the product entity. Category values
 * picked in the combos are kept in ValoresProducto, a working list keyed by IDCategoria. Parent
 * combos clear and refill their child combos, leaf combos swap the entry for their category, and
 * SetValoresCategoria later reconciles Actual.ValoresCategoria against that list. Several handlers
 * share the isLoading flag, together with IsSettingActual, to skip work during programmatic
 * changes. Most handlers run under a wait cursor and pass exceptions to ExceptionHandler.
 */
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Configuracion;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using BeldeVik.Mantenimientos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;

namespace BeldeVik.Ediciones.Productos
{
    /// <summary>
    /// Interaction logic for ProductoEdit.xaml
    /// </summary>
    public partial class ProductoEdit : EntityEditForm<Producto>
    {
        #region EventHandlers
        /// <summary>
        /// Stops a saved product from being unchecked while stock exists. New entities skip the
        /// check. A stock row counts when its AreAllZero() returns false.
        /// </summary>
        private void CheckEdit_UnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Actual.IsNewEntity())
                    return;

                // An indeterminate (null) IsChecked is ignored, so only an explicit false triggers
                // the stock query.
                if ((sender as CheckEdit).IsChecked.HasValue && !(sender as CheckEdit).IsChecked.Value)
                {
                    using (var waitCursor = this.WaitCursor())
                    {
                        bool hasStockPositivo = Facade.GetConsultaStockProducto(ActualEmpresa.ID, true, null, null)
                                                      .Any(x => !x.AreAllZero());

                        if (hasStockPositivo)
                        {
                            IPoint.Commons.Utils.MessageHandler.ShowErrorMessage(ContainerWindow, IPoint.Commons.Properties.Messages.CannotSetInactiveProductWithStock, waitCursor);
                            // Sets Activo back to true and raises the change so the bound check
                            // box shows checked again. Handled stops the unchecked event from
                            // routing further.
                            ActualEmpresa.Activo = true;
                            e.Handled = true;
                            this.RaisePropertyChanged(x => x.ActualEmpresa.Activo);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        /// <summary>
        /// For each child combo in the sender's tag, captures the child's current value, clears its
        /// selection, and drops that value from ValoresProducto by its IDCategoria. It then refills
        /// the child. With a parent value V selected, the child gets only the V.ValoresHijos whose
        /// IDCategoria equals the child's category ID. With no parent value, it gets every value of
        /// its category.
        /// </summary>
        private void cmbCategoriaPadre_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                var combo = (LookUpEditExtended)sender;
                var combosHijas = ((ComboCategoriaTag)combo.Tag).CombosCategoriasHijas;
                foreach (var comboHija in combosHijas)
                {
                    var categoriaHija = ((ComboCategoriaTag)comboHija.Tag).Categoria;
                    var valorSelected = combo.SelectedItem as ValorCategoria;
                    var selectedHija = comboHija.SelectedItem as ValorCategoria;
                    // selectedHija is read before this line because clearing the index loses the
                    // previous selection.
                    comboHija.SelectedIndex = -1;
                    if (selectedHija != null)
                    {
                        var valorAQuitar = ValoresProducto.Where(x => x.IDCategoria == selectedHija.IDCategoria).FirstOrDefault();
                        if (valorAQuitar != null)
                            ValoresProducto.Remove(valorAQuitar);
                    }
                    if (valorSelected != null)
                        comboHija.ItemsSource = valorSelected.ValoresHijos.Where(x => x.IDCategoria == categoriaHija.ID).ToList();
                    else
                        comboHija.ItemsSource = categoriaHija.Valores.ToList();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        /// <summary>
        /// Keeps the working list in step with a leaf combo. A selected value replaces the first
        /// entry of the same category. An empty selection removes every entry whose IDCategoria
        /// equals the tag category's IDCategoriaProducto.
        /// </summary>
        private void cmbCat_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                var combo = (LookUpEditExtended)sender;
                var selectedValorCategoria = (ValorCategoria)combo.SelectedItem;
                if (selectedValorCategoria != null)
                {
                    var valorTarget = ValoresProducto.Where(x => x.IDCategoria == selectedValorCategoria.IDCategoria).FirstOrDefault();
                    // This is a reference comparison, so reselecting the same instance leaves the
                    // list untouched.
                    if (valorTarget != selectedValorCategoria)
                    {
                        if (valorTarget != null)
                            ValoresProducto.Remove(valorTarget);
                        ValoresProducto.Add(selectedValorCategoria);
                    }
                }
                else
                {
                    ComboCategoriaTag estructuraUG = (ComboCategoriaTag)combo.Tag;
                    ValoresProducto.RemoveAll(x => x.IDCategoria == estructuraUG.Categoria.IDCategoriaProducto);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        /// <summary>
        /// Reads cmbUnidadMedida.SelectedItem rather than sender, so it also works when called with
        /// null arguments. A null selection returns without changing the entity.
        /// </summary>
        private void CmbUnidadMedida_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitcursor = this.WaitCursor())
                {
                    var unidad = (Unidad)cmbUnidadMedida.SelectedItem;
                    if (unidad == null)
                        return;
                    Actual.UnidadMedida = unidad;
                    // The stock and sale default units are filled only while still null, so a
                    // choice the user already made survives a change of base unit.
                    if (Actual.UnidadStockDefecto == null)
                        Actual.UnidadStockDefecto = unidad;
                    if (Actual.UnidadVtaDefecto == null)
                        Actual.UnidadVtaDefecto = unidad;
                    this.RaiseActualChanged(waitcursor);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void GridImagen_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // An IDImagenPrincipal with no ImagenPrincipal object means the image is still
                // loading, so the picker is not opened yet.
                if (Actual != null && Actual.IDImagenPrincipal.HasValue && Actual.ImagenPrincipal == null)
                {
                    IPoint.Commons.Utils.MessageHandler.ShowInformationMessage(ContainerWindow, "Aguarde un instante mientras se finaliza la carga de la imagen principal.");
                    return;
                }

                using (var waitCursor = this.WaitCursor())
                {
                    // Opens the image maintenance popup on the main-product image category. On
                    // accept, it loads the chosen Imagen by ID, assigns it, and marks ImgImagen
                    // modified so the change counts as an edit.
                    var mto = new MtoImagenes(this.App, true, CategoriaImagen.ProductosPrincipales, this._QueryHelper, 1);
                    if (mto.ShowPopup(ContainerWindow, waitCursor))
                    {
                        var imagen = this.Facade.GetEmptyObjectByID<Imagen>(mto.SelectedItem.ID, this._QueryHelper);
                        Actual.ImagenPrincipal = imagen;
                        this.RaiseActualChanged(waitCursor);
                        this.SetModified(ImgImagen);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void chkRequiereTalle_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitCursor = this.WaitCursor())
                {
                    // Changes made while isLoading or IsSettingActual is set are programmatic, so
                    // they are ignored. isLoading stays set until the finally block so that
                    // RaiseActualChanged below cannot re-enter this handler.
                    if (!this.isLoading && !IsSettingActual)
                    {
                        try
                        {
                            this.isLoading = true;
                            // Once SKUs exist, the size requirement cannot change. The flag
                            // reverts to originalRequiereTalle and the change is raised so the
                            // check box redraws.
                            if (Actual.SKUs.Any())
                            {
                                IPoint.Commons.Utils.MessageHandler.ShowInformationMessage(ContainerWindow, Labels.ProductoEdit_ChangeRequeireTalleWithSKUs, waitCursor);
                                Actual.RequiereTalle = originalRequiereTalle;
                                this.RaisePropertyChanged(x => x.Actual);
                                return;
                            }

                            // Establecer si usa Talle o no al SKU
                            btnEditTalleria.Required = chkRequiereTalle.IsChecked.Value;
                            // Unchecking also clears ActualTalleria, so SetTemporadaAndTalleria
                            // later writes a null IDTalleria.
                            if (!chkRequiereTalle.IsChecked.Value)
                            {
                                this.ActualTalleria = null;
                                TabCurvaTalles.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                TabCurvaTalles.Visibility = Visibility.Visible;
                            }
                            this.RaiseActualChanged(waitCursor);
                        }
                        finally
                        {
                            this.isLoading = false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void EditImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reuses the grid handler, which never reads its event args, so passing null is
                // enough.
                this.GridImagen_MouseLeftButtonUp(sender, null);
            }
            catch (Exception exc)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(exc, this);
            }
        }

        /// <summary>
        /// If there is no image, the handler returns early. isLoading is set while the change is
        /// raised so that handlers checking it skip their work. The outer finally resets it on
        /// every path, including that early return and any exception.
        /// </summary>
        private void RemoveImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    using (var waitcursor = this.WaitCursor())
                    {
                        if (Actual.ImagenPrincipal == null)
                            return;
                        this.isLoading = true;
                        Actual.ImagenPrincipal = null;
                        this.RaiseActualChanged(waitcursor);
                    }
                }
                catch (Exception exc)
                {
                    IPoint.Commons.Utils.ExceptionHandler.HandleException(exc, this);
                }
            }
            finally
            {
                this.isLoading = false;
            }
        }

        /// <summary>
        /// After the categories maintenance popup is accepted, rebinds every category combo to its
        /// structure's ValoresRealesHeredados. Each child of contentCategorias is cast to
        /// StackPanel with its combo at index 1; any other layout throws inside the try.
        /// </summary>
        private void EditCategorias_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitcursor = this.WaitCursor())
                {
                    EstructuraUnidadGestion estructura = ((sender as Hyperlink).Tag as EstructuraUnidadGestion);
                    var mto = new MtoCategorias(App);
                    if (mto.ShowPopup(ContainerWindow, waitcursor))
                    {
                        foreach (StackPanel stack in contentCategorias.Children)
                        {
                            var combo = (LookUpEditExtended)stack.Children[1];
                            combo.ItemsSource = ((ComboCategoriaTag)combo.Tag).Estructura.ValoresRealesHeredados;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        /// <summary>
        /// Adds a new value to the category in the button's tag. For a child category, a value of
        /// the parent category must already be in ValoresProducto; otherwise the user is told to
        /// pick one and the method returns.
        /// </summary>
        private void bEditCategorias_Click(object sender, RoutedEventArgs e)
        {
            var btn = e.Source as Button;
            if (btn == null) return;
            var tag = btn.Tag as ComboCategoriaTag;

            ValorCategoria valorPadre = null;

            MessageInputPopup popupLabel = new MessageInputPopup(StringUtils.FormatString("Agregar valor de {0}", tag.Categoria.Nombre));
            if (tag.Categoria.CategoriaPadre != null)
            {
                valorPadre = ValoresProducto.Where(x => x.IDCategoria == tag.Categoria.CategoriaPadre.ID).FirstOrDefault();
                if (valorPadre == null)
                {
                    IPoint.Commons.Utils.MessageHandler.ShowInformationMessage(ContainerWindow, StringUtils.FormatString("Debe seleccionar un valor de la categoría padre: {0}", tag.Categoria.CategoriaPadre.Nombre));
                    return;
                }
                popupLabel.AddLabel("Categoría Padre", "", valorPadre.Valor);
            }
            popupLabel.AddTextField("Codigo", "");
            popupLabel.AddTextField("Valor", "");
            
            if (popupLabel.ShowWindowDialog() == true)
            {
                var codigo = popupLabel.GetFieldValue("Codigo") as string;
                var value = popupLabel.GetFieldValue("Valor") as string;
                using (var waitCursor = new WaitCursorHelper(this))
                {
                    // The new value is created through Facade, linked to the parent value when
                    // there is one, and added to the category's Valores so later refills include
                    // it.
                    var val = Facade.AddValorToCategoria(tag.Categoria.GetEntityID(), codigo, value, valorPadre == null ? null : valorPadre.GetEntityID());
                    tag.Categoria.Valores.Add(val);
                    val.ValorPadre = valorPadre;

                    // First() throws unless some combo in combosCategorias carries this same tag
                    // instance. The cast expects ItemsSource to be a List<ValorCategoria>, as the
                    // ToList calls in the parent handler produce.
                    var cmbWhereAddVal = combosCategorias.Where(x => x.Tag == tag).First();
                    var source = cmbWhereAddVal.ItemsSource as List<ValorCategoria>;
                    source.Add(val);
                    // Assigning the same list reference would not be a change, so the source is
                    // nulled first to make the combo re-read the list that now holds the new
                    // value.
                    cmbWhereAddVal.ItemsSource = null;
                    cmbWhereAddVal.ItemsSource = source;

                    cmbWhereAddVal.UpdateLayout();

                    // The new value is selected so the user sees it immediately. UpdateLayout
                    // above runs first so the combo has processed the new source.
                    cmbWhereAddVal.SelectedItem = val;
                }
            }
        }
        #endregion

        #region DeferedLoad para Filtros
        /// <summary>
        /// Public lookup lists and leaf combos kept as properties. Nothing in these handlers reads
        /// them.
        /// </summary>
        public List<TipoProducto> TipoProductoLookup { get; set; }
        public List<Temporada> TemporadaLookup { get; set; }
        public List<Unidad> UnidadLookup { get; set; }
        public List<LookUpEditExtended> CombosCategoriasHojas { get; set; }
        #endregion

        #region Métodos/Funciones
        /// <summary>
        /// Reconciles the entity's category values with ValoresProducto by ID. For example, with
        /// entity {1,2} and working list {2,3}, value 1 is removed and value 3 is fetched, giving
        /// {2,3}.
        /// </summary>
        private void SetValoresCategoria()
        {
            var idsValoresAsignar = ValoresProducto.Select(x => x.ID);

            //Remuevo los que no estan en la lista de completados
            var removeValues = Actual.ValoresCategoria.Where(x => !idsValoresAsignar.Contains(x.ID)).ToList();
            removeValues.ForEach(x => Actual.ValoresCategoria.Remove(x));

            //Obtengo los que no estan seleccionados en la entidad
            var idsValoresProducto = Actual.ValoresCategoria.Select(x => x.ID);
            var valoresRemanentesAAgregar = ValoresProducto.Where(x => !idsValoresProducto.Contains(x.ID)).ToList();
            // New values are loaded through Facade rather than reusing the combo's own objects.
            var valCategorias = Facade.GetValoresCategoria(valoresRemanentesAAgregar.Select(x => x.ID).ToList());
            valCategorias.ForEach(x => Actual.ValoresCategoria.Add(x));
        }

        private void SetTemporadaAndTalleria()
        {
            // A missing season or size chart writes null to the corresponding ID.
            Actual.IDTemporada = ActualTemporada?.ID;
            Actual.IDTalleria = ActualTalleria?.ID;
        }

        /// <summary>
        /// Requires Actual.UnidadGestion to be set. TipoProducto and UnidadMedida take the
        /// management unit's defaults only when they are still empty.
        /// </summary>
        private void SetDefaults()
        {
            if (Actual.TipoProducto == null && Actual.UnidadGestion.TipoProductoDefault != null)
            {
                Actual.TipoProducto = Actual.UnidadGestion.TipoProductoDefault;
            }
            if (Actual.UnidadMedida == null && Actual.UnidadGestion.UnidadMedidaDefault != null)
            {
                Actual.UnidadMedida = Actual.UnidadGestion.UnidadMedidaDefault;
                // Runs the unit handler to fill the stock and sale default units. That handler
                // reads the combo's selection, not Actual.UnidadMedida, so it does nothing while
                // the combo shows no unit.
                this.CmbUnidadMedida_SelectedIndexChanged(null, null);
            }
            if (Actual.IsNewEntity())
            {
                // Only new products take RequiereTalle from the management unit's UsaTalles, and
                // the size-chart button's Required follows it.
                Actual.RequiereTalle = Actual.UnidadGestion.UsaTalles;
                btnEditTalleria.Required = Actual.RequiereTalle;
            }
        }
        #endregion
    }
}
