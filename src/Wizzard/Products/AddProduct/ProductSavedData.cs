/*
 * A plain holder for choices made while adding a product: two selection indexes, category values,
 * nullable TalleriaID and ProviderID, billing flags, a web channels flag and the selected Talle
 * items.
 */
using IPoint.Entities;
using System.Collections.Generic;

namespace BeldeVik.Wizzard.Products.AddProduct
{
    public class ProductSavedData
    {
        public int UnidadGestionIndex { get; set; }
        public TrackableCollection<ValorCategoria> CategorySelections { get; set; }
        public long? TalleriaID { get; set; }
        public long? ProviderID { get; set; }
        public bool ChangePriceAtBilling { get; set; }
        public bool ChangeDescriptionAtBilling { get; set; }
        public int TaxIndex { get; set; }
        public bool WebChannelsEnabled { get; set; }
        public List<Talle> SelectedTalles { get; set; }
    }
}
