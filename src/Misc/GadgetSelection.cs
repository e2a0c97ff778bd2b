/*
 * Builds the list of gadgets the current user may add, and returns the one they pick. The
 * constructor reads every available gadget and the user's permission names from the server facade.
 * It keeps a gadget only when each of its required permissions is among them, binds each kept
 * gadget to the given container, and wraps it in a GadgetItem for the list. Choosing with the
 * button or a double click stores the gadget in Selected and closes the window.
 */
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Gadgets;
using IPoint.Server.BL;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Lógica de interacción para GadgetSelection.xaml
    /// </summary>
    public partial class GadgetSelection : CasoUso
    {
        public List<GadgetItem> Gadgets { get; set; }
        public IGadget Selected { get; set; }

        public GadgetSelection(IIPointApp app, UIElement GadgetsContainer)
    : base(app)
        {
            // The permission and gadget queries below exist only on ServerFacade, so any other
            // facade is rejected before anything is loaded.
            if (!(Facade is ServerFacade)) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            List<IGadget> available_gadgets = (Facade as ServerFacade).GetAllAvailableGadgets();
            // Lista de nombres de funciones a los que el usuario tiene permiso
            List<string> permisosUsuario = (Facade as ServerFacade).GetAllPermisosUsuario().Select(x => x.NombreFuncion).ToList();

            // Filtra la lista de gadgets para el usuario actual
            List<IGadget> gadgets = new List<IGadget>();
            foreach (IGadget g in available_gadgets)
            {
                // A null list and an empty list both admit the gadget, because All is true on an
                // empty sequence. With user permissions {"A"}, a gadget needing {"A","B"} is
                // dropped.
                if (g.RequiredPermissions == null || g.RequiredPermissions.All(x => permisosUsuario.Contains(x)))
                    gadgets.Add(g);
            }

            // Each gadget gets the target container before the user picks one, so the chosen
            // gadget already knows where it will be placed.
            gadgets.ForEach(x => (x as GadgetBase).Container = GadgetsContainer);

            Gadgets = new List<GadgetItem>();
            gadgets.ForEach(x => Gadgets.Add(new GadgetItem(x)));

            // Gadgets is filled before the window's components are built, so the list control
            // finds its items when it is created.
            InitializeComponent();

            if (Gadgets.Count > 0)
                ListGadgets.SelectedIndex = 0;
        }

        private void BtnSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (ListGadgets.SelectedItem != null)
                        Selected = (ListGadgets.SelectedItem as GadgetItem).Gadget;

                    // The result is marked as accepted even when nothing is selected, in which
                    // case Selected keeps its previous value.
                    CasoResult = true;
                    Close(wait);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Row model for the list: the display name, a bitmap preview converted from the gadget's
        /// image, and the gadget itself.
        /// </summary>
        public class GadgetItem
        {
            public string Nombre { get; set; }
            public BitmapSource Preview { get; set; }
            public IGadget Gadget { get; set; }

            public GadgetItem(IGadget gadget)
            {
                Gadget = gadget;
                Nombre = gadget.GadgetName;
                Preview = ImageHelper.ToBitmapSource(gadget.PreviewImage);
            }
        }

        public override FrameworkElement ContentTitleElement { get { return ContentTitle; } }

        private void ListGadgets_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A double click runs exactly the same path as the select button, including
                // setting the result and closing.
                BtnSelect_Click(sender, e);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
