using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        /// <summary>Saves the screen's changes; false when the save was refused.</summary>
        public bool Save(bool closing, WaitCursorHelper wait) => DoSave(closing, wait);
    }
}
