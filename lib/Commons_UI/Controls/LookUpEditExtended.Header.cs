/*
 * Gives LookUpEditExtended a Header property. The first change wraps the editor's content in a
 * DockPanel, with a ContentPresenter docked on top and the former content filling the rest. Later
 * changes only replace the presenter's content.
 */
using System.Windows;
using System.Windows.Controls;

namespace IPoint.Commons.UI.Controls
{
    public partial class LookUpEditExtended
    {
        // A caption shown above the combo.
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(LookUpEditExtended),
            new PropertyMetadata(null, (d, e) => ((LookUpEditExtended)d).ShowHeader(e.NewValue)));

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }

        ContentPresenter _header;

        void ShowHeader(object header)
        {
            // The panel is built only once; the callback runs only on a real change, so setting
            // null while the value is still the default null builds nothing.
            if (_header == null)
            {
                // Inner is read before Host runs, so the element taken here is the one placed
                // below the header.
                var inner = Inner;
                var panel = new DockPanel();
                Host(panel, Box);
                _header = new ContentPresenter();
                DockPanel.SetDock(_header, Dock.Top);
                panel.Children.Add(_header);
                panel.Children.Add(inner);
            }
            _header.Content = header;
        }
    }
}
