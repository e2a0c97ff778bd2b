// Stand-in for DevExpress WPF bars (DevExpress.Xpf.Bars): items, links, bars and containers as plain WPF classes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Utils;

namespace DevExpress.Xpf.Bars
{
    public enum GlyphSize { Default, Small, Large, Custom }
    public enum BarItemDisplayMode { Default, Content, ContentAndGlyph }
    public enum BarItemAlignment { Default, Near, Far }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    static class Dp
    {
        public static DependencyProperty Reg<TOwner, T>(string name, T def = default(T)) =>
            DependencyProperty.Register(name, typeof(T), typeof(TOwner), new FrameworkPropertyMetadata(def));
    }

    /// <summary>Base of the bar items: holds caption, glyphs and command, and raises ItemClick.</summary>
    [ContentProperty("Content")]
    public abstract class BarItem : FrameworkContentElement
    {
        public static readonly DependencyProperty ContentProperty = Dp.Reg<BarItem, object>("Content");
        public static readonly DependencyProperty ContentTemplateProperty = Dp.Reg<BarItem, DataTemplate>("ContentTemplate");
        /// <summary>
        /// BarRenderer in this stub never reads Glyph or LargeGlyph, so items show only their
        /// Content. DevExpress bar items display their glyphs.
        /// </summary>
        public static readonly DependencyProperty GlyphProperty = Dp.Reg<BarItem, ImageSource>("Glyph");
        public static readonly DependencyProperty LargeGlyphProperty = Dp.Reg<BarItem, ImageSource>("LargeGlyph");
        public static readonly DependencyProperty HintProperty = Dp.Reg<BarItem, object>("Hint");
        public static readonly DependencyProperty CommandProperty = Dp.Reg<BarItem, ICommand>("Command");
        public static readonly DependencyProperty CommandTargetProperty = Dp.Reg<BarItem, IInputElement>("CommandTarget");
        public static readonly DependencyProperty IsVisibleProperty = Dp.Reg<BarItem, bool>("IsVisible", true);

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public ImageSource Glyph { get => (ImageSource)GetValue(GlyphProperty); set => SetValue(GlyphProperty, value); }
        public ImageSource LargeGlyph { get => (ImageSource)GetValue(LargeGlyphProperty); set => SetValue(LargeGlyphProperty, value); }
        public object Hint { get => GetValue(HintProperty); set => SetValue(HintProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public IInputElement CommandTarget { get => (IInputElement)GetValue(CommandTargetProperty); set => SetValue(CommandTargetProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public string CategoryName { get; set; }

        /// <summary>The links that show this item.</summary>
        public ObservableCollection<BarItemLink> Links { get; } = new ObservableCollection<BarItemLink>();

        public event ItemClickEventHandler ItemClick;

        public virtual BarItemLink CreateLink() => new BarItemLink { Item = this };

        /// <summary>Runs the command and raises ItemClick, as a click on a link does.</summary>
        public virtual void PerformClick(BarItemLink link = null)
        {
            var e = new ItemClickEventArgs(this, link);
            ItemClick?.Invoke(this, e);
            if (Command is RoutedCommand rc) { if (rc.CanExecute(null, CommandTarget)) rc.Execute(null, CommandTarget); }
            else if (Command?.CanExecute(null) == true) Command.Execute(null);
        }
    }

    public class BarButtonItem : BarItem
    {
        public override BarItemLink CreateLink() => new BarButtonItemLink { Item = this };
    }

    public class BarStaticItem : BarItem
    {
        public override BarItemLink CreateLink() => new BarStaticItemLink { Item = this };
    }

    public class BarCheckItem : BarItem
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(BarCheckItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BarCheckItem)d).CheckedChanged?.Invoke(d, new ItemClickEventArgs((BarItem)d, null))));
        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public bool CloseSubMenuOnClick { get; set; } = true;
        public event ItemClickEventHandler CheckedChanged;

        public override void PerformClick(BarItemLink link = null)
        {
            IsChecked = IsChecked != true;
            base.PerformClick(link);
        }
        internal void PerformClickCore(BarItemLink link) => base.PerformClick(link);
        public override BarItemLink CreateLink() => new BarCheckItemLink { Item = this };
    }

