/*
 * Handles application self-updates through Squirrel, plus the main window's gadget windows,
 * notifications and a few keyboard and toolbar handlers. An update check runs in one of two ways.
 * The synchronous path asks the user before downloading and reports through a task continuation.
 * The asynchronous path downloads on a BackgroundWorker and shows a message when it completes.
 * Both paths share CheckingUpdateVersion and AppUpdateingVersion as busy flags, back up the user
 * settings before downloading, and reuse one cached UpdateManager. Gadget windows are created,
 * edited and removed through popups, persisted through Facade, and mirrored as bar buttons under
 * Menu_Gadgets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Configuration;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Reflection;
using System.IO;

using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Layout.Core;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Dashboard;
using DevExpress.Xpf.PivotGrid;
using DevExpress.Xpf.Core;

using IPoint.Entities;
using IPoint.Commons;
using IPoint.Commons.Utils;
using IPoint.Common.BL;
using IPoint.Server.BL;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using BeldeVik.Properties;
using BeldeVik.Controls;
using BeldeVik.Misc;
using BeldeVik.Util;

using IPoint.Common.Utils;
using Squirrel;



namespace BeldeVik
{
    public partial class Principal2 : PrincipalBase
    {
        #region UpdateManager

        #region CheckForUpdates
        /// <summary>
        /// Does nothing unless the server allows downloads. With async false, it checks on the
        /// calling thread, asks for confirmation and starts the download. With async true, it
        /// starts the AppUpdateCheck worker, which downloads without asking.
        /// </summary>
        private void CheckForUpdates(WaitCursorHelper wait, bool async = false)
        {
            if (ServerFacade.CanDownloadUpdate())
            {
                if (!async)
                {
                    // Refuses to start while a check is running or a download started earlier has
                    // not finished, because AppUpdateingVersion stays set until the download
                    // continuation clears it.
                    if (CheckingUpdateVersion || AppUpdateingVersion != null) return;

                    try
                    {
                        CheckingUpdateVersion = true;
                        // The check is run inside Task.Run and then waited on, so the work it does
                        // is not scheduled back onto the thread that is blocked in Wait.
                        Squirrel.UpdateInfo update = null;

                        { var t1 = Task.Run(() => { update = GetUpdateManager().CheckForUpdate().Result; }); t1.Wait(); }

                        if (update != null && update.FutureReleaseEntry != null)
                        {
                            var currentAppVersion = GetCurrentAssemblyVersion();

                            var version = update.FutureReleaseEntry.Version.Version;
                            var isNewer = version.CompareTo(currentAppVersion) > 0;

                            if (!isNewer)
                            {
                                MessageHandler.ShowInformationMessage(this, Messages.ApplicationUpdate_NoUpdateAvailable, wait);
                                return;
                            }

                            if (MessageHandler.ShowConfirmationMessage(this, StringUtils.FormatString(Messages.ApplicationUpdateAvailable, update.FutureReleaseEntry.Version.Version.ToString()), wait))
                            {
                                // Setting this before the download starts makes
                                // SquirrelUpdateProgressEvent show progress text and blocks any
                                // new check until the continuation resets it.
                                AppUpdateingVersion = update.FutureReleaseEntry.Version.Version;

                                {
                                    // The settings file is copied before the update so that the
                                    // copy holds the settings as they were under the running
                                    // version.
                                    BackupSettings();

                                    var updateTask = EasyModeMixin.UpdateApp(GetUpdateManager(), SquirrelUpdateProgressEvent);

                                    // The continuation runs off the UI thread, so the message is
                                    // marshalled through the Dispatcher; it also runs when the
                                    // update task fails, then reporting the error instead.
                                    updateTask.ContinueWith((release) =>
                                    {
                                        // Sends a final 100% report while AppUpdateingVersion is
                                        // still set, then clears the version so later progress
                                        // calls blank the status bar item.
                                        SquirrelUpdateProgressEvent(100);
                                        GetUpdateManager().Dispose();
                                        AppUpdateingVersion = null;
                                        if (release.IsFaulted)
                                            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { ExceptionHandler.HandleException(release.Exception.GetBaseException(), this); }));
                                        else
                                            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { MessageHandler.ShowInformationMessage(this, "Se descargo una nueva versión se instalará al reiniciar el programa", wait); }));
                                    });
                                }

                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                    finally
                    {
                        // Only the checking flag is reset here, while the download may still be
                        // running in the background. Re-entry during the download stays blocked by
                        // AppUpdateingVersion.
                        CheckingUpdateVersion = false;
                    }
                    
                }
                else
                {
                    // Skipped while the worker is busy, so repeated requests do not queue a second
                    // background check.
                    if (!AppUpdateCheck.IsBusy) AppUpdateCheck.RunWorkerAsync();
                }
            }
        }

        private void BackupSettings()
        {
            // Gets the per-user configuration that combines the roaming and local levels. Its
            // FilePath is the user.config file holding this user's settings.
            Configuration userSettings = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            var currentSettingsFilename = userSettings.FilePath;

            // The backup goes one folder above the executing assembly's folder, overwriting any
            // earlier last.config, so it sits outside the folder of the running version.
            var backupSettingsFilename = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\..\last.config";

            File.Copy(currentSettingsFilename, backupSettingsFilename, true);
        }

        /// <summary>
        /// Squirrel may call this from a background thread, so every change to sbUpdatingApp goes
        /// through the Dispatcher.
        /// </summary>
        private void SquirrelUpdateProgressEvent(int percent)
        {
            if (sbUpdatingApp != null && AppUpdateingVersion != null)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => 
                {
                    // AppUpdateingVersion is checked again inside the queued action, because it
                    // may have been cleared between scheduling and running. For example, the
                    // continuation may have run first.
                    if (AppUpdateingVersion != null) sbUpdatingApp.Content = string.Format("Descargando actualización V.{0}. ({1}% completado).", AppUpdateingVersion, percent);
                    else sbUpdatingApp.Content = "";
                }));
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => 
                {
                    sbUpdatingApp.Content = "";
                }));
            }
        }

        private System.Version GetCurrentAssemblyVersion()
        {
            var assembly = Assembly.GetExecutingAssembly();

            AssemblyName assemblyName = assembly.GetName();
            Version ver = assemblyName.Version;

            return ver;
        }

        private Squirrel.UpdateManager GetUpdateManager()
        {
            // The manager is created once and cached in _SquirrelUpdateManager. Both update paths
            // and their cleanup calls get the same instance through this method.
            if (_SquirrelUpdateManager == null)
            {
                var appName = GetCurrentApplicationAssemblyName();
                using (var mgr = Squirrel.UpdateManager.GitHubUpdateManager(appName))
                {
                    // GitHubUpdateManager returns a task. It is waited on so that the manager is
                    // ready before it is stored.
                    mgr.Wait();
                    _SquirrelUpdateManager = mgr.Result;
                }
            }
            return _SquirrelUpdateManager;
        }

        private string GetCurrentApplicationAssemblyName()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var attribs = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            // Reads the product name from AssemblyProductAttribute, or uses an empty string when
            // the attribute is missing.
            var product = attribs.Length == 0 ? "" : ((AssemblyProductAttribute)attribs[0]).Product;

            // A product name containing "test" in any letter case selects the test release source.
            // Any other name, including an empty one, selects the regular release source.
            if (product != null && product.ToLowerInvariant().Contains("test"))
                return "https://github.com/brilania/BeldeVikTests";
            else
                return "https://github.com/brilania/BeldeVikReleases";
        }
           

        private void CurrentDeployment_UpdateProgressChanged(object sender, System.Deployment.Application.DeploymentProgressChangedEventArgs e)
        {
            try
            {
                // Byte counts are divided by 1024 twice with integer division to get whole
                // megabytes. For example, 5,767,168 bytes shows as 5. Any exception is swallowed
                // so that a progress update can never interrupt the deployment.
                sbUpdatingApp.Content = StringUtils.FormatString(Messages.ApplicationUpdate_Progress, AppUpdateingVersion, e.BytesCompleted / 1024 / 1024, e.BytesTotal / 1024 / 1024, e.ProgressPercentage);
            }
            catch (Exception)
            {
            }
        }

        private void CurrentDeployment_UpdateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // The wait cursor stays up while the result message is shown, and it is passed on
                // so the message handler can work with it.
                using (var wait = new WaitCursorHelper(this))
                {
                    sbUpdatingApp.Content = "";

                    if (e.Error != null)
                    {
                        // On failure, the user sees the error, the exception is logged, and the
                        // logged details are mailed to support.
                        MessageHandler.ShowErrorMessage(this, StringUtils.FormatString(Messages.ApplicationUpdateError, AppUpdateingVersion.ToString()), wait);
                        var exceptionInfo = LogHelper.LogUnhandledException(e.Error);
                        MailUtils.SendMailToSupport(exceptionInfo.Item1, "INFO:" + exceptionInfo.Item2, true);
                    }
                    else
                    {
                        try
                        {
                            // The flag stops a second success message from opening while one is
                            // already showing. The finally block clears it once the message is
                            // closed.
                            if (!ShowingUpdateSuccessfullMsg)
                            {
                                ShowingUpdateSuccessfullMsg = true;
                                MessageHandler.ShowInformationMessage(this, StringUtils.FormatString(Messages.ApplicationUpdateSuccess, AppUpdateingVersion.ToString()), wait);
                            }
                        }
                        finally
                        {
                            ShowingUpdateSuccessfullMsg = false;
                        }

                        // Extensions are downloaded only after a successful update, and progress
                        // is reported through the same status bar item.
                        DownloadExtensions(sbUpdatingApp);
                    }

                    // Clearing the version ends the busy state, so CheckForUpdates can run again.
                    AppUpdateingVersion = null;
                }
            }
            catch (Exception)
            {
            }

        }
            
        private void AppUpdateCheck_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                // DoWork puts a ReleaseEntry in Result only when a newer release was downloaded. A
                // null result means no message is shown.
                var updateResult = e.Result as Squirrel.ReleaseEntry;
                if (updateResult != null)
                {
                    using (var wait = new WaitCursorHelper(this))
                        MessageHandler.ShowInformationMessage(this, "Se descargo una nueva versión se instalará al reiniciar el programa", wait);
                }
            }
        }

        private void AppUpdateCheck_DoWork(object sender, DoWorkEventArgs e)
        {
            // The thread is named only once, because a thread's Name can be set a single time and
            // pool threads may be reused.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "AppUpdateCheck_BGWorker";

            try
            {
                // Runs synchronously on the worker thread by blocking on Result. The version test
                // below matches the one in CheckForUpdates.
                Squirrel.UpdateInfo updateResult = GetUpdateManager().CheckForUpdate().Result;

                if (updateResult.FutureReleaseEntry != null && updateResult.FutureReleaseEntry.Version.Version.CompareTo(GetCurrentAssemblyVersion()) > 0)
                {
                    CheckingUpdateVersion = true;
                    AppUpdateingVersion = updateResult.FutureReleaseEntry.Version.Version;
                    BackupSettings();

                    // Waiting on the update keeps the worker busy until the download finishes.
                    // This is what makes AppUpdateCheck.IsBusy block a second background check.
                    var updateTask = EasyModeMixin.UpdateApp(GetUpdateManager(), SquirrelUpdateProgressEvent);

                    updateTask.Wait();
                    CheckingUpdateVersion = false;

                    SquirrelUpdateProgressEvent(100);
                    GetUpdateManager().Dispose();
                    AppUpdateingVersion = null;

                    // The release entry becomes the worker's result, which tells
                    // RunWorkerCompleted to announce the new version.
                    e.Result = updateResult.FutureReleaseEntry;
                }
                else
                {
                    e.Result = null;
                }
            }
            catch (Exception ex)
            {
                CheckingUpdateVersion = false;

                // Two Squirrel failures end the check silently: the app was not installed by
                // Squirrel, or another instance holds the update lock. The match is on substrings
                // of the inner exception's message.
                if (ex.InnerException != null && ex.InnerException.Message.Contains("Update.exe not found, not a Squirrel"))
                    return;

                if (ex.InnerException != null && ex.InnerException.Message.Contains("Couldn't acquire lock, is another instance running"))
                    return;

                ExceptionHandler.HandleException(ex, this);
            }

        }
        #endregion CheckForUpdate
        #endregion UpdateManager

        /// <summary>
        /// When a docked panel that hosts a GadgetControl closes, the close is forwarded to that
        /// gadget's own GadgetWindow so it can handle it. Other items are ignored, and any
        /// exception is swallowed.
        /// </summary>
        protected override void DockManager_DockItemClosed(object sender, DockItemClosedEventArgs e)
        {
            try
            {
                if (e.Item != null  && e.Item is LayoutPanel && (e.Item as LayoutPanel).Content is GadgetControl)
                {
                    GadgetWindow wnd = ((GadgetControl)(e.Item as LayoutPanel).Content).GadgetWindowControl;
                    wnd.GadgetDockManager_DockItemClosed(sender, e);
                }
            }
            catch { }
        }



        protected override BarManager BarManagerControl
        {
            get { return BManager; }
        }

        protected override BarButtonItem NotificationsInboxMenu
        {
            get
            {
                return SubMenu_Notificaciones_Inbox;
            }
        }

        protected override BarButtonItem NewNotificationsMenu
        {
            get
            {
                return sbNewNotifs;
            }
        }

        protected override int NotificationsInterval
        {
            get
            {
                // Supplies 0 as the notifications interval to PrincipalBase.
                return 0;
            }
        }

        protected override System.Windows.Controls.Primitives.Popup NewNotificationsPopupControl
        {
            get { return NewNotificationsPopup; }
        }
        
        /// <summary>
        /// Gets the latest LAST_N_NOTIFICATIONS entries and the count of new notifications, and
        /// returns them together as a tuple of (count, list) for the base class to use.
        /// </summary>
        protected override object Notifications_DoWork(DoWorkEventArgs e)
        {
            List<NotificacionSelectionData> lastNotifications = Facade.GetLastNNotificaciones(LAST_N_NOTIFICATIONS);
            int newNotifications = Facade.CountNewNotifications();
            return new Tuple<int, List<NotificacionSelectionData>>(newNotifications, lastNotifications);
        }

        protected override string NotificationInboxMenuName
        {
            get { return Properties.MenuNames.Inbox; }
        }

        protected override void Notifications_WorkCompleted(List<NotificacionSelectionData> notifications)
        {
            RefershNotifications(notifications);
        }

        /// <summary>
        /// Brings _Notificaciones and the bound Notificaciones wrappers in line with the latest
        /// list, fetching that list when none is given. For example, holding {A, B} and receiving
        /// {B, C} removes A from both collections and adds C, marked as new.
        /// </summary>
        private void RefershNotifications(List<NotificacionSelectionData> lastNotifications = null)
        {
            if (lastNotifications == null) lastNotifications = Facade.GetLastNNotificaciones(LAST_N_NOTIFICATIONS);

            // Except uses NotificacionSelectionData's own equality, so items that compare equal
            // are left untouched.
            List<NotificacionSelectionData> addItems = lastNotifications.Except(_Notificaciones).ToList();
            foreach (var item in _Notificaciones.Except(lastNotifications).ToList())
            {
                // Removal matches by ID with Single, which throws if either collection holds no
                // entry or more than one entry with that ID.
                var baseItem = _Notificaciones.Single(x => x.ID == item.ID);
                _Notificaciones.Remove(baseItem);

                var uiItem = Notificaciones.Single(x=> x.Notification.ID == item.ID);
                Notificaciones.Remove(uiItem);
            }

            if (addItems.Any())
            {
                addItems.ForEach(x => _Notificaciones.Add(x));
                addItems.ForEach(x => Notificaciones.Add(new NotificationWrapper() { Notification = x, IsNew = true }));
            }

        }

        /// <summary>
        /// Passes the notification by reference together with a new BeldeVikApp wrapping this
        /// Facade. The handler performs the notification's task, optionally taking it.
        /// </summary>
        public void OpenNotificacionTask(IPoint.Entities.NotificacionSelectionData notif, bool tomarTarea, IPoint.Commons.Utils.WaitCursorHelper wait)
        {
            NotificacionHandler.DoNotificacionWindowTask(ref notif, new BeldeVikApp(Facade), tomarTarea, this, wait);
        }

        /// <summary>
        /// The window content is loaded at most once. The flag is set before loading starts, so
        /// even a failed load is not retried.
        /// </summary>
        private void LoadGadgetWindowContent(GadgetWindowUsuario gWindow, GadgetWindow wnd)
        {
            if (wnd.GadgetContentLoaded)
                return;

            wnd.GadgetContentLoaded = true;

            // The saved layout is loaded first so that panels named for each gadget exist and can
            // be found below.
            wnd.LoadLayout(gWindow.Layout);

            List<GadgetUsuario> gadgets = gWindow.GadgetsUsuario.ToList();
            List<GadgetControl> addGadgetsList = new List<GadgetControl>();
            foreach (GadgetUsuario gu in gadgets)
            {
                try
                {
                    IPoint.Commons.Interfaces.IGadget gadget = this.Facade.GetGadget(gu.ImplGadget);

                    if (gadget != null)
                    {
                        gadget.CreateFacade();
                        // Looks up the panel whose name is "GadgetItem_", then the gadget name
                        // passed through QuitSpaces_Dots_Dash, then "_" and the gadget user's ID.
                        DocumentPanel panel = DockLayoutManagerExtension.GetItem(wnd.DockManager, "GadgetItem_" + IPoint.Commons.Utils.StringUtils.QuitSpaces_Dots_Dash(gadget.GadgetName) + "_" + gu.ID.ToString()) as DocumentPanel;
                        (gadget as IPoint.Gadgets.GadgetBase).Container = wnd as UIElement;
                        GadgetControl gc = new GadgetControl(gadget, gu, this, wnd);

                        // A gadget with a saved panel is placed into that panel. The rest are held
                        // back and added once the layout has been applied again.
                        if (panel != null)
                            wnd.AddGadgetControl(gc, panel);
                        else
                            addGadgetsList.Add(gc);
                    }
                }
                catch (ArgumentNullException ex)
                {
                    // Only ArgumentNullException is caught. It is logged and that gadget is
                    // skipped, while any other exception stops the whole load.
                    LogHelper.LogUnhandledException(ex);
                }
            }

            wnd.LoadLayout(gWindow.Layout);

            foreach (var gd in addGadgetsList)
                wnd.AddGadgetControl(gd, null);

            // Clears out layout panels that ended up with no gadget in them.
            wnd.RemoveEmptyPanels();            
        }

        private void AddGadget_MenuClick(WaitCursorHelper wait)
        {
            // Acts only when the active dock item is a DocumentPanel, and treats its content as
            // the GadgetWindow that receives the new gadget.
            DocumentPanel panel = DockManagerPrincipal.ActiveDockItem as DocumentPanel;

            if (panel != null)
            {
                GadgetWindow wnd = panel.Content as GadgetWindow;
                wnd.AddGadget(wait);
            }
        }

        private void AddGadgetWindow_MenuClick(WaitCursorHelper wait)
        {
            GadgetWindowUsuario gwUser = Facade.CreateNewGadgetWindow();
            GadgetWindow wnd = new GadgetWindow(new BeldeVikApp(), this, gwUser);
            EditGadgetWindowPopup popup = new EditGadgetWindowPopup(new BeldeVikApp(Facade), wnd, true);

            // Nothing is saved or shown unless the popup is confirmed. On confirmation, the window
            // is persisted, given a menu button, registered in GadgetsContainerWindows and opened.
            if (popup.ShowPopup(this, wait))
            {
                Facade.SaveUserGadegtWindow(wnd.GadgetWindowUsr);

                #region Crear botón y mostrar pantalla
                BarButtonItem item = CreateGadgetBarBurronItem(gwUser);
                BManager.Items.Add(item);
                BarItemLink link = item.CreateLink();
                // The link shows both text and a small glyph aligned to the left, so it matches
                // the other entries in the gadgets menu.
                link.BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph;
                link.UserGlyphAlignment = Dock.Left;
                link.UserGlyphSize = GlyphSize.Small;
                Menu_Gadgets.ItemLinks.Add(link);
                // Agrega la ventana al Container
                GadgetsContainerWindows.Add(wnd);

                // Abre la nueva ventana
                OpenNewDocument(item, wnd, wait);

                #endregion

            }
        }

        private void EditGadgetWindow_MenuClick(WaitCursorHelper wait)
        {
            DocumentPanel dPanel = DockManagerPrincipal.ActiveDockItem as DocumentPanel;

            if (dPanel != null)
            {
                GadgetWindow window = dPanel.Content as GadgetWindow;

                EditGadgetWindowPopup popup = new EditGadgetWindowPopup(new BeldeVikApp(Facade), window, false);

                if (popup.ShowPopup(this, wait))
                {
                    Facade.SaveUserGadegtWindow(window.GadgetWindowUsr);

                    // The window numbered -1111 has no dynamic bar button, so only other windows
                    // get their button renamed. The button is found by
                    // DynamicGadgetWnd_BarButtonName plus the window's Pagina, and First throws if
                    // no such button exists.
                    if (window.NumeroGadgetWindow != -1111)
                    {
                        var item = BManager.Items.OfType<BarButtonItem>().Where(x => x.Name == DynamicGadgetWnd_BarButtonName + window.Pagina).First();
                        item.Content = window.GadgetWindowUsr.Nombre;
                    }

                    // Actualiza el titulo y la imagen de la pestaña
                    ImageOrEmptyImageConverter converter = new ImageOrEmptyImageConverter();
                    BitmapImage imgMenu = converter.Convert(window.GadgetWindowUsr.ImagenMenu, typeof(BitmapImage), ImageConverterType.Small, null) as BitmapImage;

                    dPanel.Caption = window.GadgetWindowUsr.Nombre;
                    // The tab image is converted at the small size and then scaled to 25 by 25
                    // pixels, to fit the tab caption.
                    dPanel.CaptionImage = ImageHelper.ScaleImage(imgMenu, 25, 25);
                }
            }
        }

        private void RemoveGadgetWindow_MenuClick(WaitCursorHelper wait)
        {
            DocumentPanel dPanel = DockManagerPrincipal.ActiveDockItem as DocumentPanel;

            if (dPanel != null)
            {
                GadgetWindow window = dPanel.Content as GadgetWindow;

                if (window != null)
                {
                    // The window numbered -1111 cannot be removed, so the user gets an error
                    // message instead.
                    if (window.NumeroGadgetWindow == -1111)
                    {
                        MessageHandler.ShowErrorMessage(this, BeldeVik.Properties.Labels.Principal_RemoveGadgetWindowInicio, wait);
                        return;
                    }

                    if (MessageHandler.ShowConfirmationMessage(this, BeldeVik.Properties.Labels.GadgetWindow_confirmDelete, wait))
                    {
                        // The window is deleted from storage, dropped from the container and its
                        // tab is closed, before the button is removed. FirstOrDefault lets removal
                        // finish even when no matching button exists.
                        Facade.DeleteUserGadegtWindow(window.GadgetWindowUsr);
                        GadgetsContainerWindows.Remove(window);
                        DockManagerPrincipal.DockController.Close(dPanel);

                        var item = BManager.Items.OfType<BarButtonItem>().Where(x => x.Name == DynamicGadgetWnd_BarButtonName + window.Pagina).FirstOrDefault();

                        if (item != null)
                        {
                            // The links are copied to a list first, because removing them from
                            // Menu_Gadgets changes the collection being iterated.
                            item.Links.ToList().ForEach(x => Menu_Gadgets.ItemLinks.Remove(x));
                            BManager.Items.Remove(item);
                        }
                    }
                }
            }

        }


        private void PrincipalBase_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Pantalla de Consulta SKU
                if (e.Key == Key.F12 && SessionManager.GetInstance().Empresa != null)
                {
                    using (WaitCursorHelper wait = new WaitCursorHelper(this))
                    {
                        MenuItem_Selected(SubMenu_ConsultaSKU, wait);
                    }
                }
                // Pantalla de ayuda rapida - Enviar mail
                else if (e.Key == Key.F1)
                {
                    SessionManager session = SessionManager.GetInstance();

                    using (WaitCursorHelper wait = new WaitCursorHelper(this))
                    {
                        // The support mail is labelled with the session's company name, or with
                        // the commercial group name when no company is set.
                        this.ShowWindowDialog(new SendMail(CompanySupportMail, session.Empresa != null ? session.Empresa.Nombre : session.GrupoComercial.Nombre, "BeldeVik", session.Usuario.NombreUsuario, true), wait);

                        // After the dialog closes, memory is collected, pending finalizers are
                        // run, and memory is collected again, so objects released by those
                        // finalizers are reclaimed too.
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        System.GC.Collect();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        private void Fecha_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void CloseChangeFecha_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes the date change popup. Any error goes to the shared exception handler.
                ChangeFechaPopup.IsOpen = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
               ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BarFavs_VisibleChanged(object sender, BarVisibileChangedEventArgs e)
        {
            try
            {
                // The border follows the favourites bar. It is collapsed rather than hidden so it
                // takes no layout space while the bar is invisible.
                BarFavsBorder.Visibility = e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
