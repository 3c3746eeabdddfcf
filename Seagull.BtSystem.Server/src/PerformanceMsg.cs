/*
 * Holds one snapshot of a worker thread's counters and running time totals. The three Average
 * properties divide a running total by JobsComplete on each read, so no per-job value is stored.
 * The copy constructor and CopyVitals duplicate another snapshot field by field, and Clear returns
 * every field to zero.
 */
namespace Seagull.BtSystem.Server
{
    class PerformanceMsg
    {
        private int m_threadId;
        private int m_itemsInQ;
        private int m_XMLResponses;
        private int m_jobsProcessed;
        private int m_jobsComplete;
        private int m_retries;
        /// <summary>
        /// This field and the next two are running totals over completed jobs, not per-job values.
        /// The Average properties divide them by m_jobsComplete.
        /// </summary>
        private int m_logTime;
        private int m_deserialTime;
        private int m_dbStoreTime;
        private int m_printersInDal;
        private int m_printJobsInDal;
        private int m_collectedDalPrintJobs;

        public int ThreadID
        {
            set { m_threadId = value; }
            get { return m_threadId; }
        }

        public int ItemsInQ
        {
            set { m_itemsInQ = value; }
            get { return m_itemsInQ; }
        }

        public int JobsProcessed
        {
            set { m_jobsProcessed = value; }
            get { return m_jobsProcessed; }
        }

        public int JobsComplete
        {
            set { m_jobsComplete = value; }
            get { return m_jobsComplete; }
        }

        public int XMLResponses
        {
            set { m_XMLResponses = value; }
            get { return m_XMLResponses; }
        }

        public int Retries
        {
            set { m_retries = value; }
            get { return m_retries; }
        }

        public int LogTime
        {
            set { m_logTime = value; }
            get { return m_logTime; }
        }

        public int DeserializeTime
        {
            set{m_deserialTime = value;}
            get{return m_deserialTime;}
        }

        public int DbStoreTime
        {
            set { m_dbStoreTime = value; }
            get { return m_dbStoreTime; }
        }

        public int PrintersInDal
        {
            set { m_printersInDal = value; }
            get { return m_printersInDal; }
        }

        public int PrintJobsInDal
        {
            set { m_printJobsInDal = value; }
            get { return m_printJobsInDal; }
        }

        public int CollectedDalPrintJobs
        {
            set { m_collectedDalPrintJobs = value; }
            get { return m_collectedDalPrintJobs; }
        }

        /// <summary>
        /// With no completed jobs the result is 0 rather than a division by zero. Integer division
        /// truncates: a LogTime of 1000 over 3 completed jobs gives 333.
        /// </summary>
        public int AverageLogTime
        {
            get 
            {
                if (m_jobsComplete == 0)
                    return 0;
                return m_logTime / m_jobsComplete;
            }
        }

        /// <summary>
        /// Follows the same zero guard and truncation as AverageLogTime, applied to the deserialize
        /// total.
        /// </summary>
        public int AverageDeserializeTime
        {
            get 
            {
                if (m_jobsComplete == 0)
                    return 0;
                return m_deserialTime / m_jobsComplete; 
            }
        }

        /// <summary>
        /// Follows the same rule for the database-store total; for example, 10 over 4 completed
        /// jobs gives 2.
        /// </summary>
        public int AverageDbStoreTime
        {
            get 
            {
                if (m_jobsComplete == 0)
                    return 0;
                return m_dbStoreTime / m_jobsComplete;
            }
        }


        public PerformanceMsg()
        {
        }

        /// <summary>
        /// Passing null leaves every counter at zero, because CopyVitals ignores a null source.
        /// </summary>
        public PerformanceMsg(PerformanceMsg rhs)
        {
            CopyVitals(rhs);
        }

        /// <summary>
        /// Copies all twelve fields from rhs, reading two of them through their properties with the
        /// same result. A null rhs leaves this instance unchanged.
        /// </summary>
        public void CopyVitals(PerformanceMsg rhs)
        {
            if (rhs == null)
                return;

            m_threadId = rhs.m_threadId;
            m_itemsInQ = rhs.m_itemsInQ;
            m_XMLResponses = rhs.m_XMLResponses;
            m_jobsProcessed = rhs.m_jobsProcessed;
            m_jobsComplete = rhs.JobsComplete;
            m_retries = rhs.m_retries;
            m_logTime = rhs.LogTime;
            m_deserialTime = rhs.m_deserialTime;
            m_dbStoreTime = rhs.m_dbStoreTime;
            m_printersInDal = rhs.m_printersInDal;
            m_printJobsInDal = rhs.m_printJobsInDal;
            m_collectedDalPrintJobs = rhs.m_collectedDalPrintJobs;
        }

        /// <summary>
        /// Resets all twelve fields, ThreadID included, so each average reads 0 until new completed
        /// jobs are recorded.
        /// </summary>
        public void Clear()
        {
            m_threadId = 0;
            m_itemsInQ = 0;
            m_XMLResponses = 0;
            m_jobsProcessed = 0;
            m_jobsComplete = 0;
            m_retries = 0;
            m_logTime = 0;
            m_deserialTime = 0;
            m_dbStoreTime = 0;
            m_printersInDal = 0;
            m_printJobsInDal = 0;
            m_collectedDalPrintJobs = 0;
        }
    }
}
