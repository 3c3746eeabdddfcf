using System;
using System.Diagnostics;
using System.Threading;
using Seagull.BtSystem.BtStringResources;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Stores one print (or reprint) of an engine response on the print-response queue; a retry
    /// resumes the logger's stages after the last one stored. Each attempt posts this queue
    /// thread's totals to the performance publisher.
    /// </summary>
    [Serializable]
    internal class LogPrintJobWorkItem : BaseUserWorkItem
    {
        private readonly PrintJobLogger m_logger;
        /// <summary>
        /// Running totals per queue thread since the thread started, posted in full with each
        /// attempt; they are never reset.
        /// </summary>
        [ThreadStatic]
        private static int t_processed;
        [ThreadStatic]
        private static int t_logged;
        [ThreadStatic]
        private static int t_retries;

        public LogPrintJobWorkItem(PrintJobLogger logger)
        {
            m_logger = logger;
            m_retryLimit = 3;
        }

        public PrintJobLogger Logger { get { return m_logger; } }

        protected override bool Execute(object stateInfo)
        {
            // Read before Store, which may change the logger's state.
            bool bRetry = m_logger.IsRetry;
            Stopwatch watch = Stopwatch.StartNew();
            bool bStored = m_logger.Store();
            // Posted before the outcome is handled, so failed attempts are counted too.
            PostPerformance(bRetry, bStored, (int)watch.ElapsedMilliseconds);
            if (bStored)
                return true;
            if (m_logger.OpException != null)
                throw m_logger.OpException;
            LogErrorMessage("print job not stored");
            return false;
        }

        private static void PostPerformance(bool bRetry, bool bStored, int msecs)
        {
            t_processed++;
            if (bStored)
                t_logged++;
            if (bRetry)
                t_retries++;
            PerformanceMsg msg = new PerformanceMsg();
            msg.ThreadID = Thread.CurrentThread.ManagedThreadId;
            // Only a first attempt counts as a new response; retries count under Retries.
            msg.XMLResponses = bRetry ? 0 : 1;
            msg.JobsProcessed = t_processed;
            msg.JobsComplete = t_logged;
            msg.Retries = t_retries;
            // Both times get the duration of the whole Store call.
            msg.LogTime = msecs;
            msg.DbStoreTime = msecs;
            PerformancePublisher.Instance.PostResult(msg);
        }

        public override string MessagePrefix
        {
            get { return BtStrings.IDS_CANNOT_LOG_PRINT_JOB + ": "; }
        }

        public override int DataSize
        {
            get { return m_logger.DataSize(); }
        }
    }
}
