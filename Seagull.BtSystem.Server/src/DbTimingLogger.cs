/*
 * Collects named start/end timings in memory and appends them as "name,milliseconds" lines to a
 * CSV file once the count reaches LogLimit. LogTime and FlushLog are marked Conditional on
 * DATABASETIMING, so calls to them are dropped from callers compiled without that symbol. Locking
 * on the instance guards the shared list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Seagull.BtSystem.Server
{
    internal class DbTimingLogger
    {
        class TimingStat
        {
            public string Name
            { get { return m_name; } set { m_name = value; } }
            public DateTime StartTime
            { get { return m_startTime; } set { m_startTime = value; } }
            public DateTime EndTime
            { get { return m_endTime; } set { m_endTime = value; } }
            /// <summary>
            /// The cast truncates, so a span of 1250.9 ms reports 1250, and an end before the start
            /// gives a negative value.
            /// </summary>
            public int ElapsedMillisecs
            { get { return (int)(m_endTime - m_startTime).TotalMilliseconds; } }
            private string m_name = string.Empty;
            private DateTime m_startTime;
            private DateTime m_endTime;
            // contruction
            public TimingStat(string name, DateTime startTime, DateTime endTime)
            {
                m_name = name;
                m_startTime = startTime;
                m_endTime = endTime;
            }
        }
        // Singleton
        private static readonly DbTimingLogger m_Instance = null;
        public static DbTimingLogger Instance
        { get { return m_Instance; } }
        static DbTimingLogger()
        {
            m_Instance = new DbTimingLogger();
        }
        List<TimingStat> m_stats = new List<TimingStat>();
        private int m_logLimit = 1000;
        public int LogLimit
        { get { return m_logLimit; } set { m_logLimit = value; } }
        private string m_logName = "DatabaseTiming.csv";
        public string LogName
        { get { return m_logName; } set { m_logName = value; } }
        private static readonly string cnPathLoc = @"C:\BarTender\Projects\Project3\DataServices\Service\TimingLogs\";
        [Conditional("DATABASETIMING")]
        public void LogTime(string name, DateTime startTime, DateTime endTime)
        {
            var spam = new TimingStat(name, startTime, endTime);
            int totalCount = 0;
            lock (this)
            {
                m_stats.Add(spam);
                totalCount = m_stats.Count;
            }
            // The count is read under the lock but the flush runs outside it. With LogLimit 1000,
            // the 1000th entry triggers it; a concurrent caller that flushes second finds the list
            // empty and returns.
            if (totalCount >= m_logLimit)
                FlushLog();
        }
        [Conditional("DATABASETIMING")]
        public void FlushLog()
        {
            string sTotalPath;
            sTotalPath = cnPathLoc + LogName;
            try
            {
                lock (this)
                {
                    if (m_stats.Count <= 0)
                        return;
                    // Append mode adds to any existing file instead of replacing it. Only the name
                    // and elapsed time are written, not the start or end times.
                    using (StreamWriter logWriter = new StreamWriter(sTotalPath, true))
                    {
                        foreach (var spam in m_stats)
                        {
                            logWriter.WriteLine(spam.Name + "," +
                                spam.ElapsedMillisecs.ToString());
                        }
                    }
                    // The list is cleared only after the write succeeds; if writing throws, the
                    // swallowed exception leaves the entries for the next flush.
                    m_stats.Clear();
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Discards the pending entries without writing them, and, unlike the other two methods, is
        /// not conditional.
        /// </summary>
        public void ClearLog()
        {
            lock (this)
            {
                m_stats.Clear();
            }
        }
    }
}
