using System.ComponentModel;
using System.Windows.Forms;
using Seagull.BtSystem.Wizard.LogDb.Common;

namespace Seagull.BtSystem.Wizard.LogDb
{
    /// <summary>
    /// Runs the setup on a background worker, showing its progress and messages; when it is done
    /// the wizard moves on to the success or failure page.
    /// </summary>
    public class SetupProgressPage : BaseWizardPage
    {
        private readonly ProgressBar m_progress;
        private readonly Label m_status;
        private BackgroundWorker m_worker;

        public SetupProgressPage(IWizardController controller)
            : base(controller, "Setting up the system database", "Please wait while the wizard sets up the system database.")
        {
            m_progress = Add(new ProgressBar(), 10, 80, 510, 22, null);
            m_status = Add(new Label(), 10, 110, 510, 60, string.Empty);
        }

        public override bool Activate(ENavigation direction, bool bRefresh)
        {
            // The setup runs only once. Coming back to the page does not start a second worker.
            if (m_worker != null)
            {
                return true;
            }
            // The wizard's navigation is handed over for the whole setup. The completion handler
            // gives it back and moves forward.
            Controller.SurrenderControl();
            m_worker = new BackgroundWorker();
            // The setup runs on a pool thread. The progress and completion handlers run on the
            // thread that called RunWorkerAsync, the UI thread, so they may touch the controls.
            m_worker.DoWork += delegate { m_engine.PerformSetup(); };
            m_worker.ProgressChanged += delegate(object sender, ProgressChangedEventArgs e)
            {
                // Clamped because ProgressBar.Value throws outside Minimum..Maximum. With the
                // default 0..100 range, a report of 120 shows as 100.
                m_progress.Value = System.Math.Max(m_progress.Minimum, System.Math.Min(m_progress.Maximum, e.ProgressPercentage));
                if (e.UserState != null)
                {
                    m_status.Text = e.UserState.ToString();
                }
            };
            m_worker.RunWorkerCompleted += delegate
            {
                m_progress.Value = m_progress.Maximum;
                // The reporter lets go of the finished worker before the wizard moves on.
                ProgressReporter.Instance.SetBackgroundWorker(null);
                Controller.ResumeControl(ENavigation.Forward);
            };
            // Registered before the worker starts, so the setup's first report already has a
            // worker to go to.
            ProgressReporter.Instance.SetBackgroundWorker(m_worker);
            m_worker.RunWorkerAsync();
            return true;
        }

        /// <summary>
        /// True once the setup has finished.
        /// </summary>
        public bool Done
        {
            // False before the first activation and while the worker runs.
            get { return m_worker != null && !m_worker.IsBusy; }
        }
    }
}
