using System.Collections;
using System.Linq;
using System.Windows.Controls;

namespace IPoint.Commons.UI.Controls
{
    public partial class MessageInputPopup
    {
        /// <summary>A combo whose value is the selected item, or its valueMemberPath property; selectionChanged is told of each change.</summary>
        public void AddComboField(string label, string toolTip, bool isMandatory, IList items, string displayMemberPath, object value, bool isReadOnly,
            string valueMemberPath, SelectionChangedEventHandler selectionChanged)
        {
            var combo = new ComboBox { ItemsSource = items, DisplayMemberPath = displayMemberPath, SelectedValuePath = valueMemberPath, IsEnabled = !isReadOnly };
            if (value != null && items != null) combo.SelectedItem = items.Cast<object>().FirstOrDefault(x => Equals(x, value));
            if (selectionChanged != null) combo.SelectionChanged += selectionChanged;
            AddRow(label, toolTip, combo, isMandatory, () => valueMemberPath == null ? combo.SelectedItem : combo.SelectedValue);
        }
    }
}
