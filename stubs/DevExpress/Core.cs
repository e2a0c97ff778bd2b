// Stand-in for DevExpress WPF core (DevExpress.Xpf.Core and its Native, ConditionalFormatting, Serialization parts).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Core
{
    public class TabControlSelectionChangedEventArgs : RoutedEventArgs
    {
        public TabControlSelectionChangedEventArgs(int oldIndex, int newIndex, object oldItem, object newItem)
        { OldSelectedIndex = oldIndex; NewSelectedIndex = newIndex; OldSelectedItem = oldItem; NewSelectedItem = newItem; }
        public int OldSelectedIndex { get; }
        public int NewSelectedIndex { get; }
        public object OldSelectedItem { get; }
        public object NewSelectedItem { get; }
    }

    public class TabControlSelectionChangingEventArgs : TabControlSelectionChangedEventArgs
    {
        public TabControlSelectionChangingEventArgs(int oldIndex, int newIndex, object oldItem, object newItem) : base(oldIndex, newIndex, oldItem, newItem) { }
        public bool Cancel { get; set; }
    }

    public delegate void TabControlSelectionChangedEventHandler(object sender, TabControlSelectionChangedEventArgs e);
    public delegate void TabControlSelectionChangingEventHandler(object sender, TabControlSelectionChangingEventArgs e);

    /// <summary>A TabControl whose SelectionChanging can cancel a change of tab.</summary>
    public class DXTabControl : TabControl
    {
        bool reverting;

        public new event TabControlSelectionChangedEventHandler SelectionChanged;
        public event TabControlSelectionChangingEventHandler SelectionChanging;

        /// <summary>
        /// DevExpress raises SelectionChanging before the tab changes. This stub raises it only
        /// after the base TabControl has switched and raised its own SelectionChanged routed event.
        /// A cancel then sets SelectedIndex back, which switches the tab a second time.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (reverting || e.OriginalSource != this) return;
            object oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            int oldIndex = oldItem == null ? -1 : Items.IndexOf(oldItem);
            var changing = new TabControlSelectionChangingEventArgs(oldIndex, SelectedIndex, oldItem, SelectedItem);
            SelectionChanging?.Invoke(this, changing);
            if (changing.Cancel)
            {
                reverting = true;
                SelectedIndex = oldIndex;
                reverting = false;
                return;
            }
            SelectionChanged?.Invoke(this, new TabControlSelectionChangedEventArgs(oldIndex, SelectedIndex, oldItem, SelectedItem));
        }
    }

    public class DXTabItem : TabItem { }

    /// <summary>A list of options to pick one from.</summary>
    public class RadioButtonList : ListBox { }

    public class SimpleButton : Button { }

    public static class ThemeManager
    {
        /// <summary>
        /// Setting ApplicationThemeName here only stores the name. DevExpress applies the named
        /// theme to the application's controls.
        /// </summary>
        public static string ApplicationThemeName { get; set; }
    }
}

namespace DevExpress.Xpf.Core.Native
{
    public static class LayoutHelper
    {
        /// <summary>The nearest visual (or logical) ancestor of type T, the element itself included.</summary>
        public static T FindParentObject<T>(DependencyObject child) where T : class
        {
            while (child != null && !(child is T))
                child = (child is Visual || child is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(child) : null) ?? LogicalTreeHelper.GetParent(child);
            return child as T;
        }
    }
}

namespace DevExpress.Xpf.Core.ConditionalFormatting
{
    public class ColorScaleFormat
    {
        public Color ColorMin { get; set; }
        public Color ColorMiddle { get; set; }
        public Color ColorMax { get; set; }
    }
}

namespace DevExpress.Xpf.Core.Serialization
{
    public static class DXSerializer
    {
        public static readonly DependencyProperty SerializationIDProperty = DependencyProperty.RegisterAttached("SerializationID", typeof(string), typeof(DXSerializer));
        public static void SetSerializationID(DependencyObject d, string value) => d.SetValue(SerializationIDProperty, value);
        public static string GetSerializationID(DependencyObject d) => (string)d.GetValue(SerializationIDProperty);
    }
}

namespace DevExpress.Mvvm.UI
{
    using System.Collections.Generic;

    public static class LayoutTreeHelper
    {
        /// <summary>All visual descendants, depth first.</summary>
        public static IEnumerable<DependencyObject> GetVisualChildren(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var c = VisualTreeHelper.GetChild(parent, i);
                yield return c;
                foreach (var d in GetVisualChildren(c)) yield return d;
            }
        }
    }
}
