/*
 * Wizard step that collects a product's cost, tax and currency, and shows one grid row per price
 * list. The host fills the tax combo, the currency combo and the price lists through the
 * Initialize methods. Each grid row is built from a price list plus the tax selected at that
 * moment, and a change of tax rebuilds the rows. Cost is read back from the cost editor only when
 * that editor loses focus, and GridElementsList holds the same row objects the grid displays.
 */
using IPoint.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BeldeVik.Wizzard.Products.AddProduct
{
    /// <summary>
    /// Lógica de interacción para AddProductCostoYPrecio.xaml
    /// </summary>
    public partial class AddProductCostoYPrecio : UserControl, IWizzard
    {
        public EventHandler<EventArgs> RequiredComplete { get; set; }
        public EventHandler<EventArgs> RequiredIncomplete { get; set; }
        public EventHandler<EventArgs> LoadPricesList { get; set; }

        /// <summary>
        /// Source for the grid rows. It stays null until InitializePricesList runs, and the tax
        /// handler checks for that before rebuilding.
        /// </summary>
        public List<ListaPrecio> PricesLists { get; set; }


        /// <summary>
        /// Starts as an empty list, so the tax handler can loop over it before any price lists
        /// arrive. After InitializePriceGrid it is the same instance bound to the grid.
        /// </summary>
        public List<PriceListItem> GridElementsList { get; set; }
        public decimal Cost { get; set; }

        public Impuesto SelectedTax { get; set; }

        public AddProductCostoYPrecio()
        {
            InitializeComponent();
            this.txtBoxCost.EditValue = 0.00m;
            this.GridElementsList = new List<PriceListItem>();
            // Valid starts true, so this step counts as complete without further input.
            this.Valid = true;
        }


        public bool Valid { get; set; }

        public void InitializePricesList(List<ListaPrecio> pList)
        {
            this.PricesLists = pList;
            this.InitializePriceGrid();
        }

        public void InitializeTaxCmb(List<Impuesto> tax, Impuesto defaultTax)
        {
            this.cmbTax.ItemsSource = tax;
            // A null default selects the first tax. A default that is not in the list gives
            // IndexOf -1, which leaves the combo with nothing selected. Any change of selection
            // runs cmbTax_SelectionChanged, which sets SelectedTax.
            this.cmbTax.SelectedIndex = defaultTax != null ? tax.IndexOf(defaultTax) : 0;
        }

        public void InitializeCurrencyCmb(List<Moneda> mList, Moneda defaultMoneda)
        {
            this.cmbCurrencyType.ItemsSource = mList;
            // Follows the same rule as the tax combo: a null default selects the first currency,
            // and a missing one gives index -1 and no selection.
            this.cmbCurrencyType.SelectedIndex = defaultMoneda != null ? mList.IndexOf(defaultMoneda) : 0;
        }

        private string title = "Costo y Precio";

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }

        #region Price Components
        /// <summary>
        /// Creates new PriceListItem objects instead of updating the old ones, so prices typed into
        /// earlier rows are not carried over.
        /// </summary>
        private void InitializePriceGrid()
        {
            List<PriceListItem> list = new List<PriceListItem>();
            foreach (var priceList in PricesLists)
            {
                list.Add(new PriceListItem(priceList, this.SelectedTax));
            }

            this.GridElementsList = list;

            this.PriceListGrid.ItemsSource = list;
        }

        private void txtBoxPriceChanged(object sender, RoutedEventArgs e)
        {
            // Any exception from the refresh is discarded, so typing a price never surfaces an
            // error.
            try
            {
                RefreshPriceTable();
            }
            catch (Exception)
            {
            }
        }

        private void RefreshPriceTable()
        {
            this.PriceListGrid.ItemsSource = GridElementsList;
            // Items.Refresh re-reads every row, so values changed on the row objects themselves
            // appear in the grid.
            this.PriceListGrid.Items.Refresh();
        }
        #endregion

        private void cmbTax_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SelectedTax = cmbTax.SelectedItem as Impuesto;
            // With a Tasa of 16, the label reads " (16%)". When no tax is selected, the label is
            // cleared.
            this.txtBlockPercentage.Text = this.SelectedTax != null ? string.Format(" ({0}%)", this.SelectedTax.Tasa) : null;
            
            // Any price with tax was entered against the previous rate, so every nonzero
            // PriceWithTax is reset to 0, with its net price, when the tax changes. ToList
            // iterates over a copy of the list.
            foreach (var item in GridElementsList.ToList())
            {
                if (item.PriceWithTax != 0)
                {
                    item.PriceWithTax = 0;
                }
            }

            // The rows are rebuilt with the new tax, which splits each price typed next into its
            // net and taxed parts.
            if (this.PricesLists != null)
                this.InitializePriceGrid();

            RefreshPriceTable();
        }

        private void txtBoxCost_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rounds to two places with the default banker's rounding, so 12.345 becomes 12.34
                // and 12.355 becomes 12.36. A value that cannot be converted sets Cost to 0.
                this.Cost = Math.Round(Convert.ToDecimal(txtBoxCost.EditValue), 2);
            }
            catch (Exception)
            {
                this.Cost = 0m;
            }
        }

        public bool Skippable { get; set; }
    }
}
