using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.BaseWindows
{
    /// <summary>
    /// Base of every screen (use case): shown as a document of the main window or as a modal popup.
    /// Its DataContext is itself, so views bind to the screen's properties.
    /// </summary>
    public abstract partial class CasoUso : UserControl, INotifyPropertyChanged
    {
        public enum PromptSaveResult { Yes, No, Cancel, NoChanges, Canceled = Cancel, Nothing = NoChanges, Accept = Yes }

        QueryHelper _queryHelper;
        Window _popupWindow;
        string _titulo;
        bool _isModified;
        EditState _state;
        bool _hooked, _closeCancelled;

        protected CasoUso() : this(null) { }

        protected CasoUso(IIPointApp app)
        {
            App = app;
            DataContext = this;
            Loaded += (s, e) => HookModifications();
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key != Key.Escape || !IsPopup) return;
                try { using (var wait = WaitCursor()) OnEscape(wait); }
                catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
                e.Handled = true;
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IIPointApp App { get; protected set; }
        public CommonFacade Facade => App?.Facade;

        /// <summary>The query context of this screen; created on first use, released when the screen closes.</summary>
        public QueryHelper _QueryHelper
        {
            get => _queryHelper ?? (_queryHelper = new QueryHelper());
            set => _queryHelper = value;
        }

        /// <summary>The window that holds the screen: its popup, else the window it is shown in.</summary>
        public Window ContainerWindow => _popupWindow ?? Window.GetWindow(this) ?? Application.Current?.MainWindow;

        bool _isPopup;
        /// <summary>Shown in its own window, or marked to be shown so before it is.</summary>
        public bool IsPopup { get => _popupWindow != null || _isPopup; protected set => _isPopup = value; }
        public bool IsPopupMaximized { get; set; }
        /// <summary>Result of the screen when shown as a popup (true = accepted).</summary>
        public bool CasoResult { get; set; }

        public string Titulo
        {
            get
            {
                if (_titulo != null) return _titulo;
                object id = App?.CasoUsoID?.Id;
                return id is DevExpress.Xpf.Bars.BarItem item && item.Content != null ? item.Content.ToString() : GetType().Name;
            }
            set
            {
                _titulo = value;
                if (ContentTitleElement is TextBlock tb) tb.Text = value;
                else if (ContentTitleElement is ContentControl cc) cc.Content = value;
                if (_popupWindow != null) _popupWindow.Title = value;
                RaisePropertyChanged(nameof(Titulo));
            }
        }

        /// <summary>Element that shows the title inside the screen, if any.</summary>
        public virtual FrameworkElement ContentTitleElement => null;

        /// <summary>Part of the screen whose editors mark it as modified when the user changes them; null = none.</summary>
        protected virtual Visual ModificationControlContainer => null;

        public bool IsModified
        {
            get => _isModified;
            set
            {
                if (_isModified == value) return;
                _isModified = value;
                RaisePropertyChanged(nameof(IsModified));
                OnModifiedChanged();
            }
        }

        public EditState State
        {
            get => _state;
            protected set
            {
                if (_state == value) return;
                _state = value;
                RaisePropertyChanged(nameof(State));
                WindowStateChanged(value);
            }
        }

        public virtual void WindowStateChanged(EditState state) { }

        protected virtual void OnModifiedChanged() { }

        public virtual void SetModified(FrameworkElement sender)
        {
            IsModified = true;
        }

        public WaitCursorHelper WaitCursor() => new WaitCursorHelper(this);

        #region PropertyChanged
        public void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public void RaisePropertyChanged<TSender, TProperty>(TSender sender, Expression<Func<TSender, TProperty>> property) =>
            RaisePropertyChanged(FirstMember(property.Body));

        /// <summary>Raises the change of the property read by the lambda (x => x.Prop); a lambda that reads none refreshes all.</summary>
        public void RaisePropertyChanged(Func<dynamic, object> property)
        {
            var recorder = new MemberRecorder();
            property(recorder);
            RaisePropertyChanged(recorder.First);
        }

        static string FirstMember(System.Linq.Expressions.Expression e)
        {
            string name = null;
            while (e is UnaryExpression u) e = u.Operand;
            while (e is MemberExpression m) { name = m.Member.Name; e = m.Expression; }
            return name;
        }

        // Records the first member read on it; later reads chain through it.
        class MemberRecorder : DynamicObject
        {
            public string First;
            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                if (First == null) First = binder.Name;
                result = this;
                return true;
            }
        }
        #endregion

        #region Modifications
        void HookModifications()
        {
            if (_hooked || !(ModificationControlContainer is UIElement c)) return;
            _hooked = true;
            c.AddHandler(TextBoxBase.TextChangedEvent, new RoutedEventHandler(EditorChanged), true);
            c.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(EditorChanged), true);
            c.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(EditorChanged), true);
            c.AddHandler(Selector.SelectionChangedEvent, new RoutedEventHandler(EditorChanged), true);
        }

        void EditorChanged(object sender, RoutedEventArgs e)
        {
            // A row picked in a grid is navigation, not an edit.
            if (e.OriginalSource is DataGrid || e.OriginalSource is GridControl) return;
            if (e.OriginalSource is FrameworkElement fe && CanTrackChange(fe))
                SetModified(fe);
        }

        /// <summary>Whether a change the user made in an editor counts as a modification now.</summary>
        protected virtual bool CanTrackChange(FrameworkElement source) => IsLoaded && IsModificationControlEnabled && Controls.ControlAttachedProperties.NotifiesParent(source);
        #endregion

        #region Popup and closing
        /// <summary>Shows the screen as a modal window over the owner; returns CasoResult.</summary>
        public virtual bool ShowPopup(Window owner, WaitCursorHelper wait = null)
        {
            CasoResult = false;
            var win = PopupWindow(owner);
            try
            {
                using (WaitCursorHelper.Suspend(wait))
                    win.ShowDialog();
            }
            finally
            {
                win.Content = null;
                _popupWindow = null;
            }
            return CasoResult;
        }

        // The window that shows the screen as a popup over the owner.
        Window PopupWindow(Window owner)
        {
            // A screen reused as a popup (a singleton) may still be the content of its closed document.
            if (base.Parent is DevExpress.Xpf.Docking.BaseLayoutItem closed && closed.Parent == null) closed.Content = null;
            var win = new Window
            {
                Title = Titulo,
                Content = this,
                ShowInTaskbar = false,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            if (owner != null && owner.IsLoaded) win.Owner = owner;
            if (IsPopupMaximized) win.WindowState = WindowState.Maximized;
            else if (!double.IsNaN(Width) && !double.IsNaN(Height)) win.SizeToContent = SizeToContent.WidthAndHeight;
            else { win.Width = 1000; win.Height = 650; }
            win.Closing += (s, e) =>
            {
                try { using (var w = WaitCursor()) OnClosing(s, e, w); }
                catch (Exception ex) { e.Cancel = true; ExceptionHandler.HandleException(ex, win); }
                _closeCancelled = e.Cancel;
                if (!e.Cancel) ReleaseResources();
            };
            win.Closed += (s, e) =>
            {
                try { using (var w = WaitCursor()) OnClosed(s, e, w); }
                catch (Exception ex) { ExceptionHandler.HandleException(ex, Application.Current?.MainWindow); }
            };
            _popupWindow = win;
            win.Loaded += (s, e) => Opened?.Invoke(this, EventArgs.Empty);
            return win;
        }

        /// <summary>Closes the popup, or the main-window document that holds the screen; false when it stays open.</summary>
        public virtual bool Close(WaitCursorHelper wait = null)
        {
            if (_popupWindow != null)
            {
                _closeCancelled = false;
                _popupWindow.Close();
                return !_closeCancelled;
            }
            DependencyObject d = this;
            while (d != null && !(d is DevExpress.Xpf.Docking.BaseLayoutItem)) d = Parent(d);
            var panel = d as DevExpress.Xpf.Docking.BaseLayoutItem;
            while (d != null && !(d is DevExpress.Xpf.Docking.DockLayoutManager)) d = Parent(d);
            return panel != null && d is DevExpress.Xpf.Docking.DockLayoutManager manager && manager.DockController.Close(panel);
        }

        static DependencyObject Parent(DependencyObject d) =>
            (d is Visual ? VisualTreeHelper.GetParent(d) : null) ?? LogicalTreeHelper.GetParent(d);

        /// <summary>Asks the screen whether it may close (saving if the user wants); true = closed.</summary>
        public bool RequestClose(WaitCursorHelper wait)
        {
            var e = new CancelEventArgs();
            OnClosing(this, e, wait);
            if (!e.Cancel) ReleaseResources();
            return !e.Cancel;
        }

        protected virtual void OnClosing(object sender, CancelEventArgs e, WaitCursorHelper wait)
        {
            switch (PromptSave(wait))
            {
                case PromptSaveResult.Yes:
                    if (!DoSave(true, wait)) e.Cancel = true;
                    break;
                case PromptSaveResult.Cancel:
                    e.Cancel = true;
                    break;
            }
        }

        /// <summary>Called once the screen has closed.</summary>
        protected virtual void OnClosed(object sender, EventArgs e, WaitCursorHelper wait) { }

        protected virtual PromptSaveResult PromptSave(WaitCursorHelper wait)
        {
            if (_saving || !IsModified || !ConfirmOnCancel) return PromptSaveResult.NoChanges;
            switch (MessageHandler.ShowConfirmationMessageCancel(ContainerWindow, Messages.Confimation_SaveBeforeExit, wait))
            {
                case MessageConfirmationResult.Yes: return PromptSaveResult.Yes;
                case MessageConfirmationResult.No: return PromptSaveResult.No;
                default: return PromptSaveResult.Cancel;
            }
        }

        /// <summary>Saves the screen's changes; false keeps the screen as it is (e.g. validation failed).</summary>
        protected virtual bool DoSave(bool closing, WaitCursorHelper wait)
        {
            IsModified = false;
            return true;
        }

        /// <summary>Escape in a popup closes it.</summary>
        protected virtual void OnEscape(WaitCursorHelper wait) => Close(wait);

        void ReleaseResources()
        {
            if (DisposeContextOnClosed) _queryHelper?.Dispose();
            _queryHelper = null;
        }
        #endregion

        #region Helpers for screens
        /// <summary>Opens the selection window of T; null when cancelled.</summary>
        public EntitySelectionData<T> SelectEntity<T>(WaitCursorHelper wait) where T : ISTEntity, new() =>
            App.SelectEntity<T>(ContainerWindow, wait);

        /// <summary>Removes the grid's focused row from the list (marking it deleted when asked); null when no row is focused.</summary>
        public T RemoveFromGrid<T>(GridControl grid, ICollection<T> list, bool delete = false) where T : class
        {
            T item = grid.GetFocusedItem<T>();
            if (item == null || !list.Contains(item)) return null;
            if (delete && list is TrackableCollection<T> tracked) tracked.RemoveWithDelete(item);
            else
            {
                list.Remove(item);
                if (delete) (item as EntityBase)?.MarkAsDeleted();
            }
            grid.RefreshData();
            SetModified(grid);
            return item;
        }
        #endregion
    }
}
