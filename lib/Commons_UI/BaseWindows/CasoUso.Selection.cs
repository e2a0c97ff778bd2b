using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Commons.Interfaces;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        /// <summary>The single-selection window W; with clearFilteredItems the rows of its last search are emptied.</summary>
        protected static W GetSingle<E, W>(IIPointApp app, WaitCursorHelper wait, bool searchOnOpen, bool clearFilteredItems)
            where E : ISTEntity, new() where W : SingletonEntitySelectionWindow<E, W>
        {
            W w = SingletonEntitySelectionWindow<E, W>.GetSingle(app, wait, searchOnOpen);
            if (clearFilteredItems) w.ClearFilteredItems();
            return w;
        }
    }
}
