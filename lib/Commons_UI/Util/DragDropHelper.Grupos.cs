using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IPoint.Commons.UI.Util
{
    public static partial class DragDropHelper
    {
        // A drag source may show the dragged item through this template while dragging.
        public static readonly DependencyProperty DragDropTemplateProperty = DependencyProperty.RegisterAttached("DragDropTemplate", typeof(DataTemplate), typeof(DragDropHelper));
        // An element with a group takes drops, as IsDropTarget.
        public static readonly DependencyProperty DropTargetGroupProperty = DependencyProperty.RegisterAttached("DropTargetGroup", typeof(string), typeof(DragDropHelper),
            new PropertyMetadata(null, (d, e) =>
            {
                if (!(d is UIElement u) || string.IsNullOrEmpty(e.NewValue as string)) return;
                SetIsDropTarget(u, true);
                u.DragOver += (s, a) => { if (a.Data.GetDataPresent(Formato)) { a.Effects = GetDragCursor(u); a.Handled = true; } };
            }));
        // Drop effect (cursor) shown over a drop target.
        public static readonly DependencyProperty DragCursorProperty = DependencyProperty.RegisterAttached("DragCursor", typeof(DragDropEffects), typeof(DragDropHelper), new PropertyMetadata(DragDropEffects.Copy));

        public static DataTemplate GetDragDropTemplate(DependencyObject d) => (DataTemplate)d.GetValue(DragDropTemplateProperty);
        public static void SetDragDropTemplate(DependencyObject d, DataTemplate value) => d.SetValue(DragDropTemplateProperty, value);
        public static string GetDropTargetGroup(DependencyObject d) => (string)d.GetValue(DropTargetGroupProperty);
        public static void SetDropTargetGroup(DependencyObject d, string value) => d.SetValue(DropTargetGroupProperty, value);
        public static DragDropEffects GetDragCursor(DependencyObject d) => (DragDropEffects)d.GetValue(DragCursorProperty);
        public static void SetDragCursor(DependencyObject d, DragDropEffects value) => d.SetValue(DragCursorProperty, value);

        static Popup ShowFeedback(UIElement source, object item)
        {
            var t = GetDragDropTemplate(source);
            if (t == null) return null;
            var p = new Popup { Placement = PlacementMode.Mouse, AllowsTransparency = true, IsHitTestVisible = false,
                Child = new ContentPresenter { Content = item, ContentTemplate = t } };
            p.IsOpen = true;
            return p;
        }
    }
}
