/*
 * Hosts one page of gadgets in a DevExpress DockLayoutManager, with one DocumentPanel per
 * GadgetControl, for a stored GadgetWindowUsuario. AddGadget shows a selection dialog, builds a
 * GadgetControl (which saves a new record) and docks it as a filling panel in GadgetGroup. When a
 * panel whose name starts with "GadgetItem_" is closed, its gadget is notified, its record is
 * deleted and the page record is reloaded. Layouts travel as UTF-8 strings. GetLayout empties
 * panel content and drops empty document groups before serializing, and LoadLayout restores from
 * such a string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using IPoint.Gadgets;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using IPoint.Entities;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Layout.Core;
using BeldeVik.Misc;
using IPoint.Commons.Utils;
using System.IO;
using DevExpress.Xpf.Bars;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Common.BL;

namespace BeldeVik.Controls
{
    /// <summary>
    /// Interaction logic for GadgetWindow.xaml
    /// </summary>
    public partial class GadgetWindow : CasoUso, IGadgetWindow
    {
        #region Private Members
        /// <summary>
        /// The main window supplies the bar manager and is passed on to the gadget controls and the
        /// selection dialog.
        /// </summary>
        private Principal2 Principal;

        #endregion

        #region Public Properties
        /// <summary>
        /// This is replaced by a freshly loaded copy each time a gadget panel closes.
        /// </summary>
        public GadgetWindowUsuario GadgetWindowUsr { get; set; }

        /// <summary>
        /// Copied once from the window record at construction and not updated when GadgetWindowUsr
        /// is reloaded.
        /// </summary>
        public int Pagina { get; set; }

        public DockLayoutManager DockManager
        {
            get { return GadgetDockManager; }
        }

        /// <summary>
        /// Reads the current record, so unlike Pagina it follows reloads.
        /// </summary>
        public int NumeroGadgetWindow
        {
            get { return GadgetWindowUsr.Numero; }
        }

        public DevExpress.Xpf.Bars.BarManager PrincipalBarManager
        {
            get
            {
                return Principal.BManager;
            }
        }
        #endregion

        public bool GadgetContentLoaded { get; set; }

        #region Constructor
        public GadgetWindow(IIPointApp app, Principal2 principal, GadgetWindowUsuario window)
            : base(app)
        {

            Pagina = window.Numero;
            GadgetWindowUsr = window;
            this.Titulo = window.Nombre;
            this.Principal = principal;
            InitializeComponent();
        }

        public override System.Windows.FrameworkElement ContentTitleElement
        {
            get
            {
                return null;
            }
        }

        #endregion

        internal void GadgetDockManager_DockItemClosed(object sender, DevExpress.Xpf.Docking.Base.DockItemClosedEventArgs e)
        {
            try
            {
                // Only panels named by AddGadgetControl carry the "GadgetItem_" prefix; other
                // closed items are ignored.
                if (e.Item is DevExpress.Xpf.Docking.DocumentPanel &&
                    e.Item.Name != null && e.Item.Name.StartsWith("GadgetItem_"))
                {
                    using (var waitCursor = WaitCursor())
                    {

                        // If the content is not a GadgetControl, nothing is deleted, but the page
                        // record is still reloaded.
                        GadgetControl c = ((e.Item as DocumentPanel).Content) as GadgetControl;
                        if (c != null && c.GadgetUsuario != null)
                        {
                            // The content is notified before its record is deleted.
                            c.OnClosed();
                            Facade.DeleteUserGadget(c.GadgetUsuario.ID);
                        }
                        //Recargar objeto
                        GadgetWindowUsr = Facade.GetEmptyObjectByID<GadgetWindowUsuario>(GadgetWindowUsr.ID, null, true,
                            x => x.ImagenMenu, x => x.GadgetsUsuario
                        );
                        // Drops the closed panels from the manager's closed list after the record
                        // is gone.
                        GadgetDockManager.ClosedPanels.Clear(); 
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void AddGadget_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    AddGadget(waitCursor);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// A gadget is added only when the dialog returns true and something was selected; the
        /// GadgetControl constructor saves the new record.
        /// </summary>
        public void AddGadget(WaitCursorHelper wait)
        {
            GadgetSelection dlg = new GadgetSelection(new BeldeVikApp(), this);
            if (dlg.ShowPopup(Principal, wait))
            {
                if (dlg.Selected != null)
                {
                    GadgetControl gadgetControl = new GadgetControl(dlg.Selected, Principal, GadgetWindowUsr, this);
                    AddGadgetControl(gadgetControl, null);
                }
            }
        }

        /// <summary>
        /// A null panel gets a new, configured one, while a supplied panel only receives the
        /// content and is docked.
        /// </summary>
        public void AddGadgetControl(GadgetControl control, DocumentPanel panel)
        {
            // Empty document groups are removed first, before the new panel is docked.
            RemoveEmptyPanels();
            if (panel == null)
            {
                panel = new DocumentPanel();
                panel.FloatOnDoubleClick = false;
                panel.FloatSize = new System.Windows.Size(500, 550);
                panel.MinHeight = 100;
                panel.MinWidth = 100;
                panel.AllowActivate = true;
                panel.AllowClose = true;
                panel.AllowDock = true;
                // FloatSize is set, but floating, hiding and restoring are disabled.
                panel.AllowFloat = false;
                panel.AllowHide = false;
                panel.AllowMove = true;
                panel.AllowRestore = false;
                panel.ShowPinButton = false;
                panel.Caption = control.Gadget.GadgetName;
                // The "GadgetItem_" prefix is what DockItemClosed checks for, and the record ID
                // keeps names distinct for two copies of the same gadget.
                panel.Name = String.Format("GadgetItem_{0}_{1}", control.Gadget.GadgetName.QuitSpaces_Dots_Dash(), control.GadgetUsuario.ID.ToString());
            }
            panel.Content = control;
            // Fill docks the panel into GadgetGroup as another document tab.
            GadgetDockManager.DockController.Dock(panel, GadgetGroup, DevExpress.Xpf.Layout.Core.DockType.Fill);
        }

        public void RemoveEmptyPanels()
        {
            try
            {
                foreach (var item in GadgetDockManager.GetItems())
                {
                    // Removes each DocumentGroup that has no children from its parent; groups
                    // without a parent are left.
                    if (item is DocumentGroup && (item as DocumentGroup).GetChildrenCount() == 0)
                    {
                        if (item.Parent != null)
                            item.Parent.Remove(item);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        public void LoadLayout(string layout)
        {
            // A null or empty string leaves the current layout unchanged.
            if (!String.IsNullOrEmpty(layout))
            {
                // Encodes as UTF-8 to match the StreamReader in GetLayout, which reads UTF-8 by
                // default.
                byte[] byteArray = Encoding.UTF8.GetBytes(layout);
                MemoryStream stream = new MemoryStream(byteArray);
                DockManager.RestoreLayoutFromStream(stream);
                stream.Dispose();
            }
        }

        public string GetLayout()
        {
            string currentLayout = "";
            // This changes the live layout: every LayoutPanel, DocumentPanel included, loses its
            // content, so the gadget controls are detached from their panels once the layout is
            // taken.
            foreach (var item in GadgetDockManager.GetItems())
            {
                //Limpiar contenido figurable
                if (item is LayoutPanel)
                    (item as LayoutPanel).Content = null;
                //Eliminar paneles vacios
                if (item is DocumentGroup && (item as DocumentGroup).GetChildrenCount() == 0)
                {
                    if (item.Parent != null)
                        item.Parent.Remove(item);
                }
            }

            using (MemoryStream stream = new MemoryStream())
            {
                try
                {
                    DockManager.SaveLayoutToStream(stream);
                    // SaveLayoutToStream leaves the position at the end, so without rewinding
                    // ReadToEnd would return nothing.
                    stream.Position = 0;
                    StreamReader reader = new StreamReader(stream);
                    currentLayout = reader.ReadToEnd().TrimOrEmpty();
                }
                catch (Exception ex)
                {
                    // When saving fails, the error is logged and an empty string is returned.
                    LogHelper.LogUnhandledException(ex, null);
                }
            }
            return currentLayout;
        }
    }
}
