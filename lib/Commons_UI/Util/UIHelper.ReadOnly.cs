using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace IPoint.Commons.UI
{
    public static partial class UIHelper
    {
        /// <summary>Editors become read-only (or editable again); other controls are disabled (or enabled).</summary>
        public static void SetReadOnlyFileds(IEnumerable<FrameworkElement> controls, bool IsReadOnly)
        {
            foreach (var c in controls)
            {
                if (c is BaseEdit e) e.IsReadOnly = IsReadOnly;
                else if (c is TextBox t) t.IsReadOnly = IsReadOnly;
                else if (c != null) c.IsEnabled = !IsReadOnly;
            }
        }
    }
}
