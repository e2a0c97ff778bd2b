/*
 * This control is the wizard step that picks a value for each product category of the chosen
 * management unit. Each category combo box is registered with its CategoriaProducto in
 * CmbAndCategoryDictionary, and its Tag holds the EstructuraUnidadGestion whose Requerido flag
 * drives the red or black border. A parent combo's selection replaces each child combo's items
 * with the selected value's ValoresHijos. A selected value with IDCategoria -1 clears the combo
 * and resets the children instead. After a change, CheckRequieredFields rebuilds
 * LstProductCategories, and a popup lets the user create a new value, save it through ServFacade
 * and select it.
 */
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.Utils;
using IPoint.Entities;
using BeldeVik.Ediciones;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace BeldeVik.Wizzard.Products.AddProduct {
    /// <summary>
    /// Lógica de interacción para AddProductCategorias.xaml
    /// </summary>
    public partial class AddProductCategorias : UserControl, IWizzard
    {
        public EventHandler<EventArgs> RequiredComplete { get; set; }
        public EventHandler<EventArgs> RequiredIncomplete { get; set; }
        /// <summary>
        /// Holds the selected values in panel order, and is left empty while any required combo has
        /// no selection.
        /// </summary>
        public TrackableCollection<ValorCategoria> LstProductCategories { get; set; }
        public Dictionary<System.Windows.Controls.ComboBox,CategoriaProducto> CmbAndCategoryDictionary { get; set; }
        public BeldeVik.Ediciones.Productos.AddProductWizzard MainWizard { get; set; }

        public bool Valid { get; set; }

        public string Title { get { return "Descripciones"; } set { } }
        public bool Skippable { get; set; }

        public AddProductCategorias()
        {
            InitializeComponent();
            LstProductCategories = new TrackableCollection<ValorCategoria>();
            CmbAndCategoryDictionary = new Dictionary<System.Windows.Controls.ComboBox, CategoriaProducto>();
        }

        /// <summary>
        /// Dictionary.Add throws if the same combo is registered twice.
        /// </summary>
        public void AddComboBoxToDict(System.Windows.Controls.ComboBox cmb,CategoriaProducto category)
        {
            CmbAndCategoryDictionary.Add(cmb,category);
        }

        private CategoriaProducto GetCategoryFromDict(ComboBox cmb)
        {
            CategoriaProducto cat;
            // TryGetValue leaves cat null when the combo was never registered.
            CmbAndCategoryDictionary.TryGetValue(cmb, out cat);
            return cat;
        }

        public void AddNewCategoryClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The button's Tag is expected to hold the combo it adds values to.
            ComboBox cmbSelected = btn?.Tag as ComboBox;
            CategoriaProducto categoria;
            CmbAndCategoryDictionary.TryGetValue(cmbSelected, out categoria);
            // The result is null when a parent category has no selected value, and in that case
            // nothing is added.
            MessageInputPopup inputPopup = AddCategoryPopup(categoria);
            if (inputPopup != null) {

                using (WaitCursorHelper wcutils = new WaitCursorHelper(this)) {
                    // Value is true only when the user confirms the dialog.
                    if (inputPopup.ShowWindowDialog(wcutils).Value) {
                        // The keys must match the names passed to AddTextField in
                        // AddCategoryPopup.
                        string codigo = inputPopup.GetFieldValue("Codigo") as string;
                        string valor = inputPopup.GetFieldValue("Valor") as string;
                        ValorCategoria catPadre = GetCategoriaPadre(categoria);
                        SaveNewCategory(catPadre, codigo, valor, categoria, cmbSelected);

                    }
                }
            }
        }

        private MessageInputPopup AddCategoryPopup(CategoriaProducto catProd)
        {
            MessageInputPopup inputPopup = new MessageInputPopup("Agregar valor de " + catProd.Nombre, null, true, true);
            // A child category needs its parent's current value, which is shown read-only and
            // later sent as the new value's parent.
            if (catProd.CategoriaPadre != null)
            {
                ValorCategoria valSeleccionado = GetCategoriaPadre(catProd);
                if (valSeleccionado == null)
                {
                    MessageHandler.ShowInformationMessage(this.MainWizard.ContainerWindow, "Debe seleccionar un valor de la categoría padre: " + catProd.CategoriaPadre.Nombre, null);
                    return null;
                }
                inputPopup.AddLabel("Categoría Padre", "", valSeleccionado.Valor);
            }
            inputPopup.AddTextField("Codigo", "");
            inputPopup.AddTextField("Valor", "");

            return inputPopup;
        }

        private void SaveNewCategory(ValorCategoria valorPadre, string codigo, string valor, CategoriaProducto categoria, ComboBox cmbSelected)
        {
            using (WaitCursorHelper wcutils = new WaitCursorHelper(this)) {
                // With no parent value, a null parent id is sent.
                ValorCategoria newValorCategoria = MainWizard.ServFacade.AddValorToCategoria(categoria.GetEntityID(), codigo, valor, valorPadre?.GetEntityID());
                // The parent is attached locally and the entity marked unchanged, so change
                // tracking does not treat the saved value as pending.
                newValorCategoria.ValorPadre = valorPadre;
                newValorCategoria.MarkAsUnchanged();

                // ItemsSource must be an ObservableCollection. Resetting it to null and back
                // forces the combo to rebind before the new item is selected.
                ObservableCollection<ValorCategoria> list = cmbSelected.ItemsSource as ObservableCollection<ValorCategoria>;
                list.Add(newValorCategoria);
                cmbSelected.ItemsSource = null;
                cmbSelected.ItemsSource = list;
                cmbSelected.UpdateLayout();
                // Selecting the new value raises the combo's SelectionChanged handler, which
                // revalidates the step.
                cmbSelected.SelectedItem = newValorCategoria;
            }
        }

        private void CheckRequieredFields()
        {
            // Rebuilds from scratch on every call, so earlier selections never accumulate.
            LstProductCategories.Clear();

            foreach (var child in MainStackPanel.Children)
            {
                // Assumes each MainStackPanel child is a StackPanel whose first child is a
                // StackPanel, with the combo as that panel's first child.
                StackPanel contenedor = ((child as StackPanel).Children[0]) as StackPanel;
                ComboBox combo = (contenedor.Children[0] as ComboBox);

                CategoriaProducto catProducto;
                CmbAndCategoryDictionary.TryGetValue(combo, out catProducto);

                EstructuraUnidadGestion requered = ((combo.Tag) as EstructuraUnidadGestion);

                // For example, with three combos where the second is required and empty, the list
                // ends up empty even though the first was already added.
                if (combo.SelectedItem == null && requered.Requerido)
                {
                    LstProductCategories.Clear();
                    return;
                }
                // An empty non-required combo adds a null entry, which keeps positions aligned
                // with the panels.
                LstProductCategories.Add((ValorCategoria)combo.SelectedItem);
            }
        }

        private ValorCategoria GetCategoriaPadre(CategoriaProducto vhija)
        {
            if (vhija.CategoriaPadre != null)
            {
                // Finds the first combo whose registered category is the parent; FirstOrDefault
                // yields a null key when none exists.
                ComboBox cmbPadre = CmbAndCategoryDictionary.FirstOrDefault(x => x.Value == vhija.CategoriaPadre).Key;
                if (cmbPadre != null)
                {
                    return (cmbPadre.SelectedItem as ValorCategoria);
                }
            }
            return null;
        }

        public void cmbCategoriaChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            EstructuraUnidadGestion requered = ((cb.Tag) as EstructuraUnidadGestion);

            // An empty required combo turns red, and the method returns without revalidating the
            // step.
            if (cb.SelectedIndex < 0 && requered.Requerido)
            {
                cb.BorderBrush = Brushes.Red;
                return;
            }
            else
            {
                cb.BorderBrush = Brushes.Black;
            }

            // A value with IDCategoria -1 acts as a clear entry. Setting the index to -1 re-raises
            // this handler, and the child combos lose their selections.
            if (cb.SelectedItem != null && (cb.SelectedItem as ValorCategoria).IDCategoria == -1)
            {
                cb.SelectedIndex = -1;
                CategoriaProducto categoriaSeleccionada = GetCategoryFromDict(cb);
                RefreshChildCategories(categoriaSeleccionada.CategoriasHijas);
            }

            CheckRequieredFields();
        }

        public void cmbCategoriaPadreChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            CategoriaProducto categoriaPadre = GetCategoryFromDict(cb);
            EstructuraUnidadGestion requered = ((cb.Tag) as EstructuraUnidadGestion);
            // Same required-field check as cmbCategoriaChanged, applied to combos that have
            // children.
            if (cb.SelectedIndex <0 && requered.Requerido)
            {
                cb.BorderBrush = Brushes.Red;
                return;
            }
            else
            {
                cb.BorderBrush = Brushes.Black;
            }

            if (cb.SelectedItem != null && (cb.SelectedItem as ValorCategoria).IDCategoria == -1)
            {
                // Clearing the parent resets every child selection, and the list is then rebuilt.
                cb.SelectedIndex = -1;                
                RefreshChildCategories(categoriaPadre.CategoriasHijas);
                CheckRequieredFields();
            }

            else
            {
                // Each child combo gets a fresh list of the selected value's ValoresHijos.
                // Validation reruns once per child and also runs when the parent has no children.
                foreach (CategoriaProducto childrenCategory in categoriaPadre.CategoriasHijas)
                {
                    ComboBox childrenComboBox = CmbAndCategoryDictionary.FirstOrDefault(x => x.Value == childrenCategory).Key;
                    ValorCategoria valSeleccionado = cb.SelectedItem as ValorCategoria;
                    if (childrenComboBox != null && valSeleccionado != null)
                    {
                        childrenComboBox.ItemsSource = new ObservableCollection<ValorCategoria>(valSeleccionado.ValoresHijos);

                    }
                    CheckRequieredFields();
                }
            }
        }

        private void RefreshChildCategories(TrackableCollection<CategoriaProducto> catProductos) {
            foreach (var catProducto in catProductos)
            {
                ComboBox childrenComboBox = CmbAndCategoryDictionary.FirstOrDefault(x => x.Value == catProducto).Key;
                if (childrenComboBox != null)
                {
                    // Setting -1 raises each child's SelectionChanged, so the reset cascades
                    // through their own handlers.
                    childrenComboBox.SelectedIndex = -1;
                }
            }
        }
    }
}
