using System;
using System.Windows;
using IPoint.Commons.UI.Interfaces;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        bool _afterLoadedRaised;
        EventHandler _afterLoaded;

        /// <summary>Raised once, after the screen is first loaded and laid out.</summary>
        public event EventHandler AfterLoaded
        {
            add
            {
                if (_afterLoaded == null)
                    Loaded += (s, e) =>
                    {
                        if (_afterLoadedRaised) return;
                        _afterLoadedRaised = true;
                        Dispatcher.BeginInvoke(new Action(() => _afterLoaded?.Invoke(this, EventArgs.Empty)), System.Windows.Threading.DispatcherPriority.Loaded);
                    };
                _afterLoaded += value;
            }
            remove => _afterLoaded -= value;
        }

        public ISessionManager ISessionManager => App?.SessionManager;
    }
}
