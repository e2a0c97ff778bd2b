/*
 * A screen for choosing the background image of each point of sale. It loads the POS of every
 * non-deleted branch into a tracked list shown in a grid. The user can set or clear ImagenFondo on
 * one POS, on every POS of a branch, or on all POS at once. Each handler that sets an image first
 * picks it in an MtoImagenes popup, then reloads it by ID, assigns it and calls SetModified.
 * DoSave sends the whole list to the server facade in one call.
 */
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Configuracion;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Bars;
using System.Drawing.Drawing2D;

namespace BeldeVik.Misc
{
    public partial class CambiarImgFondoPOS : CasoUso
    {

        public List<POS> POSs { get; set; }

        public CambiarImgFondoPOS(IIPointApp app)
            : base(app)
        {
            // DoSave casts Facade to ServerFacade to call SavePOSList, so any other facade is
            // rejected here rather than failing later at save time.
            if (!(Facade is ServerFacade)) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
            // Sucursal (with its POSs) and ImagenFondo are loaded with each POS because the grid
            // groups by Sucursal, the branch handlers go over its POSs and every handler replaces ImagenFondo.
            POSs = Facade.GetAllEmptyObject<POS>
                    (null, true,
                    x => x.Sucursal,
                    x => x.ImagenFondo,
                    x => x.Sucursal.POSs
                    ).Where(x => x.Sucursal?.Borrado != true).ToList(); // a deleted branch's POS are not offered

            POSs.StartCollectionTrackings();
            InitializeComponent();
        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            (Facade as ServerFacade).SavePOSList(POSs);
            // When the save runs as part of closing, closing is true and Close is skipped;
            // otherwise the screen closes itself after saving.
            if (!closing) Close(wait);
            return true;
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }



        private void EditarImagenPOS_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = base.WaitCursor())
                {
                    // Nothing happens unless the focused grid row is a POS.
                    var pos = GrdData.GetFocusedRow() as POS; 
                    if (pos != null)
                    {
                        MtoImagenes form = new MtoImagenes(App, true, CategoriaImagen.CONFIGURACION, _QueryHelper);
                        // The image is applied only when ShowPopup returns true; otherwise the POS
                        // keeps its current image and SetModified is not called.
                        if (form.ShowPopup(ContainerWindow, wait))
                        {
                            // The popup gives only the selected item's ID, so the Imagen is loaded
                            // again through the facade with this screen's query helper, and that
                            // loaded object is what gets assigned.
                            Imagen imgSeleccionada = Facade.GetEmptyObjectByID<Imagen>(form.SelectedItem.ID, _QueryHelper, true);
                            pos.ImagenFondo = imgSeleccionada;
                            SetModified(GrdData);
                        }
                     }
                }
            }
            catch (Exception exe)
            {
                // Any exception from the popup, the image load or the assignment goes to the
                // shared handler instead of leaving the click event.
                ExceptionHandler.HandleException(exe, this);
            }
        }

        private void EliminarImagenPOS_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing needs no popup or wait cursor; it only nulls the image of the focused
                // POS.
                var pos = GrdData.GetFocusedRow() as POS;
                if (pos != null)
                {
                    pos.ImagenFondo = null;
                    SetModified(GrdData);
                }
            }
            catch (Exception exe)
            {
                ExceptionHandler.HandleException(exe, this);
            }
        }

        private void bEditSelectedSucursal_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = base.WaitCursor())
                {
                    Sucursal suc = null;
                    // The branch comes from the focused POS row or, when no POS row is focused,
                    // from the focused Sucursal group row, so the action works from either kind of
                    // row.
                    var pos = GridControlHelper.GetFocusedItem<POS>(GrdData);
                    if (pos != null) suc = pos.Sucursal;
                    else suc = GridControlHelper.GetFocusedGroup<Sucursal>(GrdData);

                    if (suc != null)
                    {
                        MtoImagenes form = new MtoImagenes(App, true, CategoriaImagen.CONFIGURACION, _QueryHelper);
                        if (form.ShowPopup(ContainerWindow, wait))
                        {
                            foreach (var p in suc.POSs) {
                                // The image is requested once per POS of the branch, so a branch
                                // with 3 POS makes 3 loads of the same ID.
                                Imagen imgSeleccionada = Facade.GetEmptyObjectByID<Imagen>(form.SelectedItem.ID, _QueryHelper, true);
                                p.ImagenFondo = imgSeleccionada;
                            }
                            SetModified(GrdData);
                        }
                    }
                }
            }
            catch (Exception exe)
            {
                ExceptionHandler.HandleException(exe, this);
            }
        }

        private void bEditAll_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = base.WaitCursor())
                {
                    MtoImagenes form = new MtoImagenes(App, true, CategoriaImagen.CONFIGURACION, _QueryHelper);
                    if (form.ShowPopup(ContainerWindow, wait))
                    {
                       // Only the loaded POS are covered, so POS of deleted branches, which were
                       // filtered out in the constructor, keep their image.
                       foreach(var p in POSs) { 
                            Imagen imgSeleccionada = Facade.GetEmptyObjectByID<Imagen>(form.SelectedItem.ID, _QueryHelper, true);
                            p.ImagenFondo = imgSeleccionada;
                        }
                        SetModified(GrdData);
                    }
                }
            }
            catch (Exception exe)
            {
                ExceptionHandler.HandleException(exe, this);
            }
        }

        private void bRemoveSelectedSucursal_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                Sucursal suc = null;
                // The branch is resolved the same way as in bEditSelectedSucursal_ItemClick.
                var pos = GridControlHelper.GetFocusedItem<POS>(GrdData);
                if (pos != null) suc = pos.Sucursal;
                else suc = GridControlHelper.GetFocusedGroup<Sucursal>(GrdData);

                if (suc != null)
                {

                    foreach (var p in suc.POSs)
                    {
                        p.ImagenFondo = null;
                    }
                    SetModified(GrdData);
                }
            }
            catch (Exception exe)
            {
                ExceptionHandler.HandleException(exe, this);
            }
        }

        private void bRemoveAll_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Every loaded POS is cleared at once, with no confirmation step.
                foreach (var p in POSs)
                {
                    p.ImagenFondo = null;
                }
                SetModified(GrdData);
            }
            catch (Exception exe)
            {
                ExceptionHandler.HandleException(exe, this);
            }
        }

    }
}
