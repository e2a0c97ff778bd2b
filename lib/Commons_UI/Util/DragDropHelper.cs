using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace IPoint.Commons.UI.Util
{
    public class DragDropEventArgs : EventArgs
    {
        public DragDropEventArgs(object dropTarget, object content)
        {
            DropTarget = dropTarget;
            Content = content;
        }

        public object DropTarget { get; }
        public object Content { get; }
    }

    public class DragDropCanStartDraggingArgs : EventArgs
    {
        public DragDropCanStartDraggingArgs(object draggedData) { DraggedData = draggedData; CanStart = true; }
        public object DraggedData { get; }
        public bool CanStart { get; set; }
    }

    public class DragDropCanDropArgs : EventArgs
    {
        public DragDropCanDropArgs(object draggedData) { DraggedData = draggedData; CanDrop = true; }
        public object DraggedData { get; }
        public bool CanDrop { get; set; }
    }

    /// <summary>
    /// Drags the items of a list marked IsDragSource onto an element marked IsDropTarget; the
    /// screen that listens to ItemDropped takes the dropped item.
    /// </summary>
    public static partial class DragDropHelper
    {
        const string Formato = "IPoint.DragDropHelper";
        static Point _inicio;
        static object _item, _arrastrado;
        static Popup _feedback;

        public static event EventHandler<DragDropEventArgs> ItemDropped;
        // Listeners may refuse to start a drag for the pressed item.
        public static event EventHandler<DragDropCanStartDraggingArgs> CanStartDragging;
        // Listeners may refuse a drop on the target under the mouse.
        public static event EventHandler<DragDropCanDropArgs> CanDrop;
        public static bool IsDragging { get; private set; }

        /// <summary>Forgets the screens listening, so only the next one to subscribe gets the drops.</summary>
        public static void ClearHelper() { ItemDropped = null; CanStartDragging = null; CanDrop = null; }

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDropHelper),
            new PropertyMetadata(false, (d, e) =>
            {
                if (!(d is UIElement u) || !(bool)e.NewValue) return;
                u.PreviewMouseLeftButtonDown += (s, a) => { _inicio = a.GetPosition(null); _item = (a.OriginalSource as FrameworkElement)?.DataContext; };
                u.PreviewMouseMove += (s, a) =>
                {
                    if (IsDragging || a.LeftButton != MouseButtonState.Pressed || _item == null) return;
                    var v = _inicio - a.GetPosition(null);
                    if (Math.Abs(v.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(v.Y) < SystemParameters.MinimumVerticalDragDistance) return;
                    var item = _item;
                    _item = null;
                    var args = new DragDropCanStartDraggingArgs(item);
                    CanStartDragging?.Invoke(u, args);
                    if (!args.CanStart) return;
                    // The source captures the mouse (no DragDrop.DoDragDrop), so the mouse moves still reach the screen while dragging.
                    _arrastrado = item;
                    IsDragging = Mouse.Capture(u, CaptureMode.SubTree);
                    if (IsDragging) _feedback = ShowFeedback(u, item);
                };
                u.PreviewMouseLeftButtonUp += (s, a) =>
                {
                    if (!IsDragging) return;
                    var item = _arrastrado;
                    Terminar(u);
                    var target = DropTargetAt(u, a);
                    if (target == null || !PuedeSoltar(target, item)) return;
                    a.Handled = true;
                    ItemDropped?.Invoke(target, new DragDropEventArgs(target, item));
                };
                u.LostMouseCapture += (s, a) => { if (IsDragging) Terminar(u); };
            }));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDropHelper), new PropertyMetadata(false));

        static void Terminar(UIElement source)
        {
            IsDragging = false;
            _arrastrado = null;
            if (_feedback != null) _feedback.IsOpen = false;
            _feedback = null;
            source.ReleaseMouseCapture();
        }

        // The element marked IsDropTarget under the mouse.
        static DependencyObject DropTargetAt(UIElement source, MouseEventArgs a)
        {
            var root = PresentationSource.FromVisual(source)?.RootVisual as UIElement;
            var d = root?.InputHitTest(a.GetPosition(root)) as DependencyObject;
            while (d != null && !GetIsDropTarget(d)) d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            return d;
        }

        static bool PuedeSoltar(object target, object item)
        {
            var args = new DragDropCanDropArgs(item);
            CanDrop?.Invoke(target, args);
            return args.CanDrop;
        }

        public static bool GetIsDragSource(DependencyObject d) => (bool)d.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(DependencyObject d, bool value) => d.SetValue(IsDragSourceProperty, value);
        public static bool GetIsDropTarget(DependencyObject d) => (bool)d.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(DependencyObject d, bool value) => d.SetValue(IsDropTargetProperty, value);
    }
}
