using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.BaseWindows
{
    /// <summary>The optional actions of a selection window on its focused row.</summary>
    interface ISelectionActions
    {
        bool AllowEdit { get; }
        bool ShowViewFichaControl { get; }
        bool ShowClearButton { get; }
        bool ShowRemoveButton { get; }
        bool ShowNewEntityControl { get; }
        void NewEntity(WaitCursorHelper wait);
        void EditFocused(WaitCursorHelper wait);
        void ViewFocused(WaitCursorHelper wait);
        void ClearFilter();
        void RemoveFocused(WaitCursorHelper wait);
    }

    public abstract partial class EntitySelectionWindow<T> : ISelectionActions
    {
        bool _allowEdit = true, _showFicha, _showClear, _showRemove;

        /// <summary>Whether the focused row can be opened in its edit form (only where the app has one, or the window gives its own edit action).</summary>
        public bool AllowEdit { get => _allowEdit && (App?.HasEditForm(typeof(T)) == true || new Action<long?, WaitCursorHelper>(ShowEditForm).Method.DeclaringType != typeof(EntitySelectionWindow<T>)); set { _allowEdit = value; SelectionControl?.RefreshActions(); } }
        public bool ShowViewFichaControl { get => _showFicha; set { _showFicha = value; SelectionControl?.RefreshActions(); } }
        public bool ShowClearButton { get => _showClear; set { _showClear = value; SelectionControl?.RefreshActions(); } }
        public bool ShowRemoveButton { get => _showRemove; set { _showRemove = value; SelectionControl?.RefreshActions(); } }

        /// <summary>The EntitySelection named EntitySelectionControl in the view, else the one in the content.</summary>
        public EntitySelection EntitySelectionControl => FindName("EntitySelectionControl") as EntitySelection ?? SelectionControl;

        /// <summary>Called after a search filled the grid.</summary>
        public virtual void AfterFilterdItemsSet() { }

        /// <summary>Empties the filters; the base clears the grid's column filters.</summary>
        public virtual void ClearFilter() => SelectionControl?.ClearGridFilters();

        /// <summary>Deletes the entity of the row; true when it was deleted.</summary>
        public virtual bool DeleteEntity(EntitySelectionData entity, WaitCursorHelper wait)
        {
            T e = new T { ID = entity.ID };
            if (!(e is EntityBase eb)) return false;
            eb.MarkAsDeleted();
            Facade.DeleteObject(eb, _QueryHelper);
            return true;
        }

        public void RefreshGridData() => SelectionControl?.Grid.RefreshData();

        EntitySelectionData Focused => SelectionControl?.Grid.GetFocusedRow() as EntitySelectionData;

        void ISelectionActions.EditFocused(WaitCursorHelper wait) => ShowEditForm(Focused?.ID, wait);

        /// <summary>The edit action: opens the entity's edit form on the row's ID (nothing without a row).</summary>
        protected virtual void ShowEditForm(long? id, WaitCursorHelper wait)
        {
            if (id == null) return;
            EntityEditForm form = App.NewEditForm<T>();
            if (form != null && form.Select<T>(id.Value, wait) && form.ShowPopup(ContainerWindow, wait)) Search(wait);
        }

        void ISelectionActions.ViewFocused(WaitCursorHelper wait)
        {
            EntitySelectionData row = Focused;
            if (row != null) App.NewViewForm<T>(row.ID)?.ShowPopup(ContainerWindow, wait);
        }

        void ISelectionActions.RemoveFocused(WaitCursorHelper wait)
        {
            EntitySelectionData row = Focused;
            if (row == null || !MessageHandler.ShowConfirmDeleteMessage(ContainerWindow, row, wait)) return;
            if (!DeleteEntity(row, wait)) return;
            if (SelectionControl.Grid.ItemsSource is IList list && !list.IsFixedSize) list.Remove(row);
            RefreshGridData();
        }
    }

    public partial class EntitySelection
    {
        Button _new, _edit, _ficha, _clear, _remove;

        /// <summary>The grid of the rows found.</summary>
        public GridControl GridData => Grid;

        public void ClearGridFilters() => Grid.FilterString = null;

        void AddActionButtons(Panel bottom)
        {
            Button New(string text, Action<ISelectionActions, WaitCursorHelper> action)
            {
                var b = new Button { Content = text, MinWidth = 80, Margin = new Thickness(0, 0, 6, 0), Visibility = Visibility.Collapsed };
                b.Click += (s, e) =>
                {
                    try { using (var wait = new WaitCursorHelper(this)) if (Window is ISelectionActions w) action(w, wait); }
                    catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
                };
                bottom.Children.Add(b);
                return b;
            }
            _new = New(Labels.Selection_New, (w, wait) => w.NewEntity(wait));
            _edit = New(Labels.Selection_Edit, (w, wait) => w.EditFocused(wait));
            _ficha = New(Labels.Selection_Ficha, (w, wait) => w.ViewFocused(wait));
            _clear = New(Labels.Selection_Clear, (w, wait) => w.ClearFilter());
            _remove = New(Labels.Selection_Remove, (w, wait) => w.RemoveFocused(wait));
            Loaded += (s, e) => RefreshActions();
        }

        object Window
        {
            get
            {
                DependencyObject d = this;
                while (d != null && !(d is ISelectionActions))
                    d = LogicalTreeHelper.GetParent(d) ?? (d is Visual ? VisualTreeHelper.GetParent(d) : null);
                return d;
            }
        }

        internal void RefreshActions()
        {
            if (!(Window is ISelectionActions w)) return;
            Visibility V(bool b) => b ? Visibility.Visible : Visibility.Collapsed;
            _new.Visibility = V(w.ShowNewEntityControl);
            _edit.Visibility = V(w.AllowEdit);
            _ficha.Visibility = V(w.ShowViewFichaControl);
            _clear.Visibility = V(w.ShowClearButton);
            _remove.Visibility = V(w.ShowRemoveButton);
        }
    }
}
