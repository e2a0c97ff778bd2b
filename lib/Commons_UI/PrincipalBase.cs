using System.Collections.Generic;
using System.Windows;
using IPoint.Entities;

namespace IPoint.Commons.UI.BaseWindows
{
    /// <summary>Base of the main window; holds the lists and settings that the screens read, loaded at start.</summary>
    public abstract partial class PrincipalBase : Window
    {
        public static List<CategoriaProducto> AllCategoriasProducto { get; set; } = new List<CategoriaProducto>();
    }
}
