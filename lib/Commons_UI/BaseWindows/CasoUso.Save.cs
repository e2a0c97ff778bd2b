using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        bool _saving;

        /// <summary>Saves the screen's changes; on success the screen is no longer modified.</summary>
        public bool Save(bool closing, WaitCursorHelper wait)
        {
            // A screen that closes itself in DoSave is not asked to save again.
            _saving = true;
            try { if (!DoSave(closing, wait)) return false; }
            finally { _saving = false; }
            IsModified = false;
            return true;
        }
    }
}
