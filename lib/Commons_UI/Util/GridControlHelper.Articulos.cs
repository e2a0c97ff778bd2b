/*
 * Collects the rows the grid shows, in visible order, by walking visible indexes from zero until
 * the grid returns no row handle for an index.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.Util
{
    public static partial class GridControlHelper
    {
        /// <summary>The rows the grid shows (after its filter), in their order, as T.</summary>
        public static List<T> GetVisibleRows<T>(GridControl grid) where T : class
        {
            var rows = new List<T>();
            for (int i = 0; ; i++)
            {
                int handle = grid.GetRowHandleByVisibleIndex(i);
                if (handle == DataControlBase.InvalidRowHandle) break;
                // A row whose object is not a T is skipped, so the list can be shorter than the
                // number of visible rows.
                if (grid.GetRow(handle) is T row) rows.Add(row);
            }
            return rows;
        }
    }
}
