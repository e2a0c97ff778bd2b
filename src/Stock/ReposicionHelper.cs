/*
 * Extension methods that read a pivot grid cell's context: whether its column belongs to the
 * origin branch, which SKUSucursal record matches its branch and SKU, and how many units the size
 * curve assigns to the SKU's size. Branch data is read by the cell's column index and SKU data by
 * its row index. Records are looked up in static collections on ReposicionLocales. Each method
 * returns false or null when a field, collection or match is missing.
 */
using DevExpress.Xpf.PivotGrid;
using DevExpress.Xpf.PivotGrid.Internal;
using IPoint.Entities;
using System.Linq;

namespace BeldeVik.Stock
{
    internal static class ReposicionHelper
    {
        #region Methods

        public static bool IsReposicionSucursalOrigen(this CellsAreaItem item)
        {
            // Any field value that is not a bool, including null, yields false.
            if (item.PivotGrid.GetFieldValue(item.PivotGrid.Fields["IsSucursalOrigen"], item.ColumnIndex) is bool result)
                return result;
            return false;
        }

        public static SKUSucursal GetSKUSucursal(this CellsAreaItem item)
        {
            if (ReposicionLocales.SKUsSucursal == null)
                return null;

            // The SKU field is found by its Name property, while the branch field goes through the
            // Fields indexer.
            PivotGridField fieldSKU = item.PivotGrid.Fields.Where(x => x.Name.Equals("FieldSKU")).ToList().FirstOrDefault();
            
            if (fieldSKU == null)
                return null;

            Sucursal sucursal = item.PivotGrid.GetFieldValue(item.PivotGrid.Fields["Sucursal"], item.ColumnIndex) as Sucursal;
            SKUEmpresaSelectionData sku = item.PivotGrid.GetFieldValue(fieldSKU, item.RowIndex) as SKUEmpresaSelectionData;
            if (sucursal != null && sku != null)
                return ReposicionLocales.SKUsSucursal.Where(x => x.IDSucursal == sucursal.ID && x.IDSKUEmpresa == sku.ID).FirstOrDefault();
            return null;
        }

        public static double? GetCurvaTallesSKUCantidad(this CellsAreaItem item)
        {
            if (ReposicionLocales.CurvasTalles == null)
                return null;

            PivotGridField fieldSKU = item.PivotGrid.Fields.Where(x => x.Name.Equals("FieldSKU")).ToList().FirstOrDefault();

            if (fieldSKU == null)
                return null;

            SKUEmpresaSelectionData sku = item.PivotGrid.GetFieldValue(fieldSKU, item.RowIndex) as SKUEmpresaSelectionData;
            if (sku != null)
            {
                // The first size curve whose products include the SKU's product is used. Its item
                // for the SKU's size then supplies the quantity.
                CurvaTalles curvaTalles = ReposicionLocales.CurvasTalles.Where(x => x.Productos.Select(p => p.ID).Contains(sku.IDProducto)).FirstOrDefault();
                if (curvaTalles != null)
                {
                    CurvaTallesItem tallaSKU = curvaTalles.Items.Where(x => x.IDTalle == sku.IDTalle).FirstOrDefault();
                    if (tallaSKU != null)
                        return tallaSKU.Cantidad;
                }
            }
            // Any missing link returns null, which the background converter treats as a factor of
            // 1.
            return null;
        }

        #endregion
    }
}
