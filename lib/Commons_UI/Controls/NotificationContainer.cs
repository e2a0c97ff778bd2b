using System.Windows.Controls;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>Holds a part of a screen; with ControlAttachedProperties.NotifyParentModification false its edits do not mark the screen modified.</summary>
    public class NotificationContainer : ContentControl
    {
    }
}
