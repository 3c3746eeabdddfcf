using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Seagull;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer;
using Seagull.BarTender.PrintServer.Tasks;
using LanleTia.Tasks;
using LanleTia.Support;
using LanleTia.UI.MessageResponse;
using System.Collections.Generic;

namespace LanleTia.UI.Windows
{
    /// <summary>
    /// Interaction logic for PrintPreviewPanel.xaml
    /// </summary>
    public partial class PrintPreviewPanel : UserControl
    {
        /// <summary>
        /// Hosts the BarTender print preview window, keeping it sized to this panel and raising
        /// PreviewFinished when the preview task ends.
        /// </summary>
        public PrintPreviewPanel()
        {
            this.InitializeComponent();
        }

        #region Events

        public event EventHandler PreviewFinished;

        #endregion

        #region Public procedures

        /// <summary>
        /// Show a BarTender print preview window.
        /// </summary>
        /// <param name="taskPrintPreview">The print preview task to run.</param>
        /// <param name="x">The horizontal position of the preview window.</param>
        /// <param name="y">The vertical position of the preview window.</param>
        public void ShowPrintPreview(Task taskPrintPreview, int x, int y)
        {
            // Adjust PrintPreview window size.
            this.AdjustPrintPreviewWindowSize();
            //We need to execute the print preview inside the background,361858
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Windows.Threading.DispatcherOperationCallback(PrintPreview_RunBackground), taskPrintPreview);

            // Moves the preview window to the requested point; the flag values combine no-zorder,
            // no-size and no-move bits as declared below.
            Seagull.BarTender.Print.Window printWindow = TaskManagerSingleton.Window;
            SetWindowPos(printWindow.Handle, (IntPtr)0, x, y, 0, 0, 0x4 | 0x1 | 0x5);
            // Display the PrintPreview form.
            this.Visibility = System.Windows.Visibility.Visible;

        }

        /// <summary>
        /// This procedure will show the print preview of the format with the corresponding printer selected by the user. 
        /// </summary>
        /// <param name="taskIn">The print preview task.</param>
        /// <returns>Always null.</returns>
        private object PrintPreview_RunBackground(object taskIn)
        {   
            // Runs on the dispatcher at background priority, after layout, so the size set here
            // reflects the panel's actual size.
            BtTask_PrintPreview task = taskIn as BtTask_PrintPreview;
            // Handlers are attached before queueing so a fast finish or abort is not missed.
            task.Completed += new EventHandler<TaskEventArgs>(this.PrintPreview_TaskCompleted);
            task.Aborted += new EventHandler<TaskEventArgs>(this.TaskAborted);
            this.AdjustPrintPreviewWindowSize();

            Seagull.BarTender.PrintServer.TaskManager taskManger = TaskManagerSingleton.GetInstance();
            // Without a task manager the task is never queued and PreviewFinished is never raised.
            if (taskManger != null)
            {
                //Queue the task, the Tasks report the results in the main thread.
                taskManger.TaskQueue.QueueTask(task);
            }
            return null;
        }

        void PrintPreview_TaskCompleted(object sender, TaskEventArgs e)
        {
            BtTask_PrintPreview task = sender as BtTask_PrintPreview;
            //Task completed, execute the final method.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback(PrintPreview_CompletedForUI), task);
        }

        private object PrintPreview_CompletedForUI(object taskIn)
        {
            // Hidden rather than Collapsed keeps the panel's size, so the next preview window gets
            // the same dimensions.
            this.Visibility = System.Windows.Visibility.Hidden;

            if (this.PreviewFinished != null)
                this.PreviewFinished(this, new EventArgs());

            return null;
        }

        private void TaskAborted(object sender, TaskEventArgs e)
        {
            // The engine is terminated before the panel closes so an aborted preview does not
            // leave BarTender running the task.
            e.TaskEngine.Terminate();
            // Called directly, not through the dispatcher, so this must already be on the UI
            // thread.
            this.PrintPreview_CompletedForUI(null);
        }

        #endregion

        #region Window Support APIs

        // Constants used for SetWindowPos().
        private const Int16 SWP_NOMOVE = 0x0002;
        private const Int16 SWP_NOSIZE = 0x0001;
        private const Int16 SWP_NOZORDER = 0x0004;

        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int Y, int cx, int cy, uint wFlags);

        #endregion

        #region Overrides

        private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            Seagull.BarTender.Print.Window printWindow = TaskManagerSingleton.Window;

            // On slow machines, our window procs may receive WM_SIZE messages before program is completely initialized
            if (printWindow != null)
            {
                this.AdjustPrintPreviewWindowSize();
            }
        }

        #endregion

        #region Private procedures

        /// <summary>
        /// Assumes TaskManagerSingleton.Window is set; the size handler checks for null before
        /// calling this.
        /// </summary>
        private void AdjustPrintPreviewWindowSize()
        {
            Seagull.BarTender.Print.Window printWindow = TaskManagerSingleton.Window;

            // Fractional WPF sizes are truncated to whole pixels, for example 640.7 becomes 640.
            printWindow.Width = (int)this.ActualWidth;
            printWindow.Height = (int)this.ActualHeight;
        }

        #endregion
    }
}
