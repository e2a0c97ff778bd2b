using DevExpress.Xpf.Grid;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class EntitySelectionWindow<T>
    {
        bool _showNew = true;

        /// <summary>Whether the window offers to create a new entity in its edit form (only where the app has one).</summary>
        public bool ShowNewEntityControl { get => _showNew && App?.HasEditForm(typeof(T)) == true; set { _showNew = value; SelectionControl?.RefreshActions(); } }

        /// <summary>The new action: opens the edit form on a new entity, then searches again.</summary>
        public void NewEntity(WaitCursorHelper wait)
        {
            EntityEditForm form = App.NewEditForm<T>();
            if (form != null && form.Select<T>(null, wait) && form.ShowPopup(ContainerWindow, wait)) Search(wait);
        }

        public void ExecuteSearch(WaitCursorHelper wait) => Search(wait);
    }
}
