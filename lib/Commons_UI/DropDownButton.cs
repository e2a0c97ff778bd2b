using System.Windows.Controls;

namespace IPoint.Commons.UI.Controls
{
    // A button that drops down its items; the chosen one is SelectedItem.
    public partial class DropDownButton : ComboBox
    {
        public DropDownButton()
        {
            IsEditable = false;
        }

        public void SetSelectedIndex(int index)
        {
            SelectedIndex = index;
        }
    }
}
