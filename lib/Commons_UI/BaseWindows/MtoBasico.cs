using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.BaseWindows
{
    public enum MtoCommand { New, Copy, Edit, Save, Cancel, Delete, Refresh }

    /// <summary>What the MtoBasicoControl asks of the screen that owns it.</summary>
    public interface IMtoBasico
    {
        Type ItemType { get; }
        bool IsCommandEnabled(MtoCommand command);
        void ExecuteCommand(MtoCommand command);
        void GridRowChanged(object item);
        void FirstLoad();
        void RefreshState();
    }

    /// <summary>
    /// Maintenance of one kind of record: the list on the left (MtoBasicoControl), the screen's form
    /// for the selected item, and new / copy / edit / save / cancel / delete / refresh commands that
    /// call the screen's overrides.
    /// </summary>
    public abstract partial class MtoBasico<T> : MtoBasico, IMtoBasico where T : EntityBase, new()
    {
        public class InitParams
        {
            public MtoBasicoControl ControlBasico { get; set; }
            public bool CanCreate { get; set; } = true;
            public bool CanRemove { get; set; }
            public bool CanCreateCopy { get; set; }
        }

        T _actual;
        bool _loading;
        readonly InitParams _params;

        protected MtoBasico(IIPointApp app) : base(app)
        {
            _params = Initialize();
            if (_params?.ControlBasico == null)
                throw new ErrorDeProgramacionException("Initialize debe devolver InitParams con ControlBasico.");
            ControlBasico.Attach(this, ListItems, _params.CanCreate, _params.CanRemove, _params.CanCreateCopy);
            ((DevExpress.Xpf.Grid.TableView)ControlBasico.Grid.View).CellValueChanged += (s, e) => SetModified(ControlBasico.Grid);
        }

        public MtoBasicoControl ControlBasico => _params.ControlBasico;

        /// <summary>The items listed in the grid.</summary>
        public ObservableCollection<T> ListItems { get; } = new ObservableCollection<T>();

        /// <summary>The item shown in the form.</summary>
        public T Actual => _actual;

        #region Overrides of the screens
        protected abstract InitParams Initialize();
        protected abstract List<T> NewItemList();
        protected abstract void SaveEntity(T e, WaitCursorHelper wait);

        protected virtual void DeleteEntity(T e, WaitCursorHelper wait) => Facade.DeleteObject(e);

        /// <summary>The item a New command starts with.</summary>
        public virtual object NewItem() => new T();

        /// <summary>The item a Copy command starts with: the current item's own values, without its key.</summary>
        public virtual object NewItemCopy()
        {
            var copy = new T();
            foreach (var p in typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                if (p.Name == "ID" || p.Name == "ID" + typeof(T).Name) continue;
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (t.IsValueType || t == typeof(string) || typeof(EntityBase).IsAssignableFrom(t))
                    p.SetValue(copy, p.GetValue(_actual));
            }
            return copy;
        }

        /// <summary>Called after Actual changed to a non-null item.</summary>
        public virtual void ActualChanged() => UpdateControls();

        /// <summary>Called when an item is shown: starts the tracking of its child collections.</summary>
        public virtual void RowSelected()
        {
            if (_actual == null) return;
            foreach (var p in typeof(T).GetProperties().Where(p => typeof(ITrackableCollection).IsAssignableFrom(p.PropertyType)))
                foreach (var child in (p.GetValue(_actual) as IEnumerable ?? new object[0]).OfType<EntityBase>())
                    child.StartTracking();
        }

        /// <summary>Updates the screen's own controls to the state; the base updates the command buttons.</summary>
        public virtual void UpdateControls() => ControlBasico.RefreshButtons();

        public virtual void EnableControl(Control c, bool b) => c.IsEnabled = b;

        public virtual void BarNewItemClicked() => ShowNew((T)NewItem());

        /// <summary>Reloads what the screen looks up (combos and the like); the list is reloaded after it.</summary>
        public virtual void ReloadData() { }

        protected override bool DoCancel(WaitCursorHelper wait)
        {
            if (!ConfirmCancel(wait)) return false;
            long? id = State == EditState.NEW ? (long?)null : _actual?.ID;
            IsModified = false;
            LoadItems(id);
            return true;
        }

        protected virtual bool ConfirmCancel(WaitCursorHelper wait) =>
            !IsModified || MessageHandler.ShowConfirmationMessage(ContainerWindow, Messages.Confimation_ExitWithoutSave, wait);

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            ControlBasico.CommitEdits();
            if (_actual == null || (State == EditState.NONE && !IsModified)) return true;
            if (!UIHelper.DoValidateInVisual(ControlBasico.ValidationContainer))
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.Mto_ValidationErrors, wait);
                return false;
            }
            T saved = _actual;
            SaveEntity(saved, wait);
            IsModified = false;
            if (closing) State = EditState.NONE;
            else LoadItems(saved.ID);
            return true;
        }

        protected virtual void Delete(WaitCursorHelper wait)
        {
            T item = _actual;
            if (item == null || !MessageHandler.ShowConfirmDeleteMessage(ContainerWindow, item, wait)) return;
            if (item.ID != 0) DeleteEntity(item, wait);
            int index = ListItems.IndexOf(item);
            ListItems.Remove(item);
            IsModified = false;
            ShowItem(ListItems.Count == 0 ? null : ListItems[Math.Max(0, Math.Min(index, ListItems.Count - 1))], EditState.NONE);
        }
        #endregion

        public void RaiseActualChanged() => RaisePropertyChanged(nameof(Actual));

        public override void SetModified(FrameworkElement sender)
        {
            if (_loading) return;
            base.SetModified(sender);
            if (State == EditState.NONE && _actual != null)
            {
                State = EditState.EDIT;
                RefreshState();
            }
        }

        protected override Visual ModificationControlContainer => ControlBasico.FormHost;

        protected override bool CanTrackChange(FrameworkElement source) => !_loading && State != EditState.NONE && _actual != null;

        protected override void OnModifiedChanged() => ControlBasico.RefreshButtons();

        #region Commands and state
        Type IMtoBasico.ItemType => typeof(T);

        bool IMtoBasico.IsCommandEnabled(MtoCommand command)
        {
            bool idle = State == EditState.NONE;
            switch (command)
            {
                case MtoCommand.New: return idle && _params.CanCreate && ControlBasico.IsNewAvailable;
                case MtoCommand.Copy: return idle && _params.CanCreate && _params.CanCreateCopy && ControlBasico.IsNewAvailable && _actual != null;
                case MtoCommand.Edit: return idle && _actual != null;
                case MtoCommand.Delete: return idle && ControlBasico.CanRemove && ControlBasico.IsDeleteAvailable && _actual != null;
                case MtoCommand.Refresh: return idle;
                default: return !idle || IsModified;
            }
        }

        void IMtoBasico.ExecuteCommand(MtoCommand command)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    switch (command)
                    {
                        case MtoCommand.New: BarNewItemClicked(); break;
                        case MtoCommand.Copy: ShowNew((T)NewItemCopy()); break;
                        case MtoCommand.Edit: State = EditState.EDIT; RefreshState(); break;
                        case MtoCommand.Save: DoSave(false, wait); break;
                        case MtoCommand.Cancel: DoCancel(wait); break;
                        case MtoCommand.Delete: Delete(wait); break;
                        case MtoCommand.Refresh: ReloadData(); LoadItems(_actual?.ID); break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void IMtoBasico.GridRowChanged(object item)
        {
            if (_loading || ReferenceEquals(item, _actual) || !(item is T next)) return;
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (State != EditState.NONE)
                    {
                        // Leaving an item being edited: save it, drop the changes, or stay on it.
                        switch (PromptSave(wait))
                        {
                            case PromptSaveResult.Cancel:
                                ControlBasico.SelectInGrid(_actual);
                                return;
                            case PromptSaveResult.Yes:
                                if (!DoSave(false, wait)) { ControlBasico.SelectInGrid(_actual); return; }
                                next = ListItems.FirstOrDefault(x => x.ID == next.ID) ?? next;
                                break;
                            default:
                                IsModified = false;
                                LoadItems(next.ID);
                                return;
                        }
                    }
                    ShowItem(next, EditState.NONE);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void IMtoBasico.FirstLoad()
        {
            try
            {
                using (WaitCursor()) LoadItems(null);
                ControlBasico.RaiseGridLoaded();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>Applies the state to the form (EnableControl on each editor) and to the buttons.</summary>
        public void RefreshState()
        {
            bool editing = State != EditState.NONE && _actual != null;
            foreach (Control c in ControlBasico.FormControls)
                EnableControl(c, editing);
            ControlBasico.SetListEditing(editing);
            UpdateControls();
            ControlBasico.RefreshButtons();
        }

        void ShowNew(T item)
        {
            if (item == null) return;
            ListItems.Add(item);
            ShowItem(item, EditState.NEW);
            ControlBasico.SelectInGrid(item);
        }

        /// <summary>Shows the item in the form with the given state; null clears the form.</summary>
        protected void ShowItem(T item, EditState state)
        {
            _loading = true;
            try
            {
                _actual = item;
                if (item is EntityBase entity && item.ID != 0) entity.StartTracking();
                IsModified = false;
                State = state;
                RaiseActualChanged();
                if (state == EditState.NONE) ControlBasico.SelectInGrid(item);
                if (item != null)
                {
                    RowSelected();
                    ActualChanged();
                }
            }
            finally
            {
                _loading = false;
            }
            RefreshState();
        }

        /// <summary>Reloads the list from the database, keeping the current item shown.</summary>
        protected void RefreshSource(WaitCursorHelper wait) => LoadItems(_actual == null || _actual.ID == 0 ? (long?)null : _actual.ID);

        /// <summary>Reloads the list from NewItemList and shows the item with that key (else the first).</summary>
        protected void LoadItems(long? selectID)
        {
            List<T> items = NewItemList() ?? new List<T>();
            _loading = _refreshingSource = true;
            try
            {
                ListItems.Clear();
                foreach (T item in items) ListItems.Add(item);
                _loading = false;
                T selected = selectID.HasValue ? ListItems.FirstOrDefault(x => x.ID == selectID.Value) : null;
                ShowItem(selected ?? ListItems.FirstOrDefault(), EditState.NONE);
            }
            finally
            {
                _loading = _refreshingSource = false;
            }
        }
        #endregion
    }
}
