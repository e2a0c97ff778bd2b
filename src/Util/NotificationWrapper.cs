/*
 * Wraps a notification with an IsNew flag that UI bindings can watch, plus a creation timestamp. A
 * DispatcherTimer started in the constructor fires once after 15 seconds, sets IsNew to false and
 * stops, so a true value set before then is cleared at that moment.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using IPoint.Entities;
using IPoint.Commons.Utils;


namespace BeldeVik.Util
{
    public class NotificationWrapper : INotifyPropertyChanged
    {
        public NotificacionSelectionData Notification { get; set; }

        private bool _IsNew = false;
        public bool IsNew
        {
            get { return _IsNew; }
            set { _IsNew = value; RaisePropertyChanged("IsNew"); }
        }

        public TimeSpan Created { get; private set; }
        private DispatcherTimer timer;

        public NotificationWrapper()
        {
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(15);
            timer.Tick += new EventHandler(timer_Tick);
            // Created holds the current local time in ticks as a TimeSpan, so wrappers can be
            // compared by creation order.
            Created = new TimeSpan(DateTime.Now.Ticks);
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                //en estos momentos esta parpadeando, por eso lo ponemos en falso
                IsNew = false;
                // Stopping makes the tick one-shot; IsNew set to true after the first tick is not
                // cleared again.
                timer.Stop();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, null);
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
