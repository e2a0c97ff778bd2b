using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Properties;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI
{
    public static partial class UIHelper
    {
        /// <summary>Validates every editor under the element; false when one of them holds an error.</summary>
        public static bool DoValidateInVisual(DependencyObject root)
        {
            bool ok = true;
            foreach (DependencyObject d in Descendants(root))
            {
                if (!GetValidationRulesActive(d)) continue;
                if (d is BaseEdit edit && edit.IsVisible && !edit.DoValidate()) ok = false;
                else if (Validation.GetHasError(d)) ok = false;
            }
            return ok;
        }

        /// <summary>Calls the handler for each element; where it returns true the element is enabled.</summary>
        public static void EnableControls(IEnumerable<FrameworkElement> elements, Func<FrameworkElement, bool> handler)
        {
            foreach (FrameworkElement e in elements.ToList())
                if (handler(e)) e.IsEnabled = true;
        }

        /// <summary>The framework elements below the element, in the visual tree.</summary>
        public static List<FrameworkElement> GetChildControlList(FrameworkElement root) =>
            Descendants(root).Skip(1).OfType<FrameworkElement>().ToList();

        /// <summary>Adds a new row to the grid's list, focuses it and lets the user type in it.</summary>
        public static void HandleNewItem(GridControl grid)
        {
            if (!(grid.View is GridViewBase view)) return;
            // A new row (not yet committed) that the views' ShowingEditor handlers let the user edit.
            view.AddNewRow();
            view.ShowEditor();
        }

        /// <summary>Marks a required text empty as an error of the validation; true when valid.</summary>
        public static bool ValidateString(ValidationEventArgs e, object value, string fieldName, bool required = true)
        {
            if (required && string.IsNullOrWhiteSpace(value as string ?? value?.ToString()))
            {
                e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(fieldName)));
                return false;
            }
            return true;
        }

        static IEnumerable<DependencyObject> Descendants(DependencyObject root)
        {
            var stack = new Stack<DependencyObject>();
            if (root != null) stack.Push(root);
            while (stack.Count > 0)
            {
                DependencyObject d = stack.Pop();
                yield return d;
                if (!(d is Visual) && !(d is System.Windows.Media.Media3D.Visual3D)) continue;
                for (int i = VisualTreeHelper.GetChildrenCount(d) - 1; i >= 0; i--)
                    stack.Push(VisualTreeHelper.GetChild(d, i));
            }
        }
    }
}
