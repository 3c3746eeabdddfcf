using System.ComponentModel;

namespace Seagull.BtSystem.Wizard.LogDb.Common
{
    /// <summary>
    /// Process-wide singleton that turns step counts into BackgroundWorker percentages.
    /// </summary>
    class ProgressReporter
    {
        public static ProgressReporter Instance { get { return m_Instance; } }
        private static ProgressReporter m_Instance;

        static ProgressReporter()
        {
            m_Instance = new ProgressReporter();
        }

        /// <summary>
        /// Protected so the single instance is created only by the static constructor or a
        /// subclass.
        /// </summary>
        protected ProgressReporter() { Reset(); }

        /// <summary>
        /// Gets or sets the maximum progress.
        /// </summary>
        /// <value>The maximum progress.</value>
        public int MaximumProgress { get { return m_maximumProgress; } set { m_maximumProgress = value; } }
        /// <summary>
        /// Defaults to 100, so progress values are percentages until it is changed. A value of 0
        /// makes ReportProgress divide by zero in floating point.
        /// </summary>
        private int m_maximumProgress = 100;

        /// <summary>
        /// Gets or sets a value indicating whether [silent mode].
        /// </summary>
        /// <value><c>true</c> if [silent mode]; otherwise, <c>false</c>.</value>
        public bool SilentMode { get { return m_bSilentMode; } set { m_bSilentMode = value; } }
        private int m_currentProgress;
        private bool m_bSilentMode;
        private BackgroundWorker m_worker;

        /// <summary>
        /// Resets to 0 and reports immediately, so the reported value becomes 1 because of the
        /// clamp.
        /// </summary>
        public void Start()
        {
            Reset();
            ReportProgress(null);
        }

        /// <summary>
        /// Starts the specified user state.
        /// </summary>
        /// <param name="userState">State of the user.</param>
        public void Start(object userState)
        {
            Reset();
            ReportProgress(userState);
        }

        /// <summary>
        /// Increases the progress by.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <param name="userState">State of the user.</param>
        public void IncreaseProgressBy(int amount, object userState)
        {
            // Not bounded here. Overshoot is hidden only by the clamp in ReportProgress.
            m_currentProgress += amount;
            ReportProgress(userState);
        }

        public void SetProgressTo(int iValue, object userState)
        {
            m_currentProgress = iValue;
            ReportProgress(userState);
        }

        /// <summary>
        /// Scales a percentage to the maximum and truncates. For example, 33.3% of 200 gives 66.6,
        /// which becomes 66.
        /// </summary>
        public void SetProgressToPercent(double percent, object userState)
        {
            double dSetProgressToPercentResult = ((double)percent / 100.0d) * m_maximumProgress;
            SetProgressTo((int)dSetProgressToPercentResult, userState);
        }

        /// <summary>
        /// Sets the background worker.
        /// </summary>
        /// <param name="bgwTask">The BGW task.</param>
        public void SetBackgroundWorker(BackgroundWorker bgwTask)
        {
            m_worker = bgwTask;
            if (m_worker != null)
            {
                // Set here so that ReportProgress calls do not throw InvalidOperationException on
                // a worker created without progress reporting.
                m_worker.WorkerReportsProgress = true;
            }
        }

        /// <summary>
        /// Reports progress to the background worker w/ the overall % complete.
        /// Avoiding crazy situations where &lt;1% | &gt;100% potentially could be sent.
        /// </summary>
        /// <param name="userState">State of the user.</param>
        private void ReportProgress(object userState)
        {
            if (m_bSilentMode) { return; }
            if (m_worker == null) { return; }
            // Example: 150 of 200 gives 75. The result is clamped to 1..99, so 100 is never
            // reported and completion must be signalled elsewhere.
            double dw = (double)m_currentProgress / (double)m_maximumProgress * 100.0d;

            int iw = (int)dw;

            if (iw < 1)
            {
                iw = 1;
            }
            else if (iw > 99)
            {
                iw = 99;
            }
            if (userState == null)
            {
                m_worker.ReportProgress(iw);
            }
            else
            {
                m_worker.ReportProgress(iw, userState);
            }
        }

        private void Reset()
        {
            m_currentProgress = 0;
        }
    }
}
