/*
 * A drop-down picker that shows a toggle button and, while it is checked, a popup holding a
 * TreeView built from ItemsSource. BuildTree runs on every ItemsSource change. It clears the tree,
 * may add an empty entry, and builds nodes recursively through CreateNode, which reads display
 * text and children by reflection on property names. Choosing a selectable node while the popup is
 * open writes the node's Tag into SelectedItem and closes the popup. The SelectedItem callback
 * then updates the button text and raises SelectedItemChanged. The path and level properties are
 * read only inside BuildTree, so changing them after ItemsSource leaves the tree as it was built.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>
    /// Event data carrying the SelectedItem value before and after a change.
    /// </summary>
    public class SelectedItemChangeEventArgs : EventArgs
    {
        public SelectedItemChangeEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public delegate void SelectedItemChangeEventHandler(object sender, SelectedItemChangeEventArgs e);

    /// <summary>
    /// A combo whose drop-down is a tree: roots come from ItemsSource, their children from the
    /// property ItemsPath, deeper levels from SubItemsPath. Items above FirstEnabledLevel can only be opened.
    /// </summary>
    public class ComboBoxTree : ContentControl
    {
        public enum NullItemEnum { NullAllowed, NullNotAllowedForUser }

        /// <summary>
        /// Binds two-way by default; the callback passes old and new values to
        /// OnSelectedItemChanged, so changes made by code or by a binding also refresh the button
        /// and raise the event.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(ComboBoxTree),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ComboBoxTree)d).OnSelectedItemChanged(e.OldValue, e.NewValue)));
        /// <summary>
        /// Any assignment, null included, rebuilds the whole tree; a null source leaves only the
        /// optional empty entry.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ComboBoxTree),
            new PropertyMetadata(null, (d, e) => ((ComboBoxTree)d).BuildTree()));

        readonly ToggleButton _button = new ToggleButton { HorizontalContentAlignment = HorizontalAlignment.Left };
        /// <summary>
        /// StaysOpen false closes the popup on a click outside it; the Closed handler below then
        /// resets the button.
        /// </summary>
        readonly Popup _popup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom };
        readonly TreeView _tree = new TreeView();

        public ComboBoxTree()
        {
            _popup.PlacementTarget = _button;
            _popup.Child = new Border { BorderThickness = new Thickness(1), BorderBrush = System.Windows.Media.Brushes.Gray, Child = _tree };
            // Sizes are taken each time the popup opens, so the tree is at least as wide as the
            // control and a new ComboMaxHeight applies from the next opening.
            _button.Checked += (s, e) => { _tree.MaxHeight = ComboMaxHeight; _tree.MinWidth = ActualWidth; _popup.IsOpen = true; };
            // Unchecking keeps the toggle in step with the popup; otherwise the next click would
            // uncheck the button instead of raising Checked and reopening.
            _popup.Closed += (s, e) => _button.IsChecked = false;
            _tree.SelectedItemChanged += Tree_SelectedItemChanged;
            var grid = new Grid();
            grid.Children.Add(_button);
            grid.Children.Add(_popup);
            Content = grid;
        }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string ItemDisplayPath { get; set; }
        public string SubItemDisplayPath { get; set; }
        public string ItemsPath { get; set; } = "Items";
        public string SubItemsPath { get; set; } = "Subitems";
        /// <summary>The first tree level (0 = roots) whose items can be chosen.</summary>
        public int FirstEnabledLevel { get; set; }
        public double ComboMaxHeight { get; set; } = 300;
        public bool IsNulleable { get; set; } = true;
        public NullItemEnum NullItem { get; set; }

        public event SelectedItemChangeEventHandler SelectedItemChanged;

        /// <summary>
        /// Looks up a public property of the item's runtime type by name; an empty path, a null
        /// item or a missing property gives null, and callers then fall back to the item itself.
        /// </summary>
        static object Prop(object item, string path) => string.IsNullOrEmpty(path) || item == null ? null : item.GetType().GetProperty(path)?.GetValue(item);

        string Text(object item, int level)
        {
            if (item == null) return "";
            // The null-coalescing operator binds tighter than the conditional, so deeper levels
            // use SubItemDisplayPath, or ItemDisplayPath when that is null; e.g. a level-2 item
            // with SubItemDisplayPath null and ItemDisplayPath "Nombre" shows its Nombre, or its
            // ToString() if it has no such property.
            return (Prop(item, level == 0 ? ItemDisplayPath : SubItemDisplayPath ?? ItemDisplayPath) ?? item).ToString();
        }

        // The chosen item may be of any level.
        string Display(object item) => item == null ? "" : (Prop(item, ItemDisplayPath) ?? Prop(item, SubItemDisplayPath) ?? item).ToString();

        void BuildTree()
        {
            _tree.Items.Clear();
            // The empty entry lets the user clear the choice, unless that is reserved to code.
            if (IsNulleable && NullItem == NullItemEnum.NullAllowed)
                _tree.Items.Add(new TreeViewItem { Header = "", Tag = null });
            if (ItemsSource != null)
                foreach (var item in ItemsSource) _tree.Items.Add(CreateNode(item, 0));
            // The items changed even though SelectedItem may not have, so the button text is
            // recomputed here.
            _button.Content = Display(SelectedItem);
        }

        TreeViewItem CreateNode(object item, int level)
        {
            var node = new TreeViewItem { Header = Text(item, level), Tag = item };
            // With FirstEnabledLevel 1, roots can still be expanded but are not focusable, and
            // Tree_SelectedItemChanged ignores them; their children can be chosen.
            if (level < FirstEnabledLevel) node.Focusable = false;
            // Roots take children from ItemsPath and every deeper level from SubItemsPath; a
            // string value is skipped because a string is itself IEnumerable of characters.
            if (Prop(item, level == 0 ? ItemsPath : SubItemsPath) is IEnumerable children && !(children is string))
                foreach (var c in children) node.Items.Add(CreateNode(c, level + 1));
            return node;
        }

        void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Ignores selection changes while the popup is closed, such as those caused by
            // rebuilding the tree, and on non-focusable levels; the empty entry has Tag null, so
            // choosing it clears SelectedItem.
            if (!(e.NewValue is TreeViewItem node) || !node.Focusable || !_popup.IsOpen) return;
            SelectedItem = node.Tag;
            // Closing fires Popup.Closed, which unchecks the button.
            _popup.IsOpen = false;
        }

        void OnSelectedItemChanged(object oldValue, object newValue)
        {
            _button.Content = Display(newValue);
            SelectedItemChanged?.Invoke(this, new SelectedItemChangeEventArgs(oldValue, newValue));
        }
    }
}
