/*
 * Wizard step that collects a product's categorization data: the selected provider, an origin code
 * and flags for changing price, description and stock. The provider is chosen by raising
 * EntitySelection when its box is pressed, and the choice comes back through
 * SelectedEntityChanged. The RequiredComplete and RequiredIncomplete handlers are passed on to the
 * nested categories control, and toggling stock changes refreshes the main wizard's status
 * control.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IPoint.Entities;


namespace BeldeVik.Wizzard.Products.AddProduct
{
    public partial class AddProductCategorizacion : UserControl, IWizzard
    {
        public AddProductCategorizacion()
        {
           
            InitializeComponent();
            this.chkBoxStockChanges.IsChecked = true;
            Valid = true;

        }

        private EventHandler<EventArgs> _requiredComplete { get; set; }

        private EventHandler<EventArgs> _requiredIncomplete { get; set; }
        /// <summary>
        /// Setting either handler stores it and hands the same delegate to
        /// CategorizacionCategoriasUserControl, so that control raises this step's completion
        /// events.
        /// </summary>
        public EventHandler<EventArgs> RequiredComplete
        {
            get { return _requiredComplete; }
            set {
                _requiredComplete = value;
                this.CategorizacionCategoriasUserControl.RequiredComplete = _requiredComplete;
            }
        }

        public EventHandler<EventArgs> RequiredIncomplete
        {
            get { return _requiredIncomplete; }
            set {
                _requiredIncomplete = value;
                this.CategorizacionCategoriasUserControl.RequiredIncomplete = _requiredIncomplete;
            }
        }

        public EventHandler<Proveedor> EntitySelection { get; set; }

        public ProveedorSelectionData SelectedProveedor { get; set; }

        public string OriginCode { get; set; }

        public bool ChangePriceAtBilling { get; set; }

        public bool StockChanges { get; set; }

        public bool ChangeDescriptionAtBilling { get; set; }

        public string ProviderDoc { get; set; }
        public bool Valid { get; set; }
        public string Title {
            get { return "Categorización"; }
            set { }
        }

        public bool Skippable { get; set; }

        /// <summary>
        /// Raises EntitySelection with an empty Proveedor so the host can open a provider
        /// selection; invoking it with no subscriber throws.
        /// </summary>
        private void txtBoxProvider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Proveedor p = new Proveedor();
            this.EntitySelection(sender, p);
        }

        /// <summary>
        /// The data is cast directly to ProveedorSelectionData, so another type throws; null clears
        /// the box and leaves the border as it was.
        /// </summary>
        public void SelectedEntityChanged(EntitySelectionData data)
        {
            var proveedorData = (ProveedorSelectionData)data;
            this.txtBoxProvider.Text = proveedorData?.Nombre;
            this.SelectedProveedor = proveedorData;
            if (this.SelectedProveedor != null)
            {
                this.txtBoxProvider.BorderBrush = Brushes.Black;
            }
        }

        private void chkBoxChangePriceAtBilling_Checked(object sender, RoutedEventArgs e)
        {
            var chkbox = sender as CheckBox;
            this.ChangePriceAtBilling = chkbox.IsChecked.Value;
        }

        private void chkBoxStockChanges_Checked(object sender, RoutedEventArgs e)
        {
            var chkbox = sender as CheckBox;
            this.StockChanges = chkbox.IsChecked.Value;
            // The criteria are read through null-conditional calls. The status update runs only
            // when the size and color flags were both reachable, and it receives whether either is
            // required, the web channel flag and the new stock setting.
            bool? talleriaRequiredCriteria = this.CategorizacionCategoriasUserControl?.MainWizard?.CabezalUserControl?.TalleriaRequired;
            bool? colorRequiredCriteria = this.CategorizacionCategoriasUserControl?.MainWizard?.CabezalUserControl?.ColorsEnabled;
            bool? webEnabledCriteria = this.CategorizacionCategoriasUserControl?.MainWizard?.CabezalUserControl?.WebChannelsEnabled;
            if (talleriaRequiredCriteria.HasValue && colorRequiredCriteria.HasValue)
            {
                this.CategorizacionCategoriasUserControl.MainWizard.StatusControl.UpdateDisabledStatus(talleriaRequiredCriteria.Value || colorRequiredCriteria.Value, webEnabledCriteria.Value, this.StockChanges);
            }
        }

        private void chkBoxDescriptionChangesAtBilling_Checked(object sender, RoutedEventArgs e)
        {
            var chkbox = sender as CheckBox;
            this.ChangeDescriptionAtBilling = chkbox.IsChecked.Value;
        }

        private void txtOriginCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            string current = this.txtBoxOriginCode.Text;
            string stripped = RemoveWhitespace(current);
            if (stripped != current)
            {
                // Keeps the caret where the user was typing by setting it to the count of
                // non-whitespace characters before the old caret: for "AB C" with the caret at 4,
                // the text becomes "ABC" and the caret 3. Assigning Text raises this handler
                // again, and that pass finds nothing to strip.
                int caret = RemoveWhitespace(current.Substring(0, Math.Min(this.txtBoxOriginCode.CaretIndex, current.Length))).Length;
                this.txtBoxOriginCode.Text = stripped;
                this.txtBoxOriginCode.CaretIndex = caret;
            }
            this.OriginCode = this.txtBoxOriginCode.Text;
            this.txtBoxOriginCode.BorderBrush = Brushes.Black;
        }

        private static string RemoveWhitespace(string input)
        {
            return new string(input.ToCharArray()
                .Where(c => !Char.IsWhiteSpace(c))
                .ToArray());
        }

    }
}
