/*
 * Holds the image list for the product editor: each ImageProducto pairs a stored image ID, its
 * bitmap and bytes, a position within its variant and an optional variant category value, and the
 * view model keeps the collection together with the selected entry.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using IPoint.Common.BL;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Misc;
using IPoint.Entities;
using IPoint.Commons.Utils;

namespace BeldeVik.Ediciones.Productos
{
    public class ImagenesProductoViewModel
    {
        public virtual ObservableCollection<ImageProducto> Items { get; set; }

        public virtual ImageProducto SelectedItem { get; set; }
    }

    public class ImageProducto
    {

        public long IdImagen { get; set; }

        public BitmapImage Imagen { get; set; }

        public byte[] Imagenbyte { get; set; }

        /// <summary>
        /// Position among the images of the same variant, renumbered from 1 by the editor's
        /// ordering step.
        /// </summary>
        public int? Orden { get; set; }

        public bool esPrincipal { get; set; }

        public ValorCategoria CategoriaVariante { get; set; }

        public override string ToString()
        {
            // With no variant, the null-conditional operators pass nulls for the code and value
            // slots instead of throwing.
            return StringUtils.FormatString("Imagen {0} de la Variante {1} - {2}", Orden, CategoriaVariante?.Codigo, CategoriaVariante?.Valor);
        }

    }
}
