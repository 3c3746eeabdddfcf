using System;
using System.Data.Common;

namespace Seagull.BtSystem.Support
{
    /// <summary>
    /// Recognises database deadlocks and keeps them from flooding the log: a deadlock is reported
    /// at most once a minute.
    /// </summary>
    public class DbDeadlockReporter
    {
        private const int SqlDeadlockNumber = 1205;
        private static readonly TimeSpan ReportInterval = TimeSpan.FromMinutes(1);
        private static readonly DbDeadlockReporter m_instance = new DbDeadlockReporter();
        private DateTime m_lastReport = DateTime.MinValue;

        public static DbDeadlockReporter Instance { get { return m_instance; } }

        public bool IsDeadlockException(Exception ex)
        {
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (e is DbException && e.Message.IndexOf("deadlock", StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
                if (e is DbException && ((DbException)e).ErrorCode == SqlDeadlockNumber)
                    return true;
            }
            return false;
        }

        /// <summary>True when this deadlock should be written to the log.</summary>
        public bool ReportDeadlock(Exception ex)
        {
            lock (this)
            {
                DateTime now = DateTime.UtcNow;
                if (now - m_lastReport < ReportInterval)
                    return false;
                m_lastReport = now;
                return true;
            }
        }
    }
}
