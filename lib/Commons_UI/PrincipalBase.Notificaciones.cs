using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class PrincipalBase
    {
        /// <summary>Opens (or brings forward) what the menu item of this name opens.</summary>
        public void OpenMenuItem(string name, WaitCursorHelper wait) => MenuItem_Selected(GetMenuButtonItem(name), wait);
    }
}
