using System.Windows;
using System.Windows.Input;
using IPoint.Commons.UI.Properties;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.Controls
{
    public delegate void EntitySelectionKeyPressedHandler(EntitySelectionEdit sender, Key key);

    public partial class EntitySelectionEdit
    {
        EntitySelectionKeyPressedHandler _keyPressed;

        /// <summary>A key pressed in the box, raised after Enter has looked up the typed code.</summary>
        public event EntitySelectionKeyPressedHandler KeyPressed
        {
            add
            {
                if (_keyPressed == null) TextBox.AddHandler(PreviewKeyDownEvent, new KeyEventHandler((s, e) => _keyPressed?.Invoke(this, e.Key)), true);
                _keyPressed += value;
            }
            remove { _keyPressed -= value; }
        }

        /// <summary>Looks up the typed code as Enter does; the entity found becomes EditValue.</summary>
        public void SearchCode(WaitCursorHelper wait)
        {
            if (IsReadOnly || SerachEntityByCode == null || string.IsNullOrWhiteSpace(Text)) return;
            object found = SerachEntityByCode(Text.Trim(), wait);
            if (found != null) EditValue = found;
            else if (!AvoidNotFoundMessage)
                MessageHandler.ShowInformationMessage(Window.GetWindow(this), string.Format(Labels.EntitySelectionEdit_NotFound, Text.Trim()), wait);
        }
    }
}
