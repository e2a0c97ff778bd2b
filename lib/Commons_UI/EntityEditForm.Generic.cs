using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.BaseWindows
{
    /// <summary>
    /// Edit form of one entity: Select loads it (or a new one), the buttons named BtnSave, BtnDelete
    /// and BtnClose in the view save, delete and close; the screen supplies the loading and saving.
    /// </summary>
    public abstract partial class EntityEditForm<T> : EntityEditForm where T : EntityBase, new()
    {
        T _actual;
        bool _loading, _hooked;

        protected EntityEditForm(IIPointApp app) : base(app)
        {
            Loaded += (s, e) => HookButtons();
        }

        /// <summary>The entity shown in the form.</summary>
        public T Actual
        {
            get => _actual;
            protected set => _actual = value;
        }

        public override ISTEntity EditedEntity => _actual;

        /// <summary>True while SaveEntity runs.</summary>
        protected bool IsSaving { get; private set; }

        /// <summary>True while a new Actual is being set and shown.</summary>
        protected bool IsSettingActual => _loading;

        /// <summary>Reads the stored Actual again (through RetrieveSelectedEntity); the caller refreshes the bindings.</summary>
        protected void RetriveActual()
        {
            if (_actual == null || _actual.IsNewEntity()) return;
            T item = RetrieveSelectedEntity(_actual.ID);
            if (item == null) return;
            item.StartTracking();
            _actual = item;
        }

        /// <summary>DevExpress's ValidationService, as the edit forms use it.</summary>
        protected static class ValidationService
        {
            public static void SetIsValidationContainer(DependencyObject d, bool value) => DevExpress.Xpf.Editors.ValidationService.SetIsValidationContainer(d, value);
            public static bool GetHasValidationError(DependencyObject d) => DevExpress.Xpf.Editors.ValidationService.GetHasValidationError(d);
            public static System.Collections.ObjectModel.ReadOnlyCollection<object> GetValidationErrors(DependencyObject d) => DevExpress.Xpf.Editors.ValidationService.GetValidationErrors(d);
        }

        #region Overrides of the screens
        protected abstract T RetrieveSelectedEntity(long id);
        protected abstract void SaveEntity(WaitCursorHelper wait);
        protected abstract Button DeleteButton { get; }
        /// <summary>The first of these gets the focus when an entity is shown.</summary>
        protected abstract List<FrameworkElement> ControlsToFocus { get; }

        protected virtual void DeleteEntity(WaitCursorHelper wait) => Facade.DeleteObject(_actual);

        /// <summary>The entity a new form starts with; null cancels.</summary>
        protected virtual T NewItem(WaitCursorHelper wait) => new T();

        /// <summary>Called after Actual was set; the base refreshes the bindings and the controls.</summary>
        protected virtual void OnActualSetted(WaitCursorHelper wait)
        {
            RaiseActualChanged(wait);
            UpdateControlsStatus(wait);
        }

        protected virtual void RaiseActualChanged(WaitCursorHelper wait) => RaisePropertyChanged(nameof(Actual));

        /// <summary>Enables the delete button for a stored entity unless the form is read-only.</summary>
        protected virtual void UpdateControlsStatus(WaitCursorHelper wait)
        {
            if (DeleteButton != null) DeleteButton.IsEnabled = !IsReadOnly && _actual != null && !_actual.IsNewEntity();
        }

        /// <summary>Tells the other open screens that the entity was created, changed or removed.</summary>
        protected virtual void OnNotify(object obj, bool isCreation, bool isRemoval, WaitCursorHelper wait) =>
            RaiseEntityNotified(this, new EntityNotifiedEventArgs(obj, isCreation, isRemoval));
        #endregion

        /// <summary>Shows the entity with this key (read through RetrieveSelectedEntity) or, for null, a new one; false when cancelled.</summary>
        public override bool Select<TS>(long? id, WaitCursorHelper wait)
        {
            T item = id.HasValue ? RetrieveSelectedEntity(id.Value) : NewItem(wait);
            if (item == null) return false;
            SetActual(item, id.HasValue ? EditState.EDIT : EditState.NEW, wait);
            return true;
        }

        void SetActual(T item, EditState state, WaitCursorHelper wait)
        {
            _loading = true;
            try
            {
                _actual = item;
                if (!item.IsNewEntity()) item.StartTracking();
                State = state;
                OnActualSetted(wait);
                if (_actual != null && !_actual.IsNewEntity()) Titulo = _actual.ToString();
                IsModified = false;
            }
            finally
            {
                _loading = false;
            }
            FocusFirst();
        }

        void FocusFirst()
        {
            FrameworkElement first = ControlsToFocus?.FirstOrDefault();
            if (first == null) return;
            if (first.IsLoaded) first.Focus();
            else first.Loaded += (s, e) => first.Focus();
        }

        public override void SetModified(FrameworkElement sender)
        {
            if (_loading || IsReadOnly) return;
            base.SetModified(sender);
        }

        protected override Visual ModificationControlContainer => Content as Visual;

        protected override bool CanTrackChange(FrameworkElement source) => base.CanTrackChange(source) && !_loading && _actual != null;

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            if (_actual == null || IsReadOnly) return true;
            if (!UIHelper.DoValidateInVisual(Content as DependencyObject))
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.Mto_ValidationErrors, wait);
                return false;
            }
            bool isNew = _actual.IsNewEntity();
            IsSaving = true;
            try { SaveEntity(wait); }
            finally { IsSaving = false; }
            SaveDatosX();
            IsModified = false;
            OnNotify(_actual, isNew, false, wait);
            if (closing) return true;
            if (IsPopup)
            {
                // A form shown as a popup closes once saved.
                CasoResult = true;
                Close(wait);
            }
            else if (_actual.ID != 0) SetActual(RetrieveSelectedEntity(_actual.ID) ?? _actual, EditState.EDIT, wait);
            return true;
        }

        #region Buttons
        void HookButtons()
        {
            if (_hooked) return;
            _hooked = true;
            if (FindName("BtnSave") is Button save) save.Click += Save_Click;
            if (FindName("BtnClose") is Button close) close.Click += Close_Click;
            if (DeleteButton != null) DeleteButton.Click += Delete_Click;
        }

        protected void Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (_actual == null || !MessageHandler.ShowConfirmDeleteMessage(ContainerWindow, _actual, wait)) return;
                    if (!_actual.IsNewEntity()) DeleteEntity(wait);
                    OnNotify(_actual, false, true, wait);
                    IsModified = false;
                    CasoResult = true;
                    Close(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion
    }
}
