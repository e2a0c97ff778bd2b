using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        /// <summary>Saves the screen's changes; on success the screen is no longer modified.</summary>
        public bool Save(bool closing, WaitCursorHelper wait)
        {
            if (!DoSave(closing, wait)) return false;
            IsModified = false;
            return true;
        }
    }
}
