/*
 * Collects the opening stock for a new product: one StockItem per selected colour and size
 * combination, each with a typed quantity, plus a provider document, a branch and a warehouse.
 * RefreshStockItems rebuilds the rows from MainWizard.TallesYColoresControl. RemovedColor and
 * RemovedTalle trim the rows when a colour or size is deselected, and each of the three methods
 * rebinds StockGrid afterwards. Setting Facade loads the branch combo and the warehouses of the
 * first branch. MainWizard has to be set before any of the row methods run.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using IPoint.Entities;
using IPoint.Common.BL;

namespace BeldeVik.Wizzard.Products.AddProduct
{
    /// <summary>
    /// Interaction logic for AddProductStock.xaml
    /// </summary>
    public partial class AddProductStock : UserControl, IWizzard
    {
        public bool ValidAmounts { get; set; }
        public Ediciones.Productos.AddProductWizzard MainWizard { get; set; }
        public List<StockItem> StockItemList { get; set; }
        CommonFacade _Facade { get; set; }
        /// <summary>
        /// Assigning Facade runs FacadeChanged at once, which queries branches and warehouses, so
        /// the facade has to be usable when it is assigned; assigning it again reloads both combos.
        /// </summary>
        public CommonFacade Facade
        {
            get
            {
                return _Facade;
            }
            set
            {
                _Facade = value;
                FacadeChanged();
            }
        }

        public AddProductStock()
        {
            InitializeComponent();
            StockItemList = new List<StockItem>();
            ValidAmounts = true;
            // Starts empty rather than null, so later reads of ProviderDoc need no null check.
            ProviderDoc = "";
        }

        public string ProviderDoc { get; set; }       
        public SucursalSelectionData SelectedSucursal { get; set; }
        public Deposito SelectedDeposito { get; set; }
        public EventHandler<EventArgs> RequiredComplete { get; set; }
        public EventHandler<EventArgs> RequiredIncomplete { get; set; }
        /// <summary>
        /// Title and validity are fixed and both setters discard the value, so this step always
        /// reports itself valid.
        /// </summary>
        public string Title { get { return "Stock"; } set { } }
        public bool Valid { get => true; set { } }
        public bool Skippable { get; set; }

        /// <summary>
        /// Rebuilds StockItemList from the current colour and size selections. A placeholder with
        /// no colour and no size stands for a product with no variants; it is removed once any real
        /// row is added. When Contains finds an equal entry, that entry is kept along with its
        /// typed Cantidad. Whether entries match depends on StockItem's equality.
        /// </summary>
        public void RefreshStockItems()
        {
            var dumbItem = new StockItem()
            {
                Color = null,
                Talle = null,
                Cantidad = 0
            };

            // With colours selected, the rows are colour×size pairs, or colour-only rows when no
            // size is selected.
            if (this.MainWizard.TallesYColoresControl.SelectedValoresCategorias.Count > 0)
            {
                // Drops every row without a colour, which takes out size-only rows and the
                // placeholder.
                RemovedColor(null);

                foreach (var color in this.MainWizard.TallesYColoresControl.SelectedValoresCategorias)
                {
                    foreach (var talle in this.MainWizard.TallesYColoresControl.SelectedTalles)
                    {
                        var tmp = new StockItem()
                        {
                            Color = color,
                            Talle = talle,
                            Cantidad = 0
                        };
                        if (!StockItemList.Contains(tmp))
                        {
                            StockItemList.Remove(dumbItem);
                            // Once a colour has a size, its colour-only row is replaced. Example:
                            // colours {Red} and sizes {S, M} give Red/S and Red/M, and any earlier
                            // Red/no-size row is removed.
                            StockItemList.RemoveAll(x => x.Talle == null && x.Color == color);
                            StockItemList.Add(tmp);
                        }
                    }

                    if (this.MainWizard.TallesYColoresControl.SelectedTalles.Count == 0)
                    {
                        var tmp = new StockItem()
                        {
                            Color = color,
                            Talle = null,
                            Cantidad = 0
                        };
                        if (!StockItemList.Contains(tmp))
                        {
                            StockItemList.Remove(dumbItem);
                            StockItemList.Add(tmp);
                        }
                    }
                }
            }
            else
            {
                // With no colours there is one size-only row per selected size; RemovedTalle(null)
                // strips the placeholder and any colour-only rows on each pass.
                foreach (var talle in this.MainWizard.TallesYColoresControl.SelectedTalles)
                {
                    RemovedTalle(null);
                    var tmp = new StockItem()
                    {
                        Color = null,
                        Talle = talle,
                        Cantidad = 0
                    };
                    if (!StockItemList.Contains(tmp))
                    {
                        StockItemList.Remove(dumbItem);
                        StockItemList.Add(tmp);
                    }
                }

                // With neither colours nor sizes, the list is replaced by a new one holding only
                // the placeholder, which discards any typed quantities.
                if (this.MainWizard.TallesYColoresControl.SelectedTalles.Count == 0)
                {
                    this.StockItemList = new List<StockItem>();
                    if (!StockItemList.Contains(dumbItem))
                    {
                        this.StockItemList.Add(dumbItem);
                    }
                }
            }

            // Drops rows whose size is no longer selected and keeps sizeless rows. Example: after
            // Red/S and Red/M, clearing all sizes adds Red/no-size above, and this line removes
            // both sized rows.
            this.StockItemList.RemoveAll(x => !this.MainWizard.TallesYColoresControl.SelectedTalles.Contains(x.Talle) && x.Talle != null);
            
            // Binds the list itself, unlike RemovedColor and RemovedTalle, which bind a copy. A
            // List raises no change notifications, so Items.Refresh is what redraws the rows.
            this.StockGrid.ItemsSource = this.StockItemList;
            this.StockGrid.Items.Refresh();
        }

        private void FacadeChanged()
        {
            // Selects the first branch and loads its warehouses, keeping only those with a default
            // location. This expects at least one branch: with none, SelectedItem is null and
            // reading its ID throws. Moving SelectedIndex to 0 also raises
            // cmbSucursal_SelectionChanged, which loads the same warehouses.
            this.cmbSucursal.ItemsSource = Facade.GetSucursalesByFilters();
            this.cmbSucursal.SelectedIndex = 0;
            // The includes expression has the facade load each warehouse's UbicacionDefault along
            // with the branch, and the Where filter then reads that value.
            this.cmbDeposito.ItemsSource = Facade.GetEmptyObjectByID<Sucursal>((cmbSucursal.SelectedItem as SucursalSelectionData).ID,
                                  qHelper: null,
                                  forceJoin: true,
                                  includes: x => x.Depositos[0].UbicacionDefault).Depositos.Where(x => x.UbicacionDefault != null).ToList();
            this.cmbDeposito.SelectedIndex = 0;
        }

        /// <summary>
        /// Removes every row with this colour; passing null removes every row without a colour. If
        /// no colours remain but sizes are still selected, size-only rows are rebuilt. Example:
        /// deselecting Red, the last colour, from Red/S and Red/M leaves S and M.
        /// </summary>
        public void RemovedColor(ValorCategoria color)
        {
            this.StockItemList.RemoveAll(x => x.Color == color);
            if (this.MainWizard.TallesYColoresControl.SelectedValoresCategorias.Count == 0 && this.MainWizard.TallesYColoresControl.SelectedTalles.Count != 0)
            {
                var dumbItem = new StockItem()
                {
                    Color = null,
                    Talle = null,
                    Cantidad = 0
                };
                foreach (var talle in this.MainWizard.TallesYColoresControl.SelectedTalles)
                {
                    RemovedTalle(null);
                    var tmp = new StockItem()
                    {
                        Color = null,
                        Talle = talle,
                        Cantidad = 0
                    };
                    if (!StockItemList.Contains(tmp))
                    {
                        StockItemList.Remove(dumbItem);
                        StockItemList.Add(tmp);
                    }
                }
            }
            
            // The copy holds the same StockItem objects, so quantities typed in the grid still
            // land in StockItemList's rows.
            this.StockGrid.ItemsSource = this.StockItemList.ToList();
            this.StockGrid.Items.Refresh();
        }

        /// <summary>
        /// Works like RemovedColor with sizes and colours swapped. Passing null removes sizeless
        /// rows. When the last size is gone and colours are still selected, one colour-only row is
        /// rebuilt for each colour.
        /// </summary>
        public void RemovedTalle(Talle talle)
        {
            this.StockItemList.RemoveAll(x => x.Talle == talle);
            if (this.MainWizard.TallesYColoresControl.SelectedTalles.Count == 0 && this.MainWizard.TallesYColoresControl.SelectedValoresCategorias.Count != 0)
            {
                var dumbItem = new StockItem()
                {
                    Color = null,
                    Talle = null,
                    Cantidad = 0
                };
                foreach (var color in this.MainWizard.TallesYColoresControl.SelectedValoresCategorias)
                {
                    var tmp = new StockItem()
                    {
                        Color = color,
                        Talle = null,
                        Cantidad = 0
                    };
                    if (!StockItemList.Contains(tmp))
                    {
                        StockItemList.Remove(dumbItem);
                        StockItemList.Add(tmp);
                    }
                }
            }
            
            this.StockGrid.ItemsSource = this.StockItemList.ToList();
            this.StockGrid.Items.Refresh();
        }
        // Validate TextBox Is Numeric
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var txtBox = sender as TextBox;
            var stockItem = txtBox.DataContext as StockItem;

            try
            {
                // If int.Parse rejects the text (empty, letters, or a value beyond int range), the
                // box is reset to 0 and this handler leaves Cantidad at its previous value.
                // Surrounding spaces are accepted, so " 12 " stores 12.
                stockItem.Cantidad = int.Parse(txtBox.Text);
            }
            catch (Exception)
            {
                txtBox.Text = "0";
            }
        }

        private void txtBoxProviderDoc_TextChanged(object sender, TextChangedEventArgs e)
        {
            ProviderDoc = txtBoxProviderDoc.Text;
            // Whitespace is removed only for this check, and ProviderDoc keeps the text as typed;
            // an empty or all-space value such as "  " turns the border red.
            string stripped = new string(ProviderDoc.ToCharArray().Where(c => !Char.IsWhiteSpace(c)).ToArray());
            if (stripped != string.Empty)
            {
                txtBoxProviderDoc.BorderBrush = Brushes.Black;
            }
            else
            {
                txtBoxProviderDoc.BorderBrush = Brushes.Red;
            }
        }

        private void cmbSucursal_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedSucursal is stored before the lookup, so it follows the combo even when the
            // lookup returns null.
            SelectedSucursal = cmbSucursal.SelectedItem as SucursalSelectionData; 
            var selectedSucursal = Facade.GetEmptyObjectByID<Sucursal>((cmbSucursal.SelectedItem as SucursalSelectionData).ID,
                                  qHelper: null,
                                  forceJoin: true,
                                  includes: x => x.Depositos[0].UbicacionDefault);
            if(selectedSucursal != null)
            {
                this.cmbDeposito.ItemsSource = selectedSucursal.Depositos.Where(x => x.UbicacionDefault != null).ToList();
                this.cmbDeposito.SelectedIndex = 0;
            }
            else
            {
                // A null lookup clears the warehouse selection, but the combo keeps its previous
                // warehouse list.
                this.cmbDeposito.SelectedIndex = -1;
            }
        }

        private void cmbDeposito_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Null whenever nothing is selected, which includes after a branch lookup returned
            // null and cleared the selection.
            this.SelectedDeposito = cmbDeposito.SelectedItem as Deposito;
        }
    }
}