    [ContentProperty("ItemLinks")]
    public class BarSubItem : BarItem
    {
        public BarSubItem() { ItemLinks = new BarItemLinkCollection(this); }
        public BarItemLinkCollection ItemLinks { get; }
        public override BarItemLink CreateLink() => new BarSubItemLink { Item = this };
    }

    public class BarEditItem : BarItem
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(BarEditItem),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BarEditItem)d).EditValueChanged?.Invoke(d, new RoutedEventArgs())));
        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
        public event RoutedEventHandler EditValueChanged;
        public double EditWidth { get; set; } = double.NaN;
        public DataTemplate EditTemplate { get; set; }
    }

    /// <summary>Base of the entries of an ItemLinks collection.</summary>
    public abstract class BarItemLinkBase : FrameworkContentElement
    {
        /// <summary>The collection that holds this link.</summary>
        public BarItemLinkCollection Links { get; internal set; }
        public BarItemAlignment Alignment { get; set; }
    }

    public class BarItemLinkSeparator : BarItemLinkBase { }

    /// <summary>A link shows a BarItem in a bar or menu; it finds the item by BarItemName in its BarManager.</summary>
    public class BarItemLink : BarItemLinkBase
    {
        BarItem item;
        public string BarItemName { get; set; }
        public BarItem Item
        {
            get
            {
                if (item == null && BarItemName != null && Links?.Owner?.Parent is BarManager m) Item = m.FindItem(BarItemName);
                return item;
            }
            set { item?.Links.Remove(this); item = value; if (item != null && !item.Links.Contains(this)) item.Links.Add(this); }
        }
        public BarItemDisplayMode BarItemDisplayMode { get; set; }
        public Dock UserGlyphAlignment { get; set; }
        public GlyphSize UserGlyphSize { get; set; }
    }

    public class BarButtonItemLink : BarItemLink { }
    public class BarCheckItemLink : BarItemLink { }
    public class BarStaticItemLink : BarItemLink { }
    public class BarSubItemLink : BarItemLink { }

    public class BarItemLinkCollection : ObservableCollection<BarItemLinkBase>
    {
        public BarItemLinkCollection(FrameworkContentElement owner = null) { Owner = owner; }
        /// <summary>The bar or sub item that holds the links.</summary>
        internal FrameworkContentElement Owner { get; }
        protected override void InsertItem(int index, BarItemLinkBase item) { base.InsertItem(index, item); item.Links = this; }
        protected override void RemoveItem(int index) { this[index].Links = null; base.RemoveItem(index); }

        /// <summary>Adds a new link to the item and returns it.</summary>
        public BarItemLink Add(BarItem item)
        {
            var link = item.CreateLink();
            Add(link);
            return link;
        }
    }

    public class BarItemCollection : ObservableCollection<BarItem> { }
    public class BarCollection : ObservableCollection<Bar> { }

    /// <summary>Actions a menu customization collection takes besides items.</summary>
    public abstract class BarItemLinkActionBase : FrameworkContentElement
    {
        public static readonly DependencyProperty ItemLinkIndexProperty = DependencyProperty.RegisterAttached("ItemLinkIndex", typeof(int), typeof(BarItemLinkActionBase), new PropertyMetadata(-1));
        public int ItemLinkIndex { get => (int)GetValue(ItemLinkIndexProperty); set => SetValue(ItemLinkIndexProperty, value); }
    }

    /// <summary>
    /// No code in this stub applies these actions, so a RemoveBarItemLinkAction leaves every link
    /// in place. In DevExpress it removes the link at its ItemLinkIndex.
    /// </summary>
    public class RemoveBarItemLinkAction : BarItemLinkActionBase { }

    /// <summary>Holds the items and actions that customize a context menu.</summary>
    public class BarManagerActionCollection : ObservableCollection<object> { }

    public class BarDockInfo : DependencyObject
    {
        public string ContainerName { get; set; }
    }

    /// <summary>Markup extension {dxb:DockInfo ContainerName=...}.</summary>
    public class DockInfoExtension : MarkupExtension
    {
        public string ContainerName { get; set; }
        public override object ProvideValue(IServiceProvider serviceProvider) => new BarDockInfo { ContainerName = ContainerName };
    }

    public class BarVisibileChangedEventArgs : EventArgs
    {
        public BarVisibileChangedEventArgs(bool newValue) { NewValue = newValue; }
        public bool NewValue { get; }
    }

    /// <summary>A bar: its links are shown in the BarContainerControl named by DockInfo.ContainerName.</summary>
    [ContentProperty("Items")]
    public class Bar : FrameworkContentElement
    {
        bool visible = true;

        public Bar()
        {
            ItemLinks = new BarItemLinkCollection(this);
            // Items declared inline in a bar are shown through links of their own.
            Items.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (object o in e.NewItems)
                        if (o is BarItem i) ItemLinks.Add(i); else ItemLinks.Add((BarItemLinkBase)o);
            };
        }

        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();
        public string Caption { get; set; }
        public BarDockInfo DockInfo { get; set; } = new BarDockInfo();
        public BarItemLinkCollection ItemLinks { get; }
        /// <summary>
        /// UseWholeRow, AllowQuickCustomization, AllowCustomizationMenu, ShowDragWidget and
        /// GlyphSize are only stored in this stub, and no shown code reads them. DevExpress applies
        /// them to the bar's layout and customization.
        /// </summary>
        public DefaultBoolean UseWholeRow { get; set; }
        public DefaultBoolean AllowQuickCustomization { get; set; }
        public bool AllowCustomizationMenu { get; set; } = true;
        public bool ShowDragWidget { get; set; } = true;
        public GlyphSize GlyphSize { get; set; }
        /// <summary>
        /// Setting Visible here only raises VisibleChanged, and the toolbar built for the bar stays
        /// on screen. In DevExpress, hiding a bar removes it from its container.
        /// </summary>
        public bool Visible
        {
            get => visible;
            set { if (visible == value) return; visible = value; VisibleChanged?.Invoke(this, new BarVisibileChangedEventArgs(value)); }
        }
        public event EventHandler<BarVisibileChangedEventArgs> VisibleChanged;
    }

    /// <summary>Holds the items and bars of a window part; its Content is the part's visual content.</summary>
    public class BarManager : ContentControl
    {
        public BarManager()
        {
            Items.CollectionChanged += Logical;
            Bars.CollectionChanged += Logical;
        }

        void Logical(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null) foreach (object o in e.OldItems) RemoveLogicalChild(o);
            if (e.NewItems != null) foreach (object o in e.NewItems) AddLogicalChild(o);
        }

        public BarItemCollection Items { get; } = new BarItemCollection();
        public BarCollection Bars { get; } = new BarCollection();
        /// <summary>
        /// CreateStandardLayout is only stored in this stub. When it is true, DevExpress creates
        /// bar containers on the four sides of the manager's content.
        /// </summary>
        public bool CreateStandardLayout { get; set; }

        /// <summary>Resolves the links' BarItemName against Items.</summary>
        public BarItem FindItem(string name) => Items.FirstOrDefault(i => i.Name == name);
    }

    /// <summary>Place where the bars whose DockInfo.ContainerName matches its Name are shown.</summary>
    public class BarContainerControl : ContentControl
    {
        public BarContainerControl()
        {
            // The container here is filled only on a Loaded that finds Content null, so in
            // practice it is filled once, from the bars present at that moment. Bars added,
            // removed or re-docked later are not shown. DevExpress keeps its containers in step
            // with the bars.
            Loaded += (s, e) =>
            {
                if (Content != null || string.IsNullOrEmpty(Name)) return;
                DependencyObject d = this;
                while (d != null && !(d is BarManager)) d = LogicalTreeHelper.GetParent(d) ?? VisualTreeHelper.GetParent(d);
                if (!(d is BarManager m)) return;
                var tray = new ToolBarTray();
                foreach (var bar in m.Bars.Where(b => b.DockInfo?.ContainerName == Name))
                    tray.ToolBars.Add(BarRenderer.CreateToolBar(bar.ItemLinks));
                Content = tray;
            };
        }
    }

    /// <summary>A single toolbar with its items declared inline.</summary>
    [ContentProperty("Items")]
    public class ToolBarControl : ContentControl
    {
        public ToolBarControl()
        {
            Loaded += (s, e) => { if (Content == null) Content = BarRenderer.CreateToolBar(Items.Select(i => (BarItemLinkBase)i.CreateLink())); };
        }
        public BarItemCollection Items { get; } = new BarItemCollection();
        public bool AllowCustomizationMenu { get; set; } = true;
        public bool ShowDragWidget { get; set; } = true;
    }

    /// <summary>Builds plain WPF controls for bar links; a click runs BarItem.PerformClick.</summary>
    static class BarRenderer
    {
        public static ToolBar CreateToolBar(IEnumerable<BarItemLinkBase> links)
        {
            var bar = new ToolBar();
            foreach (var l in links)
            {
                var item = (l as BarItemLink)?.Item;
                if (l is BarItemLinkSeparator) bar.Items.Add(new Separator());
                else if (item != null) bar.Items.Add(Create(item, (BarItemLink)l));
            }
            return bar;
        }

        static FrameworkElement Create(BarItem item, BarItemLink link)
        {
            FrameworkElement c;
            switch (item)
            {
                case BarCheckItem check:
                    var t = new ToggleButton();
                    t.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsChecked") { Source = check, Mode = BindingMode.TwoWay });
                    t.Click += (s, e) => check.PerformClickCore(link);
                    c = t;
                    break;
                case BarSubItem sub:
                    c = new Menu { Items = { CreateMenuItem(sub, link) } };
                    break;
                case BarEditItem edit:
                    c = new StackPanel { Orientation = Orientation.Horizontal, Children = { new Label { Content = edit.Content },
                        new ContentPresenter { Content = edit, ContentTemplate = edit.EditTemplate, Width = edit.EditWidth } } };
                    break;
                case BarButtonItem button:
                    var b = new Button();
                    b.SetBinding(ContentControl.ContentProperty, new Binding("Content") { Source = item });
                    b.SetBinding(FrameworkElement.ToolTipProperty, new Binding("Hint") { Source = item });
                    b.Click += (s, e) => item.PerformClick(link);
                    c = b;
                    break;
                default:
                    var p = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center };
                    p.SetBinding(ContentPresenter.ContentProperty, new Binding("Content") { Source = item });
                    p.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding("ContentTemplate") { Source = item });
                    c = p;
                    break;
            }
            // The enabled state follows only the item's IsEnabled. In this stub, a Command whose
            // CanExecute is false does not disable the control, and a click then only raises
            // ItemClick. In DevExpress the item follows its command's CanExecute.
            c.SetBinding(UIElement.IsEnabledProperty, new Binding("IsEnabled") { Source = item });
            c.SetBinding(UIElement.VisibilityProperty, new Binding("IsVisible") { Source = item, Converter = new BooleanToVisibilityConverter() });
            return c;
        }

        /// <summary>A menu entry bound to its item; a sub item's entries follow its links, to any depth.</summary>
        static MenuItem CreateMenuItem(BarItem item, BarItemLink link)
        {
            var mi = new MenuItem();
            mi.SetBinding(HeaderedItemsControl.HeaderProperty, new Binding("Content") { Source = item });
            mi.SetBinding(UIElement.IsEnabledProperty, new Binding("IsEnabled") { Source = item });
            mi.SetBinding(UIElement.VisibilityProperty, new Binding("IsVisible") { Source = item, Converter = new BooleanToVisibilityConverter() });
            if (item is BarSubItem sub)
            {
                NotifyCollectionChangedEventHandler fill = (s, e) =>
                {
                    mi.Items.Clear();
                    foreach (var l in sub.ItemLinks)
                        if (l is BarItemLinkSeparator) mi.Items.Add(new Separator());
                        else if (l is BarItemLink sl && sl.Item != null) mi.Items.Add(CreateMenuItem(sl.Item, sl));
                };
                sub.ItemLinks.CollectionChanged += fill;
                fill(null, null);
            }
            else mi.Click += (s, e) => item.PerformClick(link);
            return mi;
        }
    }
}
