using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace LanleTia.Library.UI
{
    /// <summary>
    /// Shows the wait cursor until the dispatcher is idle again, that is, until the work that
    /// the current UI call starts has finished.
    /// </summary>
    public static class BusyCursor
    {
        private static bool m_waiting;

        public static void Wait()
        {
            if (Application.Current == null || m_waiting)
            {
                return;
            }

            m_waiting = true;
            Mouse.OverrideCursor = Cursors.Wait;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(delegate
            {
                Mouse.OverrideCursor = null;
                m_waiting = false;
            }));
        }
    }
}
