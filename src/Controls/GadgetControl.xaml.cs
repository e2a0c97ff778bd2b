/*
 * Wraps one gadget in a user control that shows the gadget's content along with refresh, settings
 * and remove buttons. The first constructor builds a new GadgetUsuario record from the gadget's
 * default settings and the owning page, and saves it. The second constructor wraps an existing
 * record and starts tracking it. Both then run the shared setup in Constuctor, which asks the
 * gadget to create its content and places that content in GadgetContent. Edited settings are
 * copied back into the record and saved through Principal.Facade, and then the gadget reapplies
 * them and refreshes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using IPoint.Commons.Interfaces;
using IPoint.Gadgets;
using IPoint.Commons.Utils;
using System.Resources;
using IPoint.Entities;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Core.Serialization;
using System.Windows.Input;

namespace BeldeVik.Controls
{
    /// <summary>
    /// Interaction logic for GadgetControl.xaml
    /// </summary>
    public partial class GadgetControl : UserControl
    {
        private Principal2 Principal;

        public GadgetUsuario GadgetUsuario { get; private set; }

        public IGadget Gadget;

        public GadgetWindow GadgetWindowControl { get; private set; }

        public GadgetControl(IGadget gadget, Principal2 window,
            GadgetWindowUsuario gwindow, GadgetWindow gadgetWindowControl)
        {
            try
            {
                using (var waitCursor = new WaitCursorHelper(this))
                {
                    // The facade is created before anything else so the gadget can be used further
                    // down.
                    gadget.CreateFacade();
                    // The new record takes its page from the window record and stores the gadget's
                    // default settings as a string.
                    this.GadgetUsuario = new GadgetUsuario()
                    {
                        ImplGadget = gadget.GadgetID,
                        GadgetWindow = gwindow,
                        Pagina = gwindow.Numero,
                        Settings = IPoint.Gadgets.GadgetBase.GetHashtableAsString(gadget.DefaultSettings)
                    };

                    // Principal must be set before SaveUserGadget, because saving goes through
                    // Principal.Facade.
                    this.Principal = window;
                    // The record is saved before Constuctor builds the content and uses
                    // GadgetUsuario.ID for the serialization ID.
                    SaveUserGadget(waitCursor);
                    Constuctor(gadget, window, gadgetWindowControl);
                }

            }
            catch (Exception ex)
            {
                // Any failure is logged and not rethrown, including the null-content error raised
                // in Constuctor, so the caller still receives the instance.
                LogHelper.LogUnhandledException(ex, null);
            }
        }
       
        public GadgetControl(IGadget gadget, GadgetUsuario gUsuario, Principal2 window, GadgetWindow gadgetWindowControl)
        {
            try
            {
                this.GadgetUsuario = gUsuario;
                // An existing record is tracked instead of being saved again.
                this.GadgetUsuario.StartTracking();
                Constuctor(gadget, window, gadgetWindowControl);
            }
            catch (Exception ex)
            {
                LogHelper.LogUnhandledException(ex, null);
            }
        }

        private void Constuctor(IGadget gadget, Principal2 window, GadgetWindow gadgetWindowControl)
        {
            this.Principal = window;
            this.GadgetWindowControl = gadgetWindowControl;
            this.Gadget = gadget;
            // InitializeComponent must run before the named elements ImgRefresh, ImgConfig,
            // ContentGrid and GadgetContent are used.
            InitializeComponent();

            ImgRefresh.Visibility = gadget.AllowRefresh ? Visibility.Visible : Visibility.Collapsed;
            ImgConfig.Visibility = gadget.HasGadgetSettings ? Visibility.Visible : Visibility.Collapsed;

            // The content is built from the record's stored settings string rather than from the
            // gadget's defaults.
            UserControl usercontrol = Gadget.CreateGadget(GadgetUsuario.Settings, ContentGrid, GadgetUsuario);
            // A missing control is turned into an exception, which the calling constructor catches
            // and logs.
            if (usercontrol == null)
                throw new ArgumentNullException("Gadget Control");
            usercontrol.Margin = new Thickness(3);
            if (Gadget.CanResize)
            {
                // NaN width and height let resizable content stretch to its panel, while other
                // content keeps the size it set itself.
                usercontrol.Height = double.NaN;
                usercontrol.Width = double.NaN;
            }
            GadgetContent.Content = usercontrol;
            // Tying the serialization ID to the record lets saved layouts match each control, so
            // record 42 gives "GadgetControl_ID42".
            DXSerializer.SetSerializationID(this, "GadgetControl_ID" + GadgetUsuario.ID.ToString());
        }

        /// <summary>
        /// Writes the current record through the main window's facade, so Principal must already be
        /// set.
        /// </summary>
        internal void SaveUserGadget(WaitCursorHelper wait)
        {
            Principal.Facade.SaveUserGadget(GadgetUsuario);
        }
        
        private void Options_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                using (var waitCursor = new WaitCursorHelper(this))
                {
                    // Only a confirmed edit changes anything: the settings string is copied into
                    // the record, the record is saved, and then the gadget reapplies its settings
                    // and refreshes.
                    if (Gadget.HasGadgetSettings && Gadget.EditGadgetSettings(waitCursor))
                    {
                        GadgetUsuario.Settings = Gadget.GetSettingsAsString();
                        SaveUserGadget(waitCursor);
                        ((GadgetBase)Gadget).SetControlSettings();
                        ((GadgetBase)Gadget).RefreshGadget(false);
                    }


                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Remove_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                using (var waitCursor = new WaitCursorHelper(this))
                {
                    // Closes the dock manager's active item, and the window's DockItemClosed
                    // handler then deletes the gadget record.
                    DocumentPanel panel = GadgetWindowControl.DockManager.ActiveDockItem as DocumentPanel;
                    GadgetWindowControl.DockManager.DockController.Close(panel);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void Rerresh_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Uses the same flag that decides whether the refresh button is visible.
                if (Gadget.AllowRefresh)
                {
                    using (var waitCursor = new WaitCursorHelper(this))
                    {
                        ((GadgetBase)Gadget).RefreshGadget(false);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Passes the close notification on only when the content derives from GadgetControlBase;
        /// GadgetWindow calls this before deleting the record.
        /// </summary>
        public void OnClosed()
        {
            if (GadgetContent.Content is GadgetControlBase)
                ((GadgetControlBase)GadgetContent.Content).OnClosed();
        }

    }
}
