using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

namespace LanleTia.Library.UI
{
    /// <summary>
    /// Waits on the UI thread while the dispatcher keeps handling its queue, so the window stays
    /// responsive during the wait.
    /// </summary>
    public static class Yield
    {
        public static void Wait(double milliseconds)
        {
            Stopwatch timer = Stopwatch.StartNew();
            while (timer.Elapsed.TotalMilliseconds < milliseconds)
            {
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate(object f)
                {
                    ((DispatcherFrame)f).Continue = false;
                    return null;
                }), frame);
                Dispatcher.PushFrame(frame);
                Thread.Sleep(10);
            }
        }
    }
}
