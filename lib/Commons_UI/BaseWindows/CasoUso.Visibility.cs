using System.Windows;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        /// <summary>Visible when true; else Collapsed (or Hidden, keeping its place, when collapse is false).</summary>
        public Visibility BoolToVisibility(bool visible, bool collapse = true)
            => visible ? Visibility.Visible : collapse ? Visibility.Collapsed : Visibility.Hidden;
    }
}
