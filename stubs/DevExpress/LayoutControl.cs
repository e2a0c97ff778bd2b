// Stand-in for DevExpress WPF layout control (DevExpress.Xpf.LayoutControl): stacked groups of labelled items.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.LayoutControl
{
    /// <summary>
    /// Plain WPF panels that only hold layout settings and children; no DevExpress layout logic
    /// runs here.
    /// </summary>
    public enum LayoutGroupView { Group, GroupBox, Tabs }
    public enum LayoutItemLabelPosition { Left, Top }

    /// <summary>A group of items stacked by Orientation.</summary>
    public class LayoutGroup : StackPanel
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(LayoutGroup));
        public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register("IsCollapsed", typeof(bool), typeof(LayoutGroup),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public bool IsCollapsed { get => (bool)GetValue(IsCollapsedProperty); set => SetValue(IsCollapsedProperty, value); }
        public bool IsCollapsible { get; set; }
        public LayoutGroupView View { get; set; }
        /// <summary>
        /// ItemSpace and Padding are plain properties that this stub's layout never reads, unlike
        /// DevExpress, which spaces and pads items with them.
        /// </summary>
        public double ItemSpace { get; set; } = 4;
        public Thickness Padding { get; set; }
        public IEnumerable<FrameworkElement> GetVisibleChildren() => Children.OfType<FrameworkElement>().Where(c => c.Visibility != Visibility.Collapsed);
    }

    public class LayoutControl : LayoutGroup
    {
        public bool StretchContentHorizontally { get; set; }
    }

    public class FlowLayoutControl : WrapPanel { }

    /// <summary>A labelled item holding one control.</summary>
    public class LayoutItem : HeaderedContentControl
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(object), typeof(LayoutItem),
            new PropertyMetadata((d, e) => ((LayoutItem)d).Header = e.NewValue));
        public object Label { get => GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public object ActualLabel => Label;
        public LayoutItemLabelPosition LabelPosition { get; set; }
    }

    public class GroupBox : System.Windows.Controls.GroupBox { }
}
