using System.Windows;

namespace IPoint.Commons.UI.BaseWindows
{
    public partial class CasoUso
    {
        /// <summary>Visible for true; for false Collapsed (collapse) or Hidden (keeps its room).</summary>
        public Visibility BoolToVisibility(bool visible, bool collapse = true)
            => visible ? Visibility.Visible : collapse ? Visibility.Collapsed : Visibility.Hidden;
    }
}
