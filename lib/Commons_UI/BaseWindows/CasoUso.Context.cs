namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        /// <summary>Whether closing the screen disposes its query context (false when the context belongs to the caller).</summary>
        public bool DisposeContextOnClosed { get; set; } = true;
    }
}
