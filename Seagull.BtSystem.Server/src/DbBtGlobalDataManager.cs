using System;
using System.Threading;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Releases the global data locks of this host that have been held longer than the lock
    /// timeout, once a minute while the service runs.
    /// </summary>
    internal class DbBtGlobalDataManager
    {
        /// <summary>
        /// Locks held longer than 300 seconds (5 minutes) are released.
        /// </summary>
        private const int LockTimeoutSecs = 300;
        private static readonly TimeSpan Interval = TimeSpan.FromMinutes(1);
        private static readonly DbBtGlobalDataManager m_instance = new DbBtGlobalDataManager();
        private Timer m_timer;
        private readonly object m_lock = new object();

        public static DbBtGlobalDataManager Instance { get { return m_instance; } }

        /// <summary>
        /// Calling Start again while the timer exists does nothing. The first check comes one
        /// minute after Start, not at once.
        /// </summary>
        public void Start()
        {
            lock (m_lock)
            {
                if (m_timer == null)
                    m_timer = new Timer(OnTimer, null, Interval, Interval);
            }
        }

        /// <summary>
        /// A check already running may still finish after Stop returns.
        /// </summary>
        public void Stop()
        {
            lock (m_lock)
            {
                if (m_timer != null)
                    m_timer.Dispose();
                m_timer = null;
            }
        }

        private void OnTimer(object state)
        {
            // Checks are skipped until the service runs and the system database is set up.
            if (ServerState.State != ServerState.States.Running || !ServiceProperties.DataServiceOptions.Settings.SystemDbIsSetup)
                return;
            try
            {
                new DbBtGlobalDataCommand().UnlockTimedOutGDFs(LockTimeoutSecs, "0");
            }
            catch (Exception e)
            {
                // Logged without the database, since the failure is likely the database's own.
                DataServiceTrace.TraceErrorNoDb(MsgNum.IDE_DB_ERROR, BtStrings.IDS_GLOBAL_DATA_FIELD_ERROR, e);
            }
        }
    }
}
