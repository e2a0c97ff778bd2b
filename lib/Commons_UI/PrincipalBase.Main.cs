using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using IPoint.Common.BL;
using IPoint.Common.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.BaseWindows
{
    /// <summary>
    /// The main window: opens the screens (use cases) as documents keyed by the menu item that opened
    /// them, runs the notifications check in the background and keeps the gadget pages.
    /// </summary>
    public abstract partial class PrincipalBase : Window
    {
        protected const int LAST_N_NOTIFICATIONS = 20;
        public const string ReporteCustom_BarButtonName = "ReporteCustom_";

        public static MailConfig MailConfiguration { get; set; }

        readonly BackgroundWorker _notificationsWorker = new BackgroundWorker();
        readonly BackgroundWorker _extensionsWorker = new BackgroundWorker();
        int _lastNewNotifications = -1;

        protected PrincipalBase()
        {
            NotificationsTimer = new DispatcherTimer();
            NotificationsTimer.Tick += (s, e) => CheckNotifications();
            _notificationsWorker.DoWork += (s, e) => e.Result = Notifications_DoWork(e);
            _notificationsWorker.RunWorkerCompleted += NotificationsWorker_Completed;
            Loaded += PrincipalBase_Loaded;
        }

        #region Members of the program's main window
        protected abstract DockLayoutManager DockManagerControl { get; }
        protected abstract DocumentGroup DockManagerDocumentContainer { get; }
        protected abstract BarManager BarManagerControl { get; }
        protected abstract DocumentPanel CreateNewDocumentPanel(BarButtonItem item, CasoUso casoToOpen, WaitCursorHelper wait);
        /// <summary>The screen a menu item opens; null when the item runs an action and opens no document.</summary>
        protected abstract CasoUso CreateCasoUso(BarButtonItem item, WaitCursorHelper wait);
        protected abstract CommonFacade GetFacade();
        protected abstract string DirectorioExtensionesDLL { get; }
        protected abstract string URLExtensionesDLL { get; }

        protected abstract BarButtonItem NotificationsInboxMenu { get; }
        protected abstract BarButtonItem NewNotificationsMenu { get; }
        protected abstract string NotificationInboxMenuName { get; }
        /// <summary>Seconds between notification checks; 0 or less checks once, when the window loads.</summary>
        protected abstract int NotificationsInterval { get; }
        protected abstract Popup NewNotificationsPopupControl { get; }
        /// <summary>Runs on a worker thread; returns a Tuple of the unread count and the latest notifications.</summary>
        protected abstract object Notifications_DoWork(DoWorkEventArgs e);
        protected abstract void Notifications_WorkCompleted(List<NotificacionSelectionData> notifications);

        /// <summary>Before the first screen opens: menus, gadget pages, status bar.</summary>
        protected abstract void WindowLoading(WaitCursorHelper wait);
        protected abstract void WindowLoaded(WaitCursorHelper wait);

        /// <summary>The window is closing (open documents already closed); setting Cancel keeps it open.</summary>
        protected virtual void OnAppClosing(CancelEventArgs e, WaitCursorHelper wait) { }

        protected virtual void OnAppClosed() => NotificationsTimer.Stop();

        protected virtual void DockManager_DockItemClosed(object sender, DockItemClosedEventArgs e) { }
        #endregion

        protected DispatcherTimer NotificationsTimer { get; }
        /// <summary>Whether the extension DLLs are downloaded once the window has loaded.</summary>
        protected bool DownloadExtensiones { get; set; }
        /// <summary>The item opened when the window starts.</summary>
        protected BarButtonItem DefaultBarItem { get; set; }
        /// <summary>The gadget pages of the user (open as documents or not).</summary>
        protected List<CasoUso> GadgetsContainerWindows { get; } = new List<CasoUso>();

        void PrincipalBase_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    DockManagerControl.DockItemClosing += DockManager_DockItemClosing;
                    DockManagerControl.DockItemClosed += DockManager_DockItemClosed;
                    WindowLoading(wait);
                    CheckNotifications();
                    if (NotificationsInterval > 0)
                    {
                        NotificationsTimer.Interval = TimeSpan.FromSeconds(NotificationsInterval);
                        NotificationsTimer.Start();
                    }
                    WindowLoaded(wait);
                    if (DockManagerDocumentContainer.Items.Count == 0 && DefaultBarItem != null)
                        MenuItem_Selected(DefaultBarItem, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            try { OnAppClosed(); }
            catch (Exception ex) { LogHelper.LogUnhandledException(ex, this); }
        }

        #region Documents
        /// <summary>The menu item of this name, or null.</summary>
        public BarButtonItem GetMenuButtonItem(string name)
            => BarManagerControl.Items.OfType<BarButtonItem>().FirstOrDefault(x => x.Name == name) ?? FindName(name) as BarButtonItem;

        /// <summary>The open document of the menu item, or null.</summary>
        public BaseLayoutItem DocumentOpened(BarButtonItem item, WaitCursorHelper wait)
            => item == null ? null : DockManagerDocumentContainer.Items.FirstOrDefault(x => x.Tag == item);

        public BaseLayoutItem DocumentOpened(string itemName, WaitCursorHelper wait) => DocumentOpened(GetMenuButtonItem(itemName), wait);

        /// <summary>Shows the screen as a new document under the menu item and brings it forward.</summary>
        public void OpenNewDocument(BarButtonItem item, CasoUso casoUso, WaitCursorHelper wait)
        {
            if (casoUso == null) throw new ArgumentNullException(nameof(casoUso));
            DocumentPanel panel = CreateNewDocumentPanel(item, casoUso, wait);
            // A screen reused after its document closed (a singleton) is still the closed panel's content.
            if (casoUso.Parent is System.Windows.Controls.ContentControl closedPanel) closedPanel.Content = null;
            panel.Tag = item;
            panel.Caption = casoUso.Titulo;
            if (item != null) panel.CaptionImage = item.Glyph;
            panel.Content = casoUso;
            DockManagerDocumentContainer.Add(panel);
            DockManagerControl.DockController.Activate(panel);
        }

        public void OpenNewDocument(string itemName, CasoUso casoUso, WaitCursorHelper wait)
        {
            BarButtonItem item = GetMenuButtonItem(itemName)
                ?? throw new ErrorDeProgramacionException("No existe el item de menú " + itemName);
            OpenNewDocument(item, casoUso, wait);
        }

        /// <summary>Closes the document, asking its screen first; false when it stays open.</summary>
        public bool CloseOpenDocument(BaseLayoutItem document, WaitCursorHelper wait)
            => document != null && DockManagerControl.DockController.Close(document);

        /// <summary>Brings forward the open edit form of the same entity; false when there is none.</summary>
        public bool SelectOpenedEntityEdit(EntityEditForm form)
        {
            ISTEntity entity = form?.EditedEntity;
            if (entity == null || entity.ID == 0) return false;
            BaseLayoutItem opened = DockManagerDocumentContainer.Items.FirstOrDefault(x => x.Content != form && x.Content is EntityEditForm f
                && f.GetType() == form.GetType() && f.EditedEntity != null && f.EditedEntity.GetType() == entity.GetType() && f.EditedEntity.ID == entity.ID);
            if (opened == null) return false;
            DockManagerControl.DockController.Activate(opened);
            return true;
        }

        /// <summary>Removes the document of a screen that failed, without asking it.</summary>
        public void CloseCasoUsoOnError(ICasoUso casoUso)
        {
            BaseLayoutItem panel = DockManagerDocumentContainer.Items.FirstOrDefault(x => x.Content == casoUso);
            if (panel == null) return;
            DockManagerDocumentContainer.Remove(panel);
            if (DockManagerControl.ActiveDockItem == panel) DockManagerControl.ActiveDockItem = null;
        }

        /// <summary>Asks every open screen to close (saving if the user wants); false when one refuses.</summary>
        protected bool CloseOpenedPanels(WaitCursorHelper wait)
        {
            foreach (BaseLayoutItem panel in DockManagerDocumentContainer.Items.ToList())
                if (panel.Content is CasoUso cu && !cu.RequestClose(wait))
                {
                    DockManagerControl.DockController.Activate(panel);
                    return false;
                }
            return true;
        }

        // A document closes only when its screen agrees (it may ask to save).
        void DockManager_DockItemClosing(object sender, DockItemCancelEventArgs e)
        {
            try
            {
                if (e.Item.Parent == DockManagerDocumentContainer && e.Item.Content is CasoUso cu)
                    using (WaitCursorHelper wait = new WaitCursorHelper(this))
                        e.Cancel = !cu.RequestClose(wait);
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Menu
        protected void SubMenu_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                    MenuItem_Selected(e.Item as BarButtonItem ?? sender as BarButtonItem, wait);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>Brings forward the item's open document, else creates its screen (or runs its action).</summary>
        protected void MenuItem_Selected(BarButtonItem item, WaitCursorHelper wait)
        {
            if (item == null) return;
            BaseLayoutItem opened = DocumentOpened(item, wait);
            if (opened != null)
            {
                DockManagerControl.DockController.Activate(opened);
                return;
            }
            CasoUso casoUso = CreateCasoUso(item, wait);
            if (casoUso != null)
                OpenNewDocument(item, casoUso, wait);
        }

        /// <summary>One item per main stored query (ConsultaSQL.EsPrincipal), named ReporteCustom_ID, the query in Tag.</summary>
        protected virtual List<BarItem> GetItemsReportesCustom()
        {
            var items = new List<BarItem>();
            foreach (ConsultaSQL c in GetFacade().GetAllEmptyObject<ConsultaSQL>().Where(x => x.EsPrincipal).OrderBy(x => x.Grupo).ThenBy(x => x.Nombre))
            {
                var item = new BarButtonItem { Name = ReporteCustom_BarButtonName + c.ID, Content = c.Nombre, Hint = c.Descripcion, CategoryName = c.Grupo, Tag = c };
                item.ItemClick += SubMenu_ItemClick;
                BarManagerControl.Items.Add(item);
                items.Add(item);
            }
            return items;
        }
        #endregion

        #region Notifications
        void CheckNotifications()
        {
            if (!_notificationsWorker.IsBusy) _notificationsWorker.RunWorkerAsync();
        }

        void NotificationsWorker_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    LogHelper.LogUnhandledException(e.Error, this);
                    return;
                }
                var result = (Tuple<int, List<NotificacionSelectionData>>)e.Result;
                int nuevas = result.Item1;
                if (NotificationsInboxMenu != null)
                    NotificationsInboxMenu.Content = nuevas > 0 ? $"{NotificationInboxMenuName} ({nuevas})" : NotificationInboxMenuName;
                if (NewNotificationsMenu != null)
                {
                    NewNotificationsMenu.Content = nuevas.ToString();
                    NewNotificationsMenu.IsVisible = nuevas > 0;
                }
                // The popup shows only when more unread notifications arrived since the last check.
                if (NewNotificationsPopupControl != null && _lastNewNotifications >= 0 && nuevas > _lastNewNotifications)
                    NewNotificationsPopupControl.IsOpen = true;
                _lastNewNotifications = nuevas;
                Notifications_WorkCompleted(result.Item2);
            }
            catch (Exception ex)
            {
                LogHelper.LogUnhandledException(ex, this);
            }
        }
        #endregion

        #region Extensions
        /// <summary>
        /// Downloads in the background the DLLs listed in URLExtensionesDLL (URLs separated by ';')
        /// into DirectorioExtensionesDLL, showing the progress in the status item.
        /// </summary>
        protected void DownloadExtensions(BarItem statusItem)
        {
            string dir = DirectorioExtensionesDLL, urls = URLExtensionesDLL;
            if (string.IsNullOrWhiteSpace(dir) || string.IsNullOrWhiteSpace(urls) || _extensionsWorker.IsBusy) return;
            if (statusItem != null) statusItem.Content = "Descargando extensiones...";
            _extensionsWorker.DoWork += ExtensionsWorker_DoWork;
            _extensionsWorker.RunWorkerCompleted += ExtensionsWorker_Completed;
            _extensionsWorker.RunWorkerAsync(Tuple.Create(dir, urls, statusItem));

            void ExtensionsWorker_DoWork(object s, DoWorkEventArgs e)
            {
                Directory.CreateDirectory(dir);
                using (var client = new WebClient())
                    foreach (string url in urls.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()))
                        client.DownloadFile(url, Path.Combine(dir, Path.GetFileName(new Uri(url).LocalPath)));
            }
            void ExtensionsWorker_Completed(object s, RunWorkerCompletedEventArgs e)
            {
                _extensionsWorker.DoWork -= ExtensionsWorker_DoWork;
                _extensionsWorker.RunWorkerCompleted -= ExtensionsWorker_Completed;
                if (statusItem != null) statusItem.Content = "";
                if (e.Error != null) LogHelper.LogUnhandledException(e.Error, this);
            }
        }
        #endregion
    }
}
