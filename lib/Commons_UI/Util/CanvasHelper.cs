using System.Windows;
using System.Windows.Controls;

namespace IPoint.Commons.UI.Util
{
    /// <summary>Places an element inside its Canvas by its distance to the canvas's edges.</summary>
    public static class CanvasHelper
    {
        public static void SetCanvasRight(UIElement element, double value) => Canvas.SetRight(element, value);
        public static void SetCanvasBottom(UIElement element, double value) => Canvas.SetBottom(element, value);
    }
}
