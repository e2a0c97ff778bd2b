using System;

namespace IPoint.Commons.UI.BaseWindows
{
    /// <summary>Lets a screen refuse to open, saying why.</summary>
    public partial class CancelLoadingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
        public string CancelMotive { get; set; }
    }

    public abstract partial class CasoUso
    {
        /// <summary>Called before the screen is shown; set args.Cancel to refuse it.</summary>
        public virtual void OnLoading(CancelLoadingEventArgs args) { }
    }
}
