// Stand-in for DevExpress WPF docking (DevExpress.Xpf.Docking): a dock manager holding groups of panels shown as tabs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Layout.Core;

namespace DevExpress.Xpf.Layout.Core
{
    public enum DockType { None, Left, Top, Right, Bottom, Fill }
}

namespace DevExpress.Xpf.Docking.Base
{
    public class ItemEventArgs : RoutedEventArgs
    {
        public ItemEventArgs(BaseLayoutItem item) { Item = item; }
        public BaseLayoutItem Item { get; }
    }

    public class ItemCancelEventArgs : ItemEventArgs
    {
        public ItemCancelEventArgs(BaseLayoutItem item) : base(item) { }
        public bool Cancel { get; set; }
    }

    public class DockItemClosedEventArgs : ItemEventArgs
    {
        public DockItemClosedEventArgs(BaseLayoutItem item) : base(item) { }
    }

    public class DockItemCancelEventArgs : ItemCancelEventArgs
    {
        public DockItemCancelEventArgs(BaseLayoutItem item) : base(item) { }
    }

    public delegate void DockItemClosedEventHandler(object sender, DockItemClosedEventArgs e);
    public delegate void DockItemCancelEventHandler(object sender, DockItemCancelEventArgs e);
}

namespace DevExpress.Xpf.Docking
{
    /// <summary>Base of panels and groups.</summary>
    public abstract class BaseLayoutItem : ContentControl
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(object), typeof(BaseLayoutItem));
        public static readonly DependencyProperty CaptionImageProperty = DependencyProperty.Register("CaptionImage", typeof(ImageSource), typeof(BaseLayoutItem));
        public object Caption { get => GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public ImageSource CaptionImage { get => (ImageSource)GetValue(CaptionImageProperty); set => SetValue(CaptionImageProperty, value); }
        /// <summary>
        /// ShowCaption, the Allow flags, FloatOnDoubleClick, ShowPinButton and FloatSize are only
        /// stored in this stub. Nothing reads them except AllowClose, which decides once, when the
        /// item joins a group, whether its tab gets a close button. DevExpress uses these
        /// properties to show, enable or size the matching parts and actions.
        /// </summary>
        public bool ShowCaption { get; set; } = true;
        public bool AllowActivate { get; set; } = true;
        public bool AllowClose { get; set; } = true;
        public bool AllowDock { get; set; } = true;
        public bool AllowFloat { get; set; } = true;
        public bool AllowHide { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowRestore { get; set; } = true;
        public bool FloatOnDoubleClick { get; set; } = true;
        public bool ShowPinButton { get; set; } = true;
        public Size FloatSize { get; set; }

        /// <summary>The group that holds this item.</summary>
        public new LayoutGroup Parent { get; internal set; }
    }

    public class LayoutPanel : BaseLayoutItem { }

    public class DocumentPanel : LayoutPanel { }

    /// <summary>A group of items; shown side by side, or as tabs for a DocumentGroup.</summary>
    [ContentProperty("Items")]
    public class LayoutGroup : BaseLayoutItem
    {
        readonly Selector host;

        public LayoutGroup()
        {
            host = CreateHost();
            Content = host;
            Items.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                    foreach (BaseLayoutItem i in e.OldItems) { i.Parent = null; host.Items.Remove(host.Items.OfType<TabItem>().FirstOrDefault(t => t.Content == i)); }
                if (e.NewItems != null)
                    foreach (BaseLayoutItem i in e.NewItems)
                    {
                        i.Parent = this;
                        var caption = new ContentPresenter();
                        caption.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("Caption") { Source = i });
                        var header = new StackPanel { Orientation = Orientation.Horizontal, Children = { caption } };
                        if (i.AllowClose)
                        {
                            var close = new Button { Content = "x", Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0) };
                            close.Click += (bs, be) => Manager?.DockController.Close(i);
                            header.Children.Add(close);
                        }
                        host.Items.Add(new TabItem { Content = i, Header = header });
                    }
            };
            host.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource == host && (host.SelectedItem as TabItem)?.Content is BaseLayoutItem i) Manager?.Activate(i);
            };
        }

        /// <summary>
        /// Every LayoutGroup in this stub puts its items in tabs, with the tab strip at the bottom.
        /// In DevExpress, a plain LayoutGroup lays its children out side by side.
        /// </summary>
        protected virtual Selector CreateHost() => new TabControl { TabStripPlacement = Dock.Bottom };

        public ObservableCollection<BaseLayoutItem> Items { get; } = new ObservableCollection<BaseLayoutItem>();
        public int GetChildrenCount() => Items.Count;
        public bool Remove(BaseLayoutItem item) => Items.Remove(item);
        public void Add(BaseLayoutItem item) => Items.Add(item);

        internal DockLayoutManager Manager => Parent != null ? Parent.Manager : LogicalTreeHelper.GetParent(this) as DockLayoutManager;

        internal void Select(BaseLayoutItem item) => host.SelectedItem = host.Items.OfType<TabItem>().FirstOrDefault(t => t.Content == item);
    }

    public class DocumentGroup : LayoutGroup
    {
        protected override Selector CreateHost() => new TabControl();
    }

    /// <summary>Closes, docks and activates the items of a DockLayoutManager.</summary>
    public class DockController
    {
        readonly DockLayoutManager manager;
        internal DockController(DockLayoutManager manager) { this.manager = manager; }

        public bool Close(BaseLayoutItem item)
        {
            if (item == null || item.Parent == null) return false;
            var e = new DockItemCancelEventArgs(item);
            manager.RaiseDockItemClosing(e);
            if (e.Cancel) return false;
            item.Parent.Remove(item);
            if (item is LayoutPanel p) manager.ClosedPanels.Add(p);
            if (manager.ActiveDockItem == item) manager.ActiveDockItem = null;
            manager.RaiseDockItemClosed(new DockItemClosedEventArgs(item));
            return true;
        }

        /// <summary>
        /// This stub ignores the DockType argument and only moves the item into the target group,
        /// the target's group or LayoutRoot. DevExpress docks the item at the given side of the
        /// target.
        /// </summary>
        public bool Dock(BaseLayoutItem item, BaseLayoutItem target, DockType type)
        {
            var group = target as LayoutGroup ?? target?.Parent ?? manager.LayoutRoot;
            item.Parent?.Remove(item);
            manager.ClosedPanels.Remove(item as LayoutPanel);
            group.Add(item);
            return true;
        }

        public void Activate(BaseLayoutItem item) => manager.Activate(item);
    }

    /// <summary>Hosts a LayoutRoot group; keeps the active item and the closed panels.</summary>
    [ContentProperty("LayoutRoot")]
    public class DockLayoutManager : ContentControl
    {
        public static readonly DependencyProperty ActiveDockItemProperty = DependencyProperty.Register("ActiveDockItem", typeof(BaseLayoutItem), typeof(DockLayoutManager));

        public DockLayoutManager() { DockController = new DockController(this); }

        public LayoutGroup LayoutRoot { get => Content as LayoutGroup; set => Content = value; }
        public BaseLayoutItem ActiveDockItem { get => (BaseLayoutItem)GetValue(ActiveDockItemProperty); set => SetValue(ActiveDockItemProperty, value); }
        public DockController DockController { get; }
        public ObservableCollection<LayoutPanel> ClosedPanels { get; } = new ObservableCollection<LayoutPanel>();
        /// <summary>
        /// These action collections are only kept in this stub, and nothing applies them because it
        /// builds no context menus. DevExpress runs these actions on its item menus.
        /// </summary>
        public BarManagerActionCollection ContextMenuCustomizations { get; } = new BarManagerActionCollection();
        public BarManagerActionCollection LayoutControlItemContextMenuCustomizations { get; } = new BarManagerActionCollection();

        public event DockItemCancelEventHandler DockItemClosing;
        public event DockItemClosedEventHandler DockItemClosed;

        internal void RaiseDockItemClosing(DockItemCancelEventArgs e) => DockItemClosing?.Invoke(this, e);
        internal void RaiseDockItemClosed(DockItemClosedEventArgs e) => DockItemClosed?.Invoke(this, e);

        internal void Activate(BaseLayoutItem item)
        {
            if (ActiveDockItem == item) return;
            ActiveDockItem = item;
            item?.Parent?.Select(item);
        }

        /// <summary>All items under LayoutRoot, groups included.</summary>
        public BaseLayoutItem[] GetItems()
        {
            var list = new List<BaseLayoutItem>();
            void Walk(BaseLayoutItem i) { list.Add(i); if (i is LayoutGroup g) foreach (var c in g.Items) Walk(c); }
            if (LayoutRoot != null) Walk(LayoutRoot);
            return list.ToArray();
        }

        /// <summary>Writes the groups and the named panels with their captions.</summary>
        public void SaveLayoutToStream(Stream stream)
        {
            // This stub writes only the nesting of groups and panels with their names and
            // captions. DevExpress also saves sizes, dock positions and item states.
            XElement Save(BaseLayoutItem i) => new XElement(i is LayoutGroup ? "Group" : "Panel", new XAttribute("Name", i.Name ?? ""),
                new XAttribute("Caption", i.Caption?.ToString() ?? ""), (i as LayoutGroup)?.Items.Select(Save));
            new XDocument(LayoutRoot == null ? new XElement("Group") : Save(LayoutRoot)).Save(stream);
        }

        /// <summary>Creates the saved panels that are missing, by name, in their saved groups.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            // This stub never moves or removes existing items, and missing ones always come back
            // as a DocumentGroup or DocumentPanel. DevExpress puts named items back in their saved
            // places.
            if (LayoutRoot == null) LayoutRoot = new LayoutGroup();
            void Load(XElement x, LayoutGroup g)
            {
                foreach (var c in x.Elements())
                {
                    string name = (string)c.Attribute("Name");
                    var item = GetItems().FirstOrDefault(i => name != "" && i.Name == name);
                    if (item == null)
                    {
                        item = c.Name == "Group" ? new DocumentGroup() : (BaseLayoutItem)new DocumentPanel();
                        item.Name = name;
                        item.Caption = (string)c.Attribute("Caption");
                        g.Add(item);
                    }
                    if (item is LayoutGroup sub) Load(c, sub);
                }
            }
            Load(XDocument.Load(stream).Root, LayoutRoot);
        }
    }

    public static class DockLayoutManagerExtension
    {
        public static BaseLayoutItem GetItem(DockLayoutManager manager, string name) => manager.GetItems().FirstOrDefault(i => i.Name == name);
    }
}
