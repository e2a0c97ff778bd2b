using DevExpress.Xpf.Grid;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class EntitySelectionWindow<T>
    {
        /// <summary>Whether the window offers to create a new entity; the base window offers none.</summary>
        public bool ShowNewEntityControl { get; set; }

        public void ExecuteSearch(WaitCursorHelper wait) => Search(wait);
    }
}
