using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Editors;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>Wraps an editor and adds a button that empties it (sets its value to null).</summary>
    [ContentProperty("Editor")]
    public partial class NullComboBoxEditAdapter : ContentControl
    {
        readonly ContentPresenter _editor = new ContentPresenter();

        public NullComboBoxEditAdapter()
        {
            var clear = new Button { Content = "X", Width = 22, Margin = new Thickness(2, 2, 0, 2), ToolTip = "Sin valor" };
            clear.Click += (s, e) => { if (Editor is BaseEdit edit) edit.EditValue = null; };
            var panel = new DockPanel();
            DockPanel.SetDock(clear, Dock.Right);
            panel.Children.Add(clear);
            panel.Children.Add(_editor);
            Content = panel;
        }

        public FrameworkElement Editor
        {
            get => _editor.Content as FrameworkElement;
            set => _editor.Content = value;
        }

        /// <summary>The editor's value (null when emptied).</summary>
        public object Selected => (Editor as BaseEdit)?.EditValue;
    }
}
