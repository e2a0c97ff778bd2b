/*
 * Holds one price list's price for a product and keeps the price with tax and the price without
 * tax consistent through the tax rate (Tasa, a percentage). Setting either price recalculates the
 * other and rounds it to two decimals. Tax is given in the constructor and read by both setters.
 */
using System;

using IPoint.Entities;


namespace BeldeVik.Wizzard.Products.AddProduct
{
    public class PriceListItem
    {




        public IPoint.Entities.ListaPrecio PriceList;

        public long Id { get; set; }

        private decimal _priceWithTax { get; set; }

        private IPoint.Entities.Impuesto Tax { get; set; }

        private decimal _priceWithoutTax { get; set; }

        public string PriceListName { get; set; }

        private decimal _tax { get; set; }

        public string CurrencyType { get; set; }

        /// <summary>
        /// Divides by 1 + Tasa/100, so with Tasa 21 a price of 121 gives 121 / 1.21 = 100.00. With
        /// no tax, only the price without tax is set, to 0.
        /// </summary>
        public decimal PriceWithTax
        {
            get
            {
                return _priceWithTax;
            }
            set
            {
                if (Tax != null)
                {
                    _priceWithTax = value;
                    _priceWithoutTax = value / (1 + (decimal)Tax.Tasa / 100);
                    _priceWithoutTax = Math.Round(_priceWithoutTax, 2);
                }
                else
                {
                    _priceWithoutTax = 0;
                }
            }
        }

        /// <summary>
        /// Adds Tasa percent, so with Tasa 21 a price of 100 gives 100 + 21 = 121.00.
        /// </summary>
        public decimal PriceWithoutTax
        {
            get
            {
                return _priceWithoutTax;
            }
            set
            {
                _priceWithoutTax = value;
                _priceWithTax = value + value * ((decimal)Tax.Tasa / 100);
                _priceWithTax=Math.Round(_priceWithTax, 2);
            }
        }

        /// <summary>
        /// Copies the list's name, currency name and ID for display and lookup.
        /// </summary>
        public PriceListItem(ListaPrecio pList, Impuesto tax)
        {
            this.PriceList = pList;
            this.PriceListName = pList.Nombre;
            this.CurrencyType = pList.Moneda.Nombre;
            this.Id = pList.ID;
            this.PriceWithTax = 0;

            this.Tax = tax;

        }

        public decimal GetTaxTasa()
        {
            return (decimal)Tax.Tasa;
        }


    }
}
