/*
 * Lets the user rename a gadget window and pick or clear its menu image in a popup. The name and
 * image are copied from the window's GadgetWindowUsr into two properties when the popup is built.
 * The user edits only those copies, and Accept_Click is the only place that writes them back, so
 * cancelling leaves the record as it was. The image can be chosen by clicking the image grid or
 * the edit button, which share one handler, or cleared with the remove button.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Popups;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Configuracion;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Controls;
using BeldeVik.Properties;
using System;
using System.Windows;


namespace BeldeVik.Misc
{
    /// <summary>
    /// Lógica de interacción para EditGadgetWindowPopup.xaml
    /// </summary>
    public partial class EditGadgetWindowPopup : CasoUso
    {
        /// <summary>
        /// Working copy of the menu image. It is null when none is set, and only Accept_Click
        /// writes it back to the window.
        /// </summary>
        public Imagen Imagen { get; set; }
        /// <summary>
        /// Working copy of the name. Accept_Click writes it to both the record's Nombre and the
        /// window's Titulo.
        /// </summary>
        public string Nombre { get; set; }
        private GadgetWindow _window;
        private bool _isCreation = false;
        public override System.Windows.FrameworkElement ContentTitleElement => null;
        public EditGadgetWindowPopup(IIPointApp app, GadgetWindow window, bool isCreation) : base(app)
        {
            _window = window;
            _isCreation = isCreation;
            IsPopup = true;
            IsModificationControlEnabled = false;
            // The copies are taken before InitializeComponent, so they already hold the record's
            // values when the XAML is built.
            Nombre = window.GadgetWindowUsr.Nombre;
            Imagen = window.GadgetWindowUsr.ImagenMenu;
            InitializeComponent();
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    // Started before the three writes below, so every change, including a null
                    // image, happens after it.
                    _window.GadgetWindowUsr.StartNulleableTracking();
                    _window.GadgetWindowUsr.Nombre = Nombre;
                    _window.GadgetWindowUsr.ImagenMenu = Imagen;
                    _window.Titulo = Nombre;
                    // A true result marks the popup as accepted. DoCancel sets it to false.
                    CasoResult = true;
                    Close(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void GridImagen_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    // The picker opens on the Pictures category. If ShowPopup returns false, the
                    // current image stays as it was.
                    MtoImagenes mto = new IPoint.Commons.UI.Configuracion.MtoImagenes(App, true, CategoriaImagen.Pictures, this._QueryHelper);
                    if (mto.ShowPopup(this.ContainerWindow, wait))
                    {
                        // The image is loaded again by the selected item's ID through the facade,
                        // rather than taking the picker's item as it is.
                        Imagen img = base.Facade.GetEmptyObjectByID<Imagen>(mto.SelectedItem.ID, _QueryHelper, true);
                        Imagen = img;
                        // Imagen is a plain auto-property, so the change must be announced by hand
                        // for the bindings to refresh.
                        this.RaisePropertyChanged(this, x => x.Imagen);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void EditImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The shared handler never reads its event arguments, so null is passed for them.
                GridImagen_MouseLeftButtonUp(sender, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void RemoveImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no image set, nothing changes and no notification is raised.
                if (Imagen != null)
                {
                    Imagen = null;
                    this.RaisePropertyChanged(this, x => x.Imagen);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        protected override bool DoCancel(WaitCursorHelper wait)
        {
            // The result is marked false and true is returned, so the cancel goes ahead without
            // writing anything back.
            CasoResult = false;
            return true;
        }
    }
}
