namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        /// <summary>Whether the user's edits mark the screen as modified (off for read-only popups).</summary>
        public bool IsModificationControlEnabled { get; set; } = true;
    }
}
