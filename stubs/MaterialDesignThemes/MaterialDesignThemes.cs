// Stand-in for MaterialDesignThemes: an icon control that shows a symbol for its Kind, and the hint text of an editor.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind { Plus, Delete, Close, ContentSave, ChevronLeft, ChevronRight }

    public class PackIcon : Control
    {
        static readonly Dictionary<PackIconKind, string> Symbols = new Dictionary<PackIconKind, string>
        {
            { PackIconKind.Plus, "+" }, { PackIconKind.Delete, "\u2716" }, { PackIconKind.Close, "\u2715" },
            { PackIconKind.ContentSave, "\u2714" }, { PackIconKind.ChevronLeft, "\u2039" }, { PackIconKind.ChevronRight, "\u203A" }
        };

        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(nameof(Kind), typeof(PackIconKind), typeof(PackIcon),
            new PropertyMetadata(PackIconKind.Plus, (d, e) => ((PackIcon)d).UpdateSymbol()));

        readonly TextBlock _symbol = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

        public PackIcon()
        {
            _symbol.SetBinding(TextBlock.ForegroundProperty, new System.Windows.Data.Binding(nameof(Foreground)) { Source = this });
            AddVisualChild(_symbol);
            UpdateSymbol();
        }

        public PackIconKind Kind { get => (PackIconKind)GetValue(KindProperty); set => SetValue(KindProperty, value); }

        /// <summary>
        /// Shows a text character for Kind in a TextBlock, while MaterialDesignThemes' PackIcon
        /// draws each kind as vector path data.
        /// </summary>
        void UpdateSymbol() => _symbol.Text = Symbols[Kind];

        protected override int VisualChildrenCount => 1;
        protected override Visual GetVisualChild(int index) => _symbol;
        protected override Size MeasureOverride(Size constraint) { _symbol.Measure(constraint); return _symbol.DesiredSize; }
        protected override Size ArrangeOverride(Size size) { _symbol.Arrange(new Rect(size)); return size; }
    }

    public static class HintAssist
    {
        /// <summary>The hint an editor shows while it is empty; shown here as the editor's tooltip.</summary>
        public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached("Hint", typeof(object), typeof(HintAssist),
            new PropertyMetadata(null, (d, e) => { if (d is FrameworkElement fe) fe.ToolTip = e.NewValue; }));

        public static void SetHint(DependencyObject element, object value) => element.SetValue(HintProperty, value);
        public static object GetHint(DependencyObject element) => element.GetValue(HintProperty);
    }
}
