/*
 * This control is the header step of the add-product wizard. It collects the management unit,
 * product name, internal code, sizing choice and web-channel flag, and pushes changes into sibling
 * steps reached through MainWizard. Picking a management unit sets the color checkbox, refreshes
 * the sizes, images and current steps, and then switches between a freely typed code and an
 * automatic code. The automatic code is an editable prefix followed by a number fetched from the
 * facade. Code edits are mirrored into the stock step's provider document, and a blank name or
 * code leaves the property null with a red border. Every handler dereferences MainWizard, so it
 * must be set before the user interacts.
 */
using IPoint.Commons.Utils;
using IPoint.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BeldeVik.Wizzard.Products.AddProduct
{
    /// <summary>
    /// Lógica de interacción para AddProductCabezal.xaml
    /// </summary>
    public partial class AddProductCabezal : UserControl, IWizzard
    {
        public EventHandler<EventArgs> RequiredComplete { get; set; }
        public BeldeVik.Ediciones.Productos.AddProductWizzard MainWizard { get; set; }
        public EventHandler<EventArgs> RequiredIncomplete { get; set; }
        public EventHandler<EventArgs> UnidadGestionChanged { get; set; }
        /// <summary>
        /// EditableCode_LostFocus compares the prefix against this value and requests no new number
        /// when they are equal.
        /// </summary>
        private string ultimoCodBuscadoAutomatico = "";

        public bool Valid { get; set; }
        public UnidadGestion SelectedUnidadGestion { get; set; }

        public EventHandler<TalleriaProducto> EntitySelection { get; set; }

        public TalleriaSelectionData SelectedTalleriaProducto { get; set; }

        public string ProductCode { get; set; }
        public string ProductName { get; set; }

        public bool TalleriaRequired { get; set; }

        public bool ColorsEnabled
        {
            get
            {
                // Reads the checkbox directly, so it reflects the value last set from the chosen
                // unit's structures.
                return (bool)this.chkboxColorNeeded.IsChecked;
            }
            private set
            {
                ColorsEnabled = value;
            }
        }

        public EventHandler<bool> ChkTalleriaStatus { get; set; }

        public TalleriaSelectionData TalleriaSelection { get; set; }

        public AddProductCabezal()
        {
            InitializeComponent();

            // Only level-1 management units are offered in the combo.
            this.cmbUnidadGestion.ItemsSource = IPoint.Commons.UI.BaseWindows.PrincipalBase.SKUFilterUnidadesGestionAll.Where(x => x.Nivel == 1).ToList();
            // The sizing box stays disabled until chkBoxTalleriaRequired is checked, and the color
            // box is never user-editable because the unit selection drives it.
            this.txtBoxTalleria.IsEnabled = false;
            this.chkboxColorNeeded.IsEnabled = false;
        }

        private void cmbUnidadGestion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedUnidadGestion = (UnidadGestion)this.cmbUnidadGestion.SelectedItem;
            UnidadGestionChanged(sender, e);
            // If the unit's structures have DefineSKU values of true and false, one matches, the
            // count is 1 and colors are checked.
            bool hasAnySKUStructure = SelectedUnidadGestion.EstructurasUnidadesGestion.Where(x => x.DefineSKU == true).ToList().Count > 0;
            this.chkboxColorNeeded.IsChecked = hasAnySKUStructure;
            // Sibling steps are refreshed after SelectedUnidadGestion is updated, because they
            // read the new unit.
            MainWizard.TallesYColoresControl.RefreshSelectedValoresCategorias();
            MainWizard.ImagenesControl.ValorCategoriasChanged();
            MainWizard.UpdateCurrentUserControl(true);
            // Runs last so that the code fields match the newly chosen unit.
            AutomaticCodeSwitch(SelectedUnidadGestion);
        }

        private void AutomaticCodeSwitch(UnidadGestion ug)
        {
            using (MainWizard.WaitCursor())
            {
                if (ug.CodigoProducoAutomatico)
                {
                    txtBoxInternalCode.Visibility = Visibility.Collapsed;
                    EditableCode.Visibility = Visibility.Visible;
                    UneditableCode.Visibility = Visibility.Visible;

                    //me aseguro de que el codigo de producto sea único
                    UneditableCode.Text = MainWizard.Facade.GetNextNumeroProducto(EditableCode.Text);
                    // For example, prefix "CAM" plus number "0012" gives "CAM0012". Setting this
                    // text raises txtBoxInternalCode_TextChanged, which updates ProductCode and
                    // the stock provider document.
                    txtBoxInternalCode.Text = EditableCode.Text + UneditableCode.Text;
                }
                else
                {
                    // In manual mode only the full code box is shown, and its current text is
                    // kept.
                    txtBoxInternalCode.Visibility = Visibility.Visible;
                    EditableCode.Visibility = Visibility.Collapsed;
                    UneditableCode.Visibility = Visibility.Collapsed;
                }
            }
        }

        #region instalacion_cabezal
        private void txtBoxTalleria_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // An empty TalleriaProducto tells EntitySelection listeners which kind of entity to
            // pick, and the chosen result comes back through SelectedEntityChanged.
            TalleriaProducto selectEntityArg = new TalleriaProducto();
            this.EntitySelection(sender, selectEntityArg);
        }

        public void SelectedEntityChanged(EntitySelectionData data)
        {
            // The cast throws unless the caller passes TalleriaSelectionData.
            var talleriaData = (TalleriaSelectionData)data;
            TalleriaSelection = talleriaData;

            txtBoxTalleria.Text = talleriaData.Nombre; ;

            // TalleriaSelection and SelectedTalleriaProducto end up holding the same object.
            SelectedTalleriaProducto = talleriaData;
        }

        private void chkBoxTalleriaRequired_Changed(object sender, RoutedEventArgs e)
        {
            bool? talleriaRequired = chkBoxTalleriaRequired.IsChecked;
            txtBoxTalleria.IsEnabled = (bool)talleriaRequired;
            TalleriaRequired = (bool)talleriaRequired;
            // Toggling the sizing requirement discards chosen sizes and rebuilds stock items,
            // because both depend on the sizing.
            MainWizard.TallesYColoresControl.SelectedTalles = new List<Talle>();
            MainWizard.StockControl.RefreshStockItems();

            // When unchecked, the displayed sizing and its selection are cleared so that neither
            // lingers.
            if (!(bool)talleriaRequired)
            {
                txtBoxTalleria.Text = "";
                SelectedTalleriaProducto = null;
            }

            // Listeners receive the checkbox state after all updates above are done.
            ChkTalleriaStatus(this, (bool)chkBoxTalleriaRequired.IsChecked);
        }
        #endregion

        #region data_validation

        private void txtBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            ProductName = txtBoxName.Text;

            // For example, "  " becomes "" here, so ProductName is set to null and the border
            // turns red.
            if (RemoveWhitespace(ProductName) != string.Empty)
            {
                txtBoxName.BorderBrush = Brushes.Black;
            }
            else
            {
                ProductName = null;
                txtBoxName.BorderBrush = Brushes.Red;
            }
        }

        private static string RemoveWhitespace(string input)
        {
            // Removes every whitespace character, including inner ones, so "a b" is still treated
            // as non-blank.
            return new string(input.ToCharArray()
              .Where(c => !Char.IsWhiteSpace(c))
              .ToArray());
        }

        #endregion

        private void txtBoxInternalCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The stock step's provider document is kept equal to the internal code on every
            // keystroke.
            ProductCode = txtBoxInternalCode.Text;
            MainWizard.StockControl.ProviderDoc = ProductCode;
            MainWizard.StockControl.txtBoxProviderDoc.Text = ProductCode;
            if (RemoveWhitespace(ProductCode) != string.Empty)
            {
                txtBoxInternalCode.BorderBrush = Brushes.Black;
            }
            else
            {
                txtBoxInternalCode.BorderBrush = Brushes.Red;
                ProductCode = null;
            }

        }

        /// <summary>
        /// The title is fixed, and assignments are ignored.
        /// </summary>
        public string Title { get { return "Cabezal"; } set { } }
        public bool Skippable { get; set; }

        public bool WebChannelsEnabled { get; set; }

        private void chkBoxWebChannels_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            WebChannelsEnabled = cb.IsChecked.Value;

            MainWizard.UpdateCurrentUserControl(false);
        }

        private void txtBoxInternalCode_LostFocus(object sender, RoutedEventArgs e)
        {
            using (IPoint.Commons.Utils.WaitCursorHelper wcutils = MainWizard.WaitCursor())
            {
                // Clearing the text below raises txtBoxInternalCode_TextChanged, which turns the
                // empty ProductCode into null.
                if (isInternalCodeInUse())
                {
                    ProductCode = "";
                    txtBoxInternalCode.Text = "";
                    // The wait cursor helper is passed so the message can be shown while the
                    // cursor scope is still open.
                    MessageHandler.ShowInformationMessage(MainWizard.ContainerWindow, "Ya existe un producto con el mismo codigo interno", wcutils);
                }
            }

            // Runs on every focus loss in either code mode and refetches the number for the
            // current prefix.
            this.UneditableCode.Text = MainWizard.Facade.GetNextNumeroProducto(EditableCode.Text);
        }

        private bool isInternalCodeInUse()
        {
            // Looks up the current ProductCode, which may be null when the box is blank.
            Producto producto = MainWizard.Facade.GetProductoByCodigo(ProductCode);

            if (producto != null)
            {
                return true;
            }
            return false;
        }

        private void Label_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Label lbl = sender as Label;
            // Hovering a label shows the "not allowed" cursor.
            lbl.Cursor = System.Windows.Input.Cursors.No;
        }

        private void EditableCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Recombines the typed prefix with the number already shown, without a new lookup; the
            // number is refreshed on LostFocus.
            string codigo = EditableCode.Text + UneditableCode.Text;
            this.txtBoxInternalCode.Text = codigo;
            this.MainWizard.StockControl.txtBoxProviderDoc.Text = codigo;
        }

        private void EditableCode_LostFocus(object sender, RoutedEventArgs e)
        {
            // Skips the facade call when the prefix matches ultimoCodBuscadoAutomatico.
            if(ultimoCodBuscadoAutomatico.Equals(EditableCode.Text)) return;
            using (MainWizard.WaitCursor())
            {
                this.UneditableCode.Text = MainWizard.Facade.GetNextNumeroProducto(EditableCode.Text);
                string codigo = EditableCode.Text + UneditableCode.Text;
                this.txtBoxInternalCode.Text = codigo;
                this.MainWizard.StockControl.txtBoxProviderDoc.Text = codigo;
            }
        }
    }
}
