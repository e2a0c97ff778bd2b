/*
 * Wraps SKUEmpresaHelper and, when a bar sub-item is passed, adds one check item per helper column
 * so the user can show or hide each column.
 */
using System;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Entities;

namespace IPoint.Commons.UI
{
    /// <summary>The SKU columns of a grid, with a menu (showCategories) that shows or hides each of them.</summary>
    public partial class SKUEmpresaSelectionDataHelper : SKUEmpresaHelper
    {
        public SKUEmpresaSelectionDataHelper(GridControl grid, Func<int, SKUEmpresaSelectionData> selector) : base(grid, selector) { }

        public SKUEmpresaSelectionDataHelper(GridControl grid, BarSubItem showCategories, BarManager barManager, Func<int, SKUEmpresaSelectionData> selector)
            : base(grid, selector)
        {
            // Without a menu, the columns are still added by the base constructor; only the
            // toggles are skipped.
            if (showCategories == null) return;
            foreach (GridColumn c in Columns)
            {
                var item = new BarCheckItem { Content = c.Header, IsChecked = c.Visible };
                GridColumn column = c;
                // Each item sets only its own column's Visible. Columns added later through
                // SetColumnVisibile get no menu entry.
                item.CheckedChanged += (s, e) => column.Visible = item.IsChecked == true;
                // The bar manager is optional; when given, the item is also registered in its
                // Items.
                barManager?.Items.Add(item);
                showCategories.ItemLinks.Add(item);
            }
        }
    }
}
