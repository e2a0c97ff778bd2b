using System.Windows.Controls;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>A caption over a field or a part of a screen.</summary>
    public class Header : Label
    {
        public Header() { Padding = new System.Windows.Thickness(2, 0, 2, 0); }
    }
}
