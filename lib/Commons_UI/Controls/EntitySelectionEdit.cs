using System;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.Properties;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.Controls
{
    public delegate object SearchEntityByCodeHandler(string code, WaitCursorHelper wait);
    public delegate object SearchButtonClickHandler(WaitCursorHelper wait);

    public partial class EntityChangeEventArgs : EventArgs
    {
        public EntityChangeEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        /// <summary>A handler may set it back to OldValue to refuse the change.</summary>
        public object NewValue { get; set; }
    }

    /// <summary>
    /// Editor of a reference to an entity: Enter looks up the typed code, the button opens the search;
    /// the screen's handlers return the entity, which becomes EditValue.
    /// </summary>
    public partial class EntitySelectionEdit : ButtonEdit
    {
        public event SearchEntityByCodeHandler SerachEntityByCode;
        public event SearchButtonClickHandler SearchButtonClick;
        public event EventHandler<EntityChangeEventArgs> EntityChanged;
        bool _reverting;

        /// <summary>When set, a code that finds nothing gives no message.</summary>
        public bool AvoidNotFoundMessage { get; set; }

        public EntitySelectionEdit()
        {
            TextBox.PreviewKeyDown += (s, e) =>
            {
                if (e.Key != Key.Enter || IsReadOnly || SerachEntityByCode == null) return;
                e.Handled = true;
                Run(wait =>
                {
                    object found = string.IsNullOrWhiteSpace(Text) ? null : SerachEntityByCode(Text.Trim(), wait);
                    if (found == null && !string.IsNullOrWhiteSpace(Text) && !AvoidNotFoundMessage)
                        MessageHandler.ShowInformationMessage(System.Windows.Window.GetWindow(this), string.Format(Labels.EntitySelectionEdit_NotFound, Text.Trim()), wait);
                    if (found != null || string.IsNullOrWhiteSpace(Text)) EditValue = found;
                    else ShowValue();
                });
            };
            TextBox.LostKeyboardFocus += (s, e) => ShowValue();
        }

        // Typing only enters the code to look up; the value changes when an entity is found.
        protected override void OnTextChanged() { }

        protected override void OnButtonClick()
        {
            base.OnButtonClick();
            if (IsReadOnly || SearchButtonClick == null) return;
            Run(wait =>
            {
                object found = SearchButtonClick(wait);
                if (found != null) EditValue = found;
            });
        }

        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            base.OnEditValueChanged(oldValue, newValue);
            if (!Equals(Entity, newValue)) SetCurrentValue(EntityProperty, newValue);
            if (!Equals(SelectedEntity, newValue)) SetCurrentValue(SelectedEntityProperty, newValue);
            if (_reverting) return;
            var args = new EntityChangeEventArgs(oldValue, newValue);
            EntityChanged?.Invoke(this, args);
            // A handler that set NewValue back refuses the change: the editor shows that value without a new event.
            if (Equals(args.NewValue, newValue)) return;
            _reverting = true;
            try { EditValue = args.NewValue; } finally { _reverting = false; }
        }

        void Run(Action<WaitCursorHelper> action)
        {
            try
            {
                using (var wait = new WaitCursorHelper(this)) action(wait);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
