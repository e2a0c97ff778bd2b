using DevExpress.Xpf.Grid;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class EntitySelectionWindow<T>
    {
        /// <summary>The grid of the results.</summary>
        public GridControl MainGrid => SelectionControl?.Grid;
    }
}
