// Stand-in for DevExpress WPF editors (DevExpress.Xpf.Editors): each editor hosts a plain WPF control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Xpf.Editors.Popups;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.XtraEditors.DXErrorProvider;
using R = DevExpress.AUtil;

namespace DevExpress.Xpf.Editors
{
    public enum MaskType { None, Simple, Regular, RegEx, Numeric, DateTime, DateTimeAdvancingCaret, TimeSpan }
    public enum EditorPlacement { None, EditBox, Popup }

    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        public object NewValue { get; }
    }
    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    public class EditValueChangingEventArgs : EditValueChangedEventArgs
    {
        public EditValueChangingEventArgs(object oldValue, object newValue) : base(oldValue, newValue) { }
        public bool IsCancel { get; set; }
    }
    public delegate void EditValueChangingEventHandler(object sender, EditValueChangingEventArgs e);

    public class ValidationEventArgs : RoutedEventArgs
    {
        public ValidationEventArgs() { }
        public ValidationEventArgs(object value, CultureInfo culture) { Value = value; Culture = culture; }
        public object Value { get; set; }
        public CultureInfo Culture { get; } = CultureInfo.CurrentCulture;
        public bool IsValid { get; set; } = true;
        public object ErrorContent { get; set; }
        public ErrorType ErrorType { get; set; } = ErrorType.Default;
        public void SetError(object errorContent) => SetError(errorContent, ErrorType.Default);
        public void SetError(object errorContent, ErrorType errorType) { IsValid = false; ErrorContent = errorContent; ErrorType = errorType; }
    }
    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);

    public class SpinEventArgs : RoutedEventArgs
    {
        public SpinEventArgs(bool isSpinUp) { IsSpinUp = isSpinUp; }
        public bool IsSpinUp { get; }
    }
    public delegate void SpinEventHandler(object sender, SpinEventArgs e);

    public class CustomDisplayTextEventArgs : RoutedEventArgs
    {
        public object EditValue { get; set; }
        public string DisplayText { get; set; }
    }
    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

    // Editor appearance settings set through StyleSettings.
    public class BaseEditStyleSettings : DependencyObject { }
    public class TextStyleSettings : BaseEditStyleSettings { public HorizontalAlignment TextHorizontalAlignment { get; set; } }
    public class CheckedComboBoxStyleSettings : BaseEditStyleSettings { }
    public class CheckedListBoxEditStyleSettings : BaseEditStyleSettings { }
    public class ProgressBarMarqueeStyleSettings : BaseEditStyleSettings { }

    // Resource key of the brush an editor uses to paint itself while its value is (in)valid.
    public class EditorColorKey : ResourceKey
    {
        public bool IsValid { get; set; } = true;
        public override System.Reflection.Assembly Assembly => null;
        public override bool Equals(object o) => o is EditorColorKey k && k.IsValid == IsValid;
        public override int GetHashCode() => IsValid.GetHashCode();
    }

    // {dxe:EnumItemsSource EnumType=...}: the values of an enum as an items source.
    public class EnumItemsSource : MarkupExtension
    {
        public Type EnumType { get; set; }
        public override object ProvideValue(IServiceProvider sp) => Enum.GetValues(EnumType).Cast<object>().Select(v => new EnumMemberInfo(v)).ToList();
    }

    // An enum value as an item: the value (Id) and its text (Name).
    public class EnumMemberInfo
    {
        /// <summary>
        /// In this stub, Name is always the plain ToString of the enum value. DevExpress can take
        /// display names from attributes on the enum members.
        /// </summary>
        public EnumMemberInfo(object id) { Id = id; Name = id.ToString(); }
        public object Id { get; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    public interface IPopupContentOwner { FrameworkElement Child { get; } }

    public static class ValidationService
    {
        public static readonly DependencyProperty IsValidationContainerProperty = DependencyProperty.RegisterAttached("IsValidationContainer", typeof(bool), typeof(ValidationService));
        public static void SetIsValidationContainer(DependencyObject d, bool v) => d.SetValue(IsValidationContainerProperty, v);

        // Errors of the editors (and WPF validation) found under the container.
        public static ReadOnlyCollection<object> GetValidationErrors(DependencyObject d)
        {
            var list = new List<object>();
            Walk(d, list);
            return list.AsReadOnly();
        }
        public static bool GetHasValidationError(DependencyObject d) => d != null && GetValidationErrors(d).Count > 0;

        static void Walk(DependencyObject d, List<object> list)
        {
            if (d is BaseEdit be && be.HasValidationError) list.Add(be.ValidationError);
            if (System.Windows.Controls.Validation.GetHasError(d)) list.AddRange(System.Windows.Controls.Validation.GetErrors(d).Select(x => x.ErrorContent));
            if (!(d is Visual) && !(d is System.Windows.Media.Media3D.Visual3D)) return;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++) Walk(VisualTreeHelper.GetChild(d, i), list);
        }
    }

    // Base of all editors: EditValue plus the inner WPF control drawn as the single visual child.
    public abstract class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BaseEdit)d).OnEditValueChanged(e.OldValue, e.NewValue), (d, v) => ((BaseEdit)d).CoerceEditValue(v)));
        public static readonly DependencyProperty IsReadOnlyProperty = R.Reg<BaseEdit, bool>("IsReadOnly", false, (d, e) => d.OnReadOnlyChanged());
        public static readonly DependencyProperty StyleSettingsProperty = R.Reg<BaseEdit, BaseEditStyleSettings>("StyleSettings", null, (d, e) => d.OnStyleSettingsChanged());

        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public BaseEditStyleSettings StyleSettings { get => (BaseEditStyleSettings)GetValue(StyleSettingsProperty); set => SetValue(StyleSettingsProperty, value); }
        public bool AllowSpinOnMouseWheel { get; set; } = true;
        public bool AllowNullInput { get; set; } = true;
        /// <summary>
        /// Nothing reads InvalidValueBehavior in this stub, so focus leaves an editor that has an
        /// error either way. In DevExpress, WaitForValidValue keeps focus in the editor until its
        /// value is valid.
        /// </summary>
        public InvalidValueBehavior InvalidValueBehavior { get; set; }
        public bool HasValidationError { get; private set; }
        public object ValidationError { get; private set; }

        public event EditValueChangedEventHandler EditValueChanged;
        public event EditValueChangingEventHandler EditValueChanging;
        public event ValidationEventHandler Validate;
        public event CustomDisplayTextEventHandler CustomDisplayText;

        protected FrameworkElement Inner;
        protected Control Box; // the inner control that takes the editor's colours and alignment
        protected bool Syncing;

        protected BaseEdit() { IsTabStop = false; }

        protected void Host(FrameworkElement e, Control box)
        {
            if (Inner != null) RemoveVisualChild(Inner);
            Inner = e; Box = box;
            AddVisualChild(e);
            InvalidateMeasure();
        }
        protected override int VisualChildrenCount => Inner == null ? 0 : 1;
        protected override Visual GetVisualChild(int index) => Inner;
        protected override Size MeasureOverride(Size s) { if (Inner == null) return default; Inner.Measure(s); return Inner.DesiredSize; }
        protected override Size ArrangeOverride(Size s) { Inner?.Arrange(new Rect(s)); return s; }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (Box != null && (e.Property == BackgroundProperty || e.Property == BorderBrushProperty || e.Property == BorderThicknessProperty
                || e.Property == HorizontalContentAlignmentProperty || e.Property == VerticalContentAlignmentProperty || e.Property == PaddingProperty))
                Box.SetValue(e.Property, e.NewValue);
        }
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this && Box != null) Box.Focus();
        }
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (!(e.NewFocus is Visual v && IsAncestorOf(v))) DoValidate();
        }

        protected virtual object CoerceValue(object v) => v;
        object CoerceEditValue(object v)
        {
            v = CoerceValue(v);
            var h = EditValueChanging;
            if (h == null || Equals(v, EditValue)) return v;
            var a = new EditValueChangingEventArgs(EditValue, v);
            h(this, a);
            return a.IsCancel ? EditValue : v;
        }
        protected virtual void OnEditValueChanged(object oldValue, object newValue)
        {
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(oldValue, newValue));
            if (Validate != null) DoValidate();
        }
        protected virtual void OnReadOnlyChanged() { if (Inner != null) Inner.IsHitTestVisible = !IsReadOnly; }
        protected virtual void OnStyleSettingsChanged() { }

        // Sets EditValue from the inner control without pushing the value back into it.
        protected void SetFromInner(object v) { Syncing = true; try { EditValue = v; } finally { Syncing = false; } }

        /// <summary>
        /// This stub shows an error only as a red border and a tooltip on the inner control.
        /// DevExpress shows an error icon inside the editor.
        /// </summary>
        public virtual bool DoValidate()
        {
            var a = new ValidationEventArgs(EditValue, CultureInfo.CurrentCulture);
            Validate?.Invoke(this, a);
            HasValidationError = !a.IsValid;
            ValidationError = a.IsValid ? null : a.ErrorContent;
            if (Box == null) return a.IsValid;
            Box.ToolTip = a.IsValid ? null : ValidationError;
            if (!a.IsValid) Box.BorderBrush = Brushes.Red;
            else if (ReadLocalValue(BorderBrushProperty) == DependencyProperty.UnsetValue) Box.ClearValue(BorderBrushProperty);
            else Box.BorderBrush = BorderBrush;
            return a.IsValid;
        }

        protected string DisplayTextFor(object v, string text)
        {
            var h = CustomDisplayText;
            if (h == null) return text;
            var a = new CustomDisplayTextEventArgs { EditValue = v, DisplayText = text };
            h(this, a);
            return a.DisplayText;
        }
    }

    public abstract class TextEditBase : BaseEdit { }

    public class TextEdit : TextEditBase
    {
        public static readonly DependencyProperty TextProperty = R.Reg<TextEdit, string>("Text", "", (d, e) => d.OnTextChanged(), true);
        /// <summary>
        /// This stub never enforces the mask while the user types. The mask only serves as a
        /// display format when MaskUseAsDisplayFormat is set, and DateEdit uses it to format and
        /// parse text. DevExpress restricts input to the mask.
        /// </summary>
        public static readonly DependencyProperty MaskProperty = R.Reg<TextEdit, string>("Mask", null, (d, e) => d.Reformat());
        public static readonly DependencyProperty MaskTypeProperty = R.Reg<TextEdit, MaskType>("MaskType", MaskType.None, (d, e) => d.Reformat());
        public static readonly DependencyProperty DisplayFormatStringProperty = R.Reg<TextEdit, string>("DisplayFormatString", null, (d, e) => d.Reformat());
        /// <summary>
        /// NullText is stored but never read in this stub, so an empty editor shows an empty box.
        /// DevExpress shows this text while the value is null.
        /// </summary>
        public static readonly DependencyProperty NullTextProperty = R.Reg<TextEdit, string>("NullText");
        public static readonly DependencyProperty AcceptsReturnProperty = R.Reg<TextEdit, bool>("AcceptsReturn");
        public static readonly DependencyProperty TextWrappingProperty = R.Reg<TextEdit, TextWrapping>("TextWrapping", TextWrapping.NoWrap);
        public static readonly DependencyProperty MaxLengthProperty = R.Reg<TextEdit, int>("MaxLength");
        public static readonly DependencyProperty IsTextEditableProperty = R.Reg<TextEdit, bool>("IsTextEditable", true, (d, e) => d.OnReadOnlyChanged());

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Mask { get => (string)GetValue(MaskProperty); set => SetValue(MaskProperty, value); }
        public MaskType MaskType { get => (MaskType)GetValue(MaskTypeProperty); set => SetValue(MaskTypeProperty, value); }
        public bool MaskUseAsDisplayFormat { get => maskAsDisplay; set { maskAsDisplay = value; Reformat(); } }
        bool maskAsDisplay;
        public string DisplayFormatString { get => (string)GetValue(DisplayFormatStringProperty); set => SetValue(DisplayFormatStringProperty, value); }
        public string NullText { get => (string)GetValue(NullTextProperty); set => SetValue(NullTextProperty, value); }
        public bool AcceptsReturn { get => (bool)GetValue(AcceptsReturnProperty); set => SetValue(AcceptsReturnProperty, value); }
        public TextWrapping TextWrapping { get => (TextWrapping)GetValue(TextWrappingProperty); set => SetValue(TextWrappingProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public bool IsTextEditable { get => (bool)GetValue(IsTextEditableProperty); set => SetValue(IsTextEditableProperty, value); }
        public Type EditValueType { get; set; }

        public event SpinEventHandler Spin;

        protected readonly TextBox TextBox = new TextBox();

        public TextEdit()
        {
            R.Bind(TextBox, System.Windows.Controls.TextBox.TextProperty, this, "Text", BindingMode.TwoWay);
            R.Bind(TextBox, System.Windows.Controls.TextBox.AcceptsReturnProperty, this, "AcceptsReturn");
            R.Bind(TextBox, System.Windows.Controls.TextBox.TextWrappingProperty, this, "TextWrapping");
            R.Bind(TextBox, System.Windows.Controls.TextBox.MaxLengthProperty, this, "MaxLength");
            TextBox.PreviewKeyDown += (s, e) => { if (e.Key == Key.Up || e.Key == Key.Down) e.Handled = DoSpin(e.Key == Key.Up); };
            TextBox.PreviewMouseWheel += (s, e) => { if (AllowSpinOnMouseWheel && TextBox.IsKeyboardFocused) e.Handled = DoSpin(e.Delta > 0); };
            TextBox.GotKeyboardFocus += (s, e) => { if (IsNumeric && MaskUseAsDisplayFormat && EditValue != null) SetText(Convert.ToString(EditValue, CultureInfo.CurrentCulture)); };
            TextBox.LostKeyboardFocus += (s, e) => ShowValue();
            Host(CreateInner(), TextBox);
        }

        protected virtual FrameworkElement CreateInner() => TextBox;
        protected override object CoerceValue(object v) => v is string s && (IsNumeric || EditValueType != null) ? Parse(s) : EditValueType != null ? R.ChangeType(v, EditValueType) : v;
        protected override void OnReadOnlyChanged() => TextBox.IsReadOnly = IsReadOnly || !IsTextEditable;

        protected bool IsNumeric => MaskType == MaskType.Numeric || EditValueType != null && EditValueType != typeof(string) && EditValueType != typeof(DateTime);

        public int CaretIndex { get => TextBox.CaretIndex; set => TextBox.CaretIndex = value; }
        public int SelectionStart { get => TextBox.SelectionStart; set => TextBox.SelectionStart = value; }
        public int SelectionLength { get => TextBox.SelectionLength; set => TextBox.SelectionLength = value; }
        public void SelectAll() => TextBox.SelectAll();
        public void Select(int start, int length) => TextBox.Select(start, length);
        public int GetCharacterIndexFromPoint(Point p, bool snapToText) => TextBox.GetCharacterIndexFromPoint(TranslatePoint(p, TextBox), snapToText);

        void SetText(string t) { Syncing = true; try { Text = t; } finally { Syncing = false; } }

        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (!Syncing) ShowValue();
            base.OnEditValueChanged(oldValue, newValue);
        }

        void Reformat() { if (EditValue != null) ShowValue(); }

        // Writes EditValue into the box, formatted unless the user is typing in it.
        protected void ShowValue()
        {
            if (TextBox.IsKeyboardFocused && IsNumeric && MaskUseAsDisplayFormat) return;
            SetText(DisplayTextFor(EditValue, Format(EditValue)));
        }

        protected virtual string Format(object v)
        {
            if (v == null) return "";
            var f = !string.IsNullOrEmpty(DisplayFormatString) ? DisplayFormatString : MaskUseAsDisplayFormat && MaskType != MaskType.RegEx && MaskType != MaskType.Simple ? Mask : null;
            if (!string.IsNullOrEmpty(f) && v is IFormattable fv)
                try { return f.Contains("{") ? string.Format(f, v) : fv.ToString(f, CultureInfo.CurrentCulture); } catch (FormatException) { }
            return Convert.ToString(v, CultureInfo.CurrentCulture);
        }

        protected virtual object Parse(string t)
        {
            if (string.IsNullOrEmpty(t)) return IsNumeric && !AllowNullInput ? (object)0m : MaskType == MaskType.None && !IsNumeric && EditValue is string ? "" : null;
            var type = EditValueType ?? (IsNumeric ? typeof(decimal) : MaskType == MaskType.DateTime ? typeof(DateTime) : EditValue != null && !(EditValue is string) ? EditValue.GetType() : typeof(string));
            if (type == typeof(string)) return t;
            if (IsNumeric && decimal.TryParse(t, NumberStyles.Any, CultureInfo.CurrentCulture, out var d)) return R.ChangeType(d, type);
            if (type == typeof(DateTime) && DateTime.TryParse(t, CultureInfo.CurrentCulture, DateTimeStyles.None, out var dt)) return dt;
            var r = R.ChangeType(t, type);
            return r is string && type != typeof(string) ? EditValue : r;
        }

        protected virtual void OnTextChanged() { if (!Syncing) SetFromInner(Parse(Text)); }

        protected virtual bool DoSpin(bool up)
        {
            if (!IsNumeric || IsReadOnly) return false;
            var a = new SpinEventArgs(up);
            Spin?.Invoke(this, a);
            if (!a.Handled) SpinBy(up ? 1 : -1);
            return true;
        }
        protected virtual void SpinBy(decimal step) { try { EditValue = R.ChangeType(Convert.ToDecimal(EditValue ?? 0m) + step, EditValueType ?? typeof(decimal)); } catch (FormatException) { } }
    }

    public class ButtonEdit : TextEdit
    {
        public bool AllowDefaultButton { get; set; } = true;
        public event RoutedEventHandler DefaultButtonClick;

        protected Button Button;
        protected override FrameworkElement CreateInner()
        {
            Button = new Button { Content = "…", MinWidth = 20, Focusable = false };
            Button.Click += (s, e) => OnButtonClick();
            R.Bind(Button, VisibilityProperty, this, "AllowDefaultButton", BindingMode.OneWay, new BooleanToVisibilityConverter());
            var dp = new DockPanel();
            DockPanel.SetDock(Button, Dock.Right);
            dp.Children.Add(Button);
            dp.Children.Add(TextBox);
            return dp;
        }
        protected virtual void OnButtonClick() => DefaultButtonClick?.Invoke(this, new RoutedEventArgs());
    }

    // Editor with a drop-down popup opened by its button.
    public class PopupBaseEdit : ButtonEdit, IPopupContentOwner
    {
        protected readonly Popup Popup = new Popup { StaysOpen = false };
        protected readonly PopupContentControl PopupContent = new PopupContentControl();
        public FrameworkElement Child => PopupContent;
        public event RoutedEventHandler PopupOpened;

        public PopupBaseEdit()
        {
            Popup.PlacementTarget = this;
            Popup.Child = new Border { Child = PopupContent, Background = SystemColors.WindowBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1) };
            Popup.Opened += (s, e) => PopupOpened?.Invoke(this, new RoutedEventArgs());
        }
        protected override void OnButtonClick() { if (Popup.IsOpen) ClosePopup(); else ShowPopup(); base.OnButtonClick(); }
        public virtual void ShowPopup() => Popup.IsOpen = true;
        public virtual void ClosePopup() => Popup.IsOpen = false;
    }

    public class DateEdit : PopupBaseEdit
    {
        readonly System.Windows.Controls.Calendar calendar = new System.Windows.Controls.Calendar();
        public DateEdit()
        {
            MaskType = MaskType.DateTime;
            PopupContent.Content = calendar;
            calendar.SelectedDatesChanged += (s, e) =>
            {
                if (Syncing || calendar.SelectedDate == null) return;
                var t = EditValue is DateTime old ? old.TimeOfDay : TimeSpan.Zero;
                EditValue = calendar.SelectedDate.Value.Date + t;
                ClosePopup();
            };
        }
        public DateTime DateTime { get => EditValue as DateTime? ?? DateTime.MinValue; set => EditValue = value; }
        /// <summary>
        /// In this stub, MinValue and MaxValue only clamp typed text in Parse. The calendar is not
        /// limited, and a date picked in it or set from code is not clamped. DevExpress keeps both
        /// the value and the calendar within these bounds.
        /// </summary>
        public DateTime? MinValue { get; set; }
        public DateTime? MaxValue { get; set; }
        public override void ShowPopup()
        {
            Syncing = true;
            calendar.SelectedDate = EditValue as DateTime?;
            if (EditValue is DateTime d) calendar.DisplayDate = d;
            Syncing = false;
            base.ShowPopup();
        }
        protected override string Format(object v) => v is DateTime d ? d.ToString(string.IsNullOrEmpty(Mask) ? "d" : Mask, CultureInfo.CurrentCulture) : base.Format(v);
        protected override object Parse(string t)
        {
            if (string.IsNullOrWhiteSpace(t)) return null;
            if (!(!string.IsNullOrEmpty(Mask) && DateTime.TryParseExact(t, Mask, CultureInfo.CurrentCulture, DateTimeStyles.None, out var d))
                && !DateTime.TryParse(t, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)) return EditValue;
            return MinValue is DateTime min && d < min ? min : MaxValue is DateTime max && d > max ? max : d;
        }
        protected override bool DoSpin(bool up) => false;
    }

    public class PopupCalcEdit : PopupBaseEdit
    {
        /// <summary>
        /// The popup of this stub stays empty, so the value can only be typed or spun as a number.
        /// In DevExpress, the popup is a calculator.
        /// </summary>
        public PopupCalcEdit() { MaskType = MaskType.Numeric; }
        public decimal Value { get => Convert.ToDecimal(EditValue ?? 0m); set => EditValue = value; }
    }

    public class PopupColorEdit : PopupBaseEdit
    {
        /// <summary>
        /// The popup of this stub stays empty. DevExpress shows a color palette there.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = R.Reg<PopupColorEdit, Color>("Color", Colors.Transparent, (d, e) => d.EditValue = e.NewValue, true);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (newValue is Color c) Color = c;
            base.OnEditValueChanged(oldValue, newValue);
        }
    }

    public class SpinEdit : TextEdit
    {
        /// <summary>
        /// This stub has no spin buttons; only the arrow keys and the mouse wheel spin it, through
        /// TextEdit.DoSpin. In DevExpress, SpinEdit also shows up and down buttons.
        /// </summary>
        public SpinEdit() { MaskType = MaskType.Numeric; }
        public decimal MinValue { get; set; } = decimal.MinValue;
        public decimal MaxValue { get; set; } = decimal.MaxValue;
        public decimal Increment { get; set; } = 1;
        public bool IsFloatValue { get; set; } = true;
        public decimal Value { get => Convert.ToDecimal(EditValue ?? 0m); set => EditValue = value; }
        protected override void SpinBy(decimal step) => EditValue = R.ChangeType(Math.Min(MaxValue, Math.Max(MinValue, Value + step * Increment)), EditValueType ?? typeof(decimal));
        protected override object Parse(string t)
        {
            var v = base.Parse(t);
            if (v == null || !IsNumeric) return v;
            var d = Math.Min(MaxValue, Math.Max(MinValue, Convert.ToDecimal(v)));
            return R.ChangeType(IsFloatValue ? d : Math.Round(d), EditValueType ?? (IsFloatValue ? typeof(decimal) : typeof(int)));
        }
    }

    public class PasswordBoxEdit : TextEditBase
    {
        readonly PasswordBox box = new PasswordBox();
        public PasswordBoxEdit()
        {
            box.PasswordChanged += (s, e) => SetFromInner(box.Password);
            Host(box, box);
        }
        public string Text { get => box.Password; set => EditValue = value; }
        public string Password { get => box.Password; set => EditValue = value; }
        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (!Syncing) box.Password = newValue as string ?? "";
            base.OnEditValueChanged(oldValue, newValue);
        }
    }

    public class CheckEdit : BaseEdit
    {
        public static readonly DependencyProperty IsCheckedProperty = R.Reg<CheckEdit, bool?>("IsChecked", false, (d, e) => d.OnIsChecked(), true);
        public static readonly DependencyProperty ContentProperty = R.Reg<CheckEdit, object>("Content");
        public static readonly DependencyProperty IsThreeStateProperty = R.Reg<CheckEdit, bool>("IsThreeState");
        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsThreeState { get => (bool)GetValue(IsThreeStateProperty); set => SetValue(IsThreeStateProperty, value); }

        // The inner CheckBox raises these routed events; they bubble through the CheckEdit.
        public event RoutedEventHandler Checked { add => AddHandler(ToggleButton.CheckedEvent, value); remove => RemoveHandler(ToggleButton.CheckedEvent, value); }
        public event RoutedEventHandler Unchecked { add => AddHandler(ToggleButton.UncheckedEvent, value); remove => RemoveHandler(ToggleButton.UncheckedEvent, value); }

        public CheckEdit()
        {
            var cb = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
            R.Bind(cb, ToggleButton.IsCheckedProperty, this, "IsChecked", BindingMode.TwoWay);
            R.Bind(cb, ContentControl.ContentProperty, this, "Content");
            R.Bind(cb, ToggleButton.IsThreeStateProperty, this, "IsThreeState");
            EditValue = false;
            Host(cb, cb);
        }
        void OnIsChecked() { if (!Syncing) SetFromInner(IsChecked); }
        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (!Syncing) { Syncing = true; IsChecked = newValue == null ? (bool?)null : Convert.ToBoolean(newValue); Syncing = false; }
            base.OnEditValueChanged(oldValue, newValue);
        }
    }

    public class ProgressBarEdit : BaseEdit
    {
        readonly ProgressBar bar = new ProgressBar { MinHeight = 10 };
        public ProgressBarEdit() { Host(bar, bar); }
        public double Minimum { get => bar.Minimum; set => bar.Minimum = value; }
        public double Maximum { get => bar.Maximum; set => bar.Maximum = value; }
        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            bar.Value = newValue == null ? 0 : Convert.ToDouble(newValue);
            base.OnEditValueChanged(oldValue, newValue);
        }
        protected override void OnStyleSettingsChanged() => bar.IsIndeterminate = StyleSettings is ProgressBarMarqueeStyleSettings;
    }

    // Common part of the list editors: items, display/value members, selection.
    public abstract class LookUpEditBase : PopupBaseEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty = R.Reg<LookUpEditBase, object>("ItemsSource", null, (d, e) => d.OnItemsSourceChanged());
        public static readonly DependencyProperty DisplayMemberProperty = R.Reg<LookUpEditBase, string>("DisplayMember");
        public static readonly DependencyProperty ValueMemberProperty = R.Reg<LookUpEditBase, string>("ValueMember");
        public static readonly DependencyProperty SelectedItemProperty = R.Reg<LookUpEditBase, object>("SelectedItem", null, null, true);
        public static readonly DependencyProperty SelectedIndexProperty = R.Reg<LookUpEditBase, int>("SelectedIndex", -1, null, true);
        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string DisplayMember { get => (string)GetValue(DisplayMemberProperty); set => SetValue(DisplayMemberProperty, value); }
        public string ValueMember { get => (string)GetValue(ValueMemberProperty); set => SetValue(ValueMemberProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        /// <summary>
        /// Nothing reads this property in the stub, so no clear button ever appears. DevExpress
        /// places a button that sets the value to null.
        /// </summary>
        public EditorPlacement NullValueButtonPlacement { get; set; }
        public event RoutedEventHandler SelectedIndexChanged;
        protected void RaiseSelectedIndexChanged() => SelectedIndexChanged?.Invoke(this, new RoutedEventArgs());
        protected virtual void OnItemsSourceChanged() { }
        protected object ValueOf(object item) => string.IsNullOrEmpty(ValueMember) ? item : R.GetPath(item, ValueMember);
        protected object ItemOf(object value) => string.IsNullOrEmpty(ValueMember) ? value : R.AsList(ItemsSource)?.Cast<object>().FirstOrDefault(x => Equals(R.GetPath(x, ValueMember), value));
    }

    public class ComboBoxEdit : LookUpEditBase
    {
        readonly ComboBox combo = new ComboBox();
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
        public string SeparatorString { get; set; } = ", ";
        public bool IsDropDownOpen { get => combo.IsDropDownOpen; set => combo.IsDropDownOpen = value; }
        public ItemCollection Items => combo.Items;
        bool Checked => StyleSettings is CheckedComboBoxStyleSettings;

        public ComboBoxEdit()
        {
            IsTextEditable = false;
            R.Bind(combo, ItemsControl.ItemsSourceProperty, this, "ItemsSource");
            R.Bind(combo, ItemsControl.DisplayMemberPathProperty, this, "DisplayMember");
            R.Bind(combo, Selector.SelectedItemProperty, this, "SelectedItem", BindingMode.TwoWay);
            R.Bind(combo, Selector.SelectedIndexProperty, this, "SelectedIndex", BindingMode.TwoWay);
            combo.SelectionChanged += (s, e) =>
            {
                if (Checked) { combo.Text = CheckedText(); return; }
                if (!Syncing) SetFromInner(ValueOf(combo.SelectedItem));
                RaiseSelectedIndexChanged();
            };
            SelectedItems.CollectionChanged += (s, e) => { if (Checked && !Syncing) SetFromInner(SelectedItems.Select(ValueOf).ToList()); combo.Text = CheckedText(); };
            AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler((s, e) => CheckItem(e, true)));
            AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler((s, e) => CheckItem(e, false)));
            Host(combo, combo);
        }

        public override void ShowPopup() => combo.IsDropDownOpen = true;
        public override void ClosePopup() => combo.IsDropDownOpen = false;
        protected override void OnReadOnlyChanged() { combo.IsEditable = IsTextEditable || Checked; combo.IsReadOnly = Checked; combo.IsHitTestVisible = !IsReadOnly; }

        protected override void OnStyleSettingsChanged()
        {
            OnReadOnlyChanged();
            if (!Checked) return;
            // Each item is a CheckBox whose state mirrors SelectedItems.
            var f = new FrameworkElementFactory(typeof(CheckBox));
            f.SetBinding(ContentControl.ContentProperty, new Binding(string.IsNullOrEmpty(DisplayMember) ? "." : DisplayMember));
            f.AddHandler(LoadedEvent, new RoutedEventHandler((s, e) => { var c = (CheckBox)s; Syncing = true; c.IsChecked = SelectedItems.Contains(c.DataContext); Syncing = false; }));
            combo.ItemTemplate = new DataTemplate { VisualTree = f };
            combo.DisplayMemberPath = null;
            BindingOperations.ClearBinding(combo, ItemsControl.DisplayMemberPathProperty);
        }

        void CheckItem(RoutedEventArgs e, bool on)
        {
            if (Syncing || !(e.OriginalSource is CheckBox c) || !Checked) return;
            if (on && !SelectedItems.Contains(c.DataContext)) SelectedItems.Add(c.DataContext);
            if (!on) SelectedItems.Remove(c.DataContext);
        }

        string CheckedText() => string.Join(SeparatorString, SelectedItems.Select(x => Convert.ToString(string.IsNullOrEmpty(DisplayMember) ? x : R.GetPath(x, DisplayMember))));

        protected override void OnItemsSourceChanged() { if (EditValue != null) ShowEditValue(EditValue); }
        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (!Syncing) ShowEditValue(newValue);
            EditValueChangedInvoke(oldValue, newValue);
        }
        void EditValueChangedInvoke(object o, object n) => base.OnEditValueChanged(o, n);

        void ShowEditValue(object v)
        {
            Syncing = true;
            try
            {
                if (Checked)
                {
                    SelectedItems.Clear();
                    if (v is IEnumerable en && !(v is string)) foreach (var x in en) { var it = ItemOf(x); if (it != null) SelectedItems.Add(it); }
                    combo.Text = CheckedText();
                }
                else combo.SelectedItem = v == null ? null : ItemOf(v);
            }
            finally { Syncing = false; }
        }
    }

    public class ListBoxEditItem : ListBoxItem { }

    public class ListBoxEdit : BaseEdit
    {
        class InnerList : ListBox { protected override DependencyObject GetContainerForItemOverride() => new ListBoxEditItem(); protected override bool IsItemItsOwnContainerOverride(object item) => item is ListBoxEditItem; }

        public static readonly DependencyProperty ItemsSourceProperty = R.Reg<ListBoxEdit, object>("ItemsSource");
        public static readonly DependencyProperty DisplayMemberProperty = R.Reg<ListBoxEdit, string>("DisplayMember");
        public static readonly DependencyProperty ValueMemberProperty = R.Reg<ListBoxEdit, string>("ValueMember");
        public static readonly DependencyProperty SelectedItemProperty = R.Reg<ListBoxEdit, object>("SelectedItem", null, null, true);
        public static readonly DependencyProperty SelectedIndexProperty = R.Reg<ListBoxEdit, int>("SelectedIndex", -1, null, true);
        public static readonly DependencyProperty SelectionModeProperty = R.Reg<ListBoxEdit, SelectionMode>("SelectionMode", SelectionMode.Single);
        public static readonly DependencyProperty ItemTemplateProperty = R.Reg<ListBoxEdit, DataTemplate>("ItemTemplate");
        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string DisplayMember { get => (string)GetValue(DisplayMemberProperty); set => SetValue(DisplayMemberProperty, value); }
        public string ValueMember { get => (string)GetValue(ValueMemberProperty); set => SetValue(ValueMemberProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
        public ItemCollection Items => list.Items;
        public event RoutedEventHandler SelectedIndexChanged;

        readonly ListBox list = new InnerList();

        public ListBoxEdit()
        {
            R.Bind(list, ItemsControl.ItemsSourceProperty, this, "ItemsSource");
            R.Bind(list, ItemsControl.DisplayMemberPathProperty, this, "DisplayMember");
            R.Bind(list, Selector.SelectedValuePathProperty, this, "ValueMember");
            R.Bind(list, Selector.SelectedItemProperty, this, "SelectedItem", BindingMode.TwoWay);
            R.Bind(list, Selector.SelectedIndexProperty, this, "SelectedIndex", BindingMode.TwoWay);
            R.Bind(list, ListBox.SelectionModeProperty, this, "SelectionMode");
            R.Bind(list, ItemsControl.ItemTemplateProperty, this, "ItemTemplate");
            list.SelectionChanged += (s, e) =>
            {
                if (!Syncing)
                {
                    Syncing = true;
                    foreach (var x in e.RemovedItems) SelectedItems.Remove(x);
                    foreach (var x in e.AddedItems) if (!SelectedItems.Contains(x)) SelectedItems.Add(x);
                    Syncing = false;
                    PushEditValue();
                }
                SelectedIndexChanged?.Invoke(this, new RoutedEventArgs());
            };
            SelectedItems.CollectionChanged += (s, e) =>
            {
                if (Syncing) return;
                Syncing = true;
                if (list.SelectionMode == SelectionMode.Single) list.SelectedItem = SelectedItems.LastOrDefault();
                else
                {
                    foreach (var x in list.SelectedItems.Cast<object>().Where(x => !SelectedItems.Contains(x)).ToList()) list.SelectedItems.Remove(x);
                    foreach (var x in SelectedItems) if (!list.SelectedItems.Contains(x)) list.SelectedItems.Add(x);
                }
                Syncing = false;
                PushEditValue();
            };
            Host(list, list);
        }

        void PushEditValue() => SetFromInner(SelectionMode == SelectionMode.Single ? ValueOf(list.SelectedItem) : SelectedItems.Select(ValueOf).ToList());
        object ValueOf(object item) => string.IsNullOrEmpty(ValueMember) ? item : R.GetPath(item, ValueMember);

        public void SelectAll() { if (SelectionMode != SelectionMode.Single) list.SelectAll(); }

        protected override void OnStyleSettingsChanged()
        {
            if (!(StyleSettings is CheckedListBoxEditStyleSettings)) return;
            // Checked style: a CheckBox per item bound to the item's selection.
            SelectionMode = SelectionMode.Multiple;
            var f = new FrameworkElementFactory(typeof(CheckBox));
            f.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsSelected") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ListBoxItem), 1), Mode = BindingMode.TwoWay });
            f.SetBinding(ContentControl.ContentProperty, new Binding(string.IsNullOrEmpty(DisplayMember) ? "." : DisplayMember));
            if (ItemTemplate == null) { BindingOperations.ClearBinding(list, ItemsControl.DisplayMemberPathProperty); list.DisplayMemberPath = null; list.ItemTemplate = new DataTemplate { VisualTree = f }; }
        }

        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (!Syncing)
            {
                Syncing = true;
                var src = R.AsList(ItemsSource)?.Cast<object>().ToList() ?? new List<object>();
                object itemOf(object v) => string.IsNullOrEmpty(ValueMember) ? v : src.FirstOrDefault(x => Equals(R.GetPath(x, ValueMember), v));
                SelectedItems.Clear();
                if (newValue is IEnumerable en && !(newValue is string)) foreach (var v in en) { var i = itemOf(v); if (i != null) SelectedItems.Add(i); }
                else if (newValue != null) SelectedItems.Add(itemOf(newValue));
                if (list.SelectionMode == SelectionMode.Single) list.SelectedItem = SelectedItems.FirstOrDefault();
                else { list.SelectedItems.Clear(); foreach (var x in SelectedItems) list.SelectedItems.Add(x); }
                Syncing = false;
            }
            base.OnEditValueChanged(oldValue, newValue);
        }
    }
}

namespace DevExpress.Xpf.Editors.Popups
{
    public class PopupContentControl : ContentControl { }
}

namespace DevExpress.Xpf.Editors.Validation
{
    public enum InvalidValueBehavior { WaitForValidValue, AllowLeaveEditor }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType { None, Default, Information, Warning, Critical, User1, User2, User3, User4, User5, User6, User7, User8, User9 }
}
