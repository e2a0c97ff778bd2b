/*
 * Window whose code-behind only loads its XAML-defined layout.
 */
using System.Windows;

namespace BeldeVik.Tests
{
    public partial class MaskTest
    {
        public MaskTest()
        {
            this.InitializeComponent();
        }
    }
}
