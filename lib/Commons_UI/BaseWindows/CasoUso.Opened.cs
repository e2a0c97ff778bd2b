using System;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        /// <summary>Raised each time the screen is shown as a popup.</summary>
        public event EventHandler Opened;
    }
}
