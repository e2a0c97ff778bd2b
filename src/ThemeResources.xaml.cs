/*
 * Code-behind for the XAML resource dictionary; the constructor adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BeldeVik
{
    public partial class ThemeResources : ResourceDictionary
    {
        public ThemeResources()
        {
        }

    }
}
