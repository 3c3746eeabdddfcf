/*
 * Collects performance messages posted from other threads and republishes their totals as Windows
 * performance counters in one single-instance category. Producers call PostResult on the shared
 * Instance, which only queues the message; a TemplateThread runs this object as its worker, wakes
 * on the queue's MessageAvailable handle, and Execute drains the queue. Each message is folded
 * into one entry per ThreadID in m_stats, and all entries are then summed into the counters. The
 * category and counter objects are created lazily, at Initialize or when TestEnabled sees the
 * PerformancePublish setting turn on. Stop drops queued messages and stats and deletes the
 * category again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Seagull.Framework.Threading;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Publish Performance Information to consumers
    /// </summary>
    /// 
    internal class PerformancePublisher : IThreadWorker
    {
        #region Members
        /// <summary>
        /// Category name shared by Exists, Create, Delete and every counter instance; the counter
        /// name constants below serve both the category definition in CreateCategories and the
        /// lookup in CreateCounter, so each must stay identical in both places.
        /// </summary>
        private const string cnsCategory = "BtSystem.Service";
        private const string cnsAvgLog = "Logging: Average Print Job Log Time";
        private const string cnsAvgDb = "Logging: Average Print Job Store Time for Database";
        private const string cnsAvgDeser = "Logging: Average Print Job XML Deserialize Time";
        private const string cnsRetries = "Logging: Logging Retries";
        private const string cnsItemsInQ = "Queue: Total Items";
        private const string cnsJobsProc = "Print Job: Total Processed";
        private const string cnsJobsDone = "Print Job: Total Logged";
        private const string cnsXMLResp = "Print Job: XML Responses Received";
        private const string cnsPrintersInDal = "Print Job Monitor: Total Printers";
        private const string cnsPrintJobsInDal = "Print Job Monitor: Total Print Jobs";
        private const string cnsCollectedDalPrintJobs = "Print Job Monitor: Garbage Collected Print Jobs";

        /// <summary>
        /// Written by PostResult and read only by Execute on the worker thread; its
        /// MessageAvailable handle is registered in Initialize.
        /// </summary>
        private ThreadMessageQueue<PerformanceMsg> m_queue = new ThreadMessageQueue<PerformanceMsg>();
        /// <summary>
        /// One entry per reporting ThreadID; touched only by UpdateStats and UpdateCounters inside
        /// Execute, and by Stop, which clears it.
        /// </summary>
        List<PerformanceMsg> m_stats = new List<PerformanceMsg>();
        private TemplateThread m_thread = null;
        /// <summary>
        /// Reused scratch totals; cleared at the start of every UpdateCounters call rather than
        /// allocated each time.
        /// </summary>
        private PerformanceMsg m_summer = new PerformanceMsg();

        /// <summary>
        /// Null until CreateCounters runs; UpdateCounters writes to them without null checks, so it
        /// depends on TestEnabled having succeeded first.
        /// </summary>
        private PerformanceCounter m_itemsInQ = null;
        private PerformanceCounter m_XMLResp = null;
        private PerformanceCounter m_jobsProc = null;
        private PerformanceCounter m_jobsDone = null;
        private PerformanceCounter m_retries = null;
        private PerformanceCounter m_avgLogT = null;
        private PerformanceCounter m_avgDesT = null;
        private PerformanceCounter m_avgDbT = null;
        private PerformanceCounter m_printersInDal = null;
        private PerformanceCounter m_printJobsInDal = null;
        private PerformanceCounter m_collectedDalPrintJobs = null;

        /// <summary>
        /// Set only by TestEnabled and Stop; Initialize leaves it false, so the first Execute
        /// repeats the creation calls, which then find existing objects and return quickly.
        /// </summary>
        private bool m_bEnabled = false;
        private bool m_bCategoriesCreated = false;

        /// <summary>
        /// Eagerly created singleton; the protected constructor keeps Instance as the normal access
        /// path.
        /// </summary>
        static readonly PerformancePublisher m_Instance = new PerformancePublisher();
        #endregion

        #region Public - Methods
        /// <summary>
        /// Start up thread
        /// </summary>
        /// <returns></returns>
        public bool Start()
        {
            // An already running thread makes Start a no-op that reports success.
            if (m_thread != null && m_thread.IsAlive == true)
                return true;

            // A TemplateThread is built only once per Start/Stop cycle; if one exists but is not
            // alive, the same object is started again below.
            if (m_thread == null)
            {
                m_thread = new TemplateThread();
                if (m_thread == null)
                    return false;
                m_thread.Worker = this;
            }
            return m_thread.Start();
        }

        /// <summary>
        /// Stop thread and clean up queue
        /// </summary>
        /// <returns></returns>
        public bool Stop()
        {
            if (m_thread == null)
                return true;

            if (m_thread.IsAlive == true)
                m_thread.Stop(TimeSpan.FromSeconds(5));
            
            // Pending messages are discarded and per-thread totals are forgotten, so counters
            // start again from zero after the next Start.
            if (m_queue != null)
                m_queue.Clear();

            if (m_stats != null)
                m_stats.Clear();

            // Nulling the field makes the next Start build a fresh TemplateThread.
            m_thread = null;


            // remove perf counter categories
            DeleteCategories();
            // Both flags are reset because the category was just deleted; the counter objects
            // themselves are kept and reused by a later CreateCounters.
            m_bCategoriesCreated = false;
            m_bEnabled = false;

            return true;
        }


        /// <summary>
        /// Post result to log queue
        /// </summary>
        /// <param name="result"></param>
        public void PostResult(PerformanceMsg result)
        {
            // Only enqueues; statistics and counter values change later, on the worker thread,
            // when Execute drains the queue.
            if (m_queue != null)
                m_queue.Send(result);
        }
        #endregion


        #region Public - Properties
        /// <summary>
        /// Accessor for local instance
        /// </summary>
        public static PerformancePublisher Instance { get { return m_Instance; } }

        #endregion

        #region IThreadWorker implementation
        /// <summary>
        /// NeedsReset
        /// </summary>
        public bool NeedsReset { get { return false; } }

        /// <summary>
        /// Startup
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public bool Initialize(TemplateThread context)
        {
            if (context == null)
                return false;

            // Execute later compares TriggeredHandle with this MessageAvailable handle to tell
            // queue wakeups from any others.
            context.SyncroTimeout = TimeSpan.FromSeconds(1);
            context.AddWaitHandle(m_queue.MessageAvailable, false);

            // With publishing off at startup, initialization still succeeds; TestEnabled creates
            // the category and counters if the setting is turned on later.
            if (!ServiceProperties.DataServiceSettings.PerformancePublish)
                return true;

            // create non-existant categories
            if (!CreateCategories())
                return false;

            // create non-existant counters
            if (CreateCounters() == false)
            {
                Trace.TraceWarning("PerformanceMonitor: Could not create Perf Counters.");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Process input from queue
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public bool Execute(TemplateThread context)
        {
            // TestEnabled runs first on every wakeup, so a runtime change of PerformancePublish
            // takes effect here; while disabled, queued messages are left unread.
            if (context == null)
                return false;

            // test for runtime change of properties
            // and create counters if necessary
            if (TestEnabled() == false)
                return true;

            // test if any data called us
            if (context.TriggeredHandle != m_queue.MessageAvailable)
                return true;

            // Counts messages since the last shutdown check.
            int iPoll = 0;

            // we have something, wait here until emptied
            PerformanceMsg msg = m_queue.Receive();
            // A null from Receive is treated as an empty queue and ends the drain.
            while (msg != null)
            {
                // test for shutdown every now and then
                if (iPoll > 20 && context.ShutdownSignaled() == true)
                    return false;

                if (iPoll > 20)
                    iPoll = 0;

                // Counters are refreshed after every message, so each published value already
                // includes all entries seen so far.
                UpdateStats(msg);
                UpdateCounters();
                msg = m_queue.Receive();
                iPoll++;
            }
            return true;
        }

        /// <summary>
        /// Reset
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public bool Reset(TemplateThread context)
        {
            return false;
        }

        /// <summary>
        /// Shutdown
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public bool Shutdown(TemplateThread context)
        {
            return true;
        }

        /// <summary>
        /// Notify of error
        /// </summary>
        /// <param name="ex"></param>
        public void OnException(Exception ex)
        {
        }
        #endregion


        #region Protected - Methods
        /// <summary>
        /// Constructor
        /// </summary>
        protected PerformancePublisher()
        {
        }
        #endregion


        #region Private - Methods
        /// <summary>
        /// Test for runtime change of PerformancePublish property,
        /// and initialize counters if it wasn't enabled at startup.
        /// </summary>
        /// <returns>State of m_bEnabled flag</returns>
        private bool TestEnabled()
        {
            // Creation is attempted only when the setting differs from m_bEnabled. Example: the
            // setting is true, m_bEnabled is false and counter creation fails, so m_bEnabled stays
            // false and the next Execute retries. Turning the setting off only clears the flag and
            // keeps the counters.
            bool bEnable = ServiceProperties.DataServiceSettings.PerformancePublish;
            if (m_bEnabled == bEnable)
                return bEnable;

            if (bEnable == true)
                bEnable = CreateCategories() && CreateCounters();
            m_bEnabled = bEnable;
            return bEnable;
        }

        /// <summary>
        /// Record incoming results
        /// </summary>
        /// <param name="msg"></param>
        private void UpdateStats(PerformanceMsg msg)
        {
            // if already have an entry for this thread, update it
            foreach (PerformanceMsg stat in m_stats)
            {
                // Messages are matched to their sender's entry by ThreadID.
                if (stat.ThreadID == msg.ThreadID)
                {
                    // its faster to overwrite the times for all threads
                    // since we are averaging them anyway
                    stat.ItemsInQ = msg.ItemsInQ;
                    // XMLResponses and CollectedDalPrintJobs accumulate, while the other counts
                    // overwrite. Example: a thread reporting XMLResponses 2 then 3 holds 5, but
                    // ItemsInQ 4 then 1 holds 1.
                    stat.XMLResponses += msg.XMLResponses;
                    stat.JobsProcessed = msg.JobsProcessed;
                    stat.JobsComplete = msg.JobsComplete;
                    stat.Retries = msg.Retries;
                    stat.PrintersInDal = msg.PrintersInDal;
                    stat.PrintJobsInDal = msg.PrintJobsInDal;
                    stat.CollectedDalPrintJobs += msg.CollectedDalPrintJobs;
                    // A zero time means no measurement in this message, so the last nonzero time
                    // for that thread is kept.
                    if (msg.LogTime > 0)
                        stat.LogTime = msg.LogTime;
                    if (msg.DeserializeTime > 0)
                        stat.DeserializeTime = msg.DeserializeTime;
                    if (msg.DbStoreTime > 0)
                        stat.DbStoreTime = msg.DbStoreTime;
                    return;
                }
            }
            // add the data to our collection for this thread
            m_stats.Add(msg);
        }

        /// <summary>
        /// Update counter values
        /// </summary>
        private void UpdateCounters()
        {
            // sum everything up
            m_summer.Clear();
            // With no entries the counters keep their previous values.
            if (m_stats.Count == 0)
                return;

            // Totals span all threads. Example: two threads with ItemsInQ 3 and 5 publish 8.
            foreach (PerformanceMsg stat in m_stats)
            {
                m_summer.ItemsInQ += stat.ItemsInQ;
                m_summer.XMLResponses += stat.XMLResponses;
                m_summer.JobsProcessed += stat.JobsProcessed;
                m_summer.JobsComplete += stat.JobsComplete;
                m_summer.Retries += stat.Retries;
                m_summer.LogTime += stat.LogTime;
                m_summer.DeserializeTime += stat.DeserializeTime;
                m_summer.DbStoreTime += stat.DbStoreTime;
                m_summer.PrintersInDal += stat.PrintersInDal;
                m_summer.PrintJobsInDal += stat.PrintJobsInDal;
                m_summer.CollectedDalPrintJobs += stat.CollectedDalPrintJobs;
            }

            // udate performance counters
            m_itemsInQ.RawValue = m_summer.ItemsInQ;
            m_XMLResp.RawValue = m_summer.XMLResponses;
            m_jobsProc.RawValue = m_summer.JobsProcessed;
            m_jobsDone.RawValue = m_summer.JobsComplete;
            m_retries.RawValue = m_summer.Retries;
            // Averages come from PerformanceMsg's Average properties over the summed times, not
            // from this method.
            m_avgLogT.RawValue = m_summer.AverageLogTime;
            m_avgDesT.RawValue = m_summer.AverageDeserializeTime;
            m_avgDbT.RawValue = m_summer.AverageDbStoreTime;
            m_printersInDal.RawValue = m_summer.PrintersInDal;
            m_printJobsInDal.RawValue = m_summer.PrintJobsInDal;
            m_collectedDalPrintJobs.RawValue = m_summer.CollectedDalPrintJobs;
        }

        private bool CreateCategories()
        {
            // Once created or found, later calls skip the system lookup.
            if (m_bCategoriesCreated == true)
                return true;

            bool bRet = true;
            try
            {
                // An existing category is reused as it stands and no counters are added to it, so
                // a changed counter list only appears after the category has been deleted, as Stop
                // does.
                if (PerformanceCounterCategory.Exists(cnsCategory))
                {
                    m_bCategoriesCreated = true;
                    return bRet;
                }

                CounterCreationDataCollection pcDataCollection = new CounterCreationDataCollection();

                CounterCreationData itemsInQ = new CounterCreationData();
                itemsInQ.CounterName = cnsItemsInQ;
                itemsInQ.CounterHelp = "Total number of Items In Queue";
                // Every counter uses this raw-value type, and UpdateCounters sets RawValue
                // directly, including the averages.
                itemsInQ.CounterType = PerformanceCounterType.NumberOfItems32;
                pcDataCollection.Add(itemsInQ);

                CounterCreationData XMLResp = new CounterCreationData();
                XMLResp.CounterName = cnsXMLResp;
                XMLResp.CounterHelp = "Total number of XML Print Responses Received";
                XMLResp.CounterType = PerformanceCounterType.NumberOfItems32;
                pcDataCollection.Add(XMLResp);

                CounterCreationData jobsProc = new CounterCreationData();
                jobsProc.CounterName = cnsJobsProc;
                jobsProc.CounterHelp = "Total number of Print Jobs Processed in Q";
                jobsProc.CounterType = PerformanceCounterType.NumberOfItems32;
                pcDataCollection.Add(jobsProc);

                CounterCreationData jobsDone = new CounterCreationData();
                jobsDone.CounterName = cnsJobsDone;
                jobsDone.CounterHelp = "Total number of Print Jobs Logged to DB";
                jobsDone.CounterType = PerformanceCounterType.NumberOfItems32;
                pcDataCollection.Add(jobsDone);

                CounterCreationData retries = new CounterCreationData();
                retries.CounterName = cnsRetries;
                retries.CounterHelp = "Total number of Logging Retries";
                retries.CounterType = PerformanceCounterType.NumberOfItems32;
                pcDataCollection.Add(retries);

                CounterCreationData avgLogT = new CounterCreationData();
                avgLogT.CounterName = cnsAvgLog;
                avgLogT.CounterHelp = "Average Time To Log Print Job (msec)";
                avgLogT.CounterType = PerformanceCounterType.NumberOfItems32;
                pcDataCollection.Add(avgLogT);

                CounterCreationData avgDesT = new CounterCreationData();
                avgDesT.CounterName = cnsAvgDeser;
                avgDesT.CounterHelp = "Average Time To Deserialize Print Job (msec)";
                avgDesT.CounterType = PerformanceCounterType.NumberOfItems32;
                pcDataCollection.Add(avgDesT);

                CounterCreationData avgDbT = new CounterCreationData();
                avgDbT.CounterName = cnsAvgDb;
                avgDbT.CounterHelp = "Average Time To Store Print Job in Database (msec)";
                avgDbT.CounterType = PerformanceCounterType.NumberOfItems32;
                pcDataCollection.Add(avgDbT);

                CounterCreationData printersInDal = new CounterCreationData();
                printersInDal.CounterName = cnsPrintersInDal;
                printersInDal.CounterHelp = "Total number of Printers DAL Listener";
                printersInDal.CounterType = PerformanceCounterType.NumberOfItems32;
                pcDataCollection.Add(printersInDal);

                CounterCreationData printJobsInDal = new CounterCreationData();
                printJobsInDal.CounterName = cnsPrintJobsInDal;
                printJobsInDal.CounterHelp = "Total number of Print Jobs In DAL Listener";
                printJobsInDal.CounterType = PerformanceCounterType.NumberOfItems32;
                pcDataCollection.Add(printJobsInDal);

                CounterCreationData collectedDalPrintJobs = new CounterCreationData();
                collectedDalPrintJobs.CounterName = cnsCollectedDalPrintJobs;
                collectedDalPrintJobs.CounterHelp = "Total number of DAL Print Jobs collected by DAL GC";
                collectedDalPrintJobs.CounterType = PerformanceCounterType.NumberOfItems32;
                pcDataCollection.Add(collectedDalPrintJobs);

                // A single-instance category carrying all eleven counter definitions built above;
                // all of them are created in one call.
                PerformanceCounterCategory.Create(
                   cnsCategory,
                   "BtSystem.Service Performance Indicators",
                   PerformanceCounterCategoryType.SingleInstance,
                   pcDataCollection);
                m_bCategoriesCreated = true;
            }
            catch (Exception ex)
            {
                // On failure the flag stays false, so a later call tries again.
                bRet = false;
                Trace.TraceWarning("BtSystem.Service: Unable to create Performance Categories: " + ex.Message);
            }
            return bRet;
        }

        private void DeleteCategories()
        {
            try
            {
                // A missing category is not an error; Stop calls this even when nothing was
                // created.
                if (PerformanceCounterCategory.Exists(cnsCategory) == false)
                    return;

                PerformanceCounterCategory.Delete(cnsCategory);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("BtSystem.Service: Unable to remove Performance Categories: " + ex.Message);
            }
        }

        /// <summary>
        /// Create the performance counters
        /// </summary>
        /// <returns></returns>
        private bool CreateCounters()
        {
            // create instances
            if (m_itemsInQ == null)
                m_itemsInQ = CreateCounter(cnsItemsInQ);
            // Only missing counters are created, so repeated calls from Initialize and TestEnabled
            // keep the existing objects.
            if (m_XMLResp == null)
                m_XMLResp = CreateCounter(cnsXMLResp);
            if (m_jobsProc == null)
                m_jobsProc = CreateCounter(cnsJobsProc);
            if (m_jobsDone == null)
                m_jobsDone = CreateCounter(cnsJobsDone);
            if (m_retries == null)
                m_retries = CreateCounter(cnsRetries);
            if (m_avgLogT == null)
                m_avgLogT = CreateCounter(cnsAvgLog);
            if (m_avgDesT == null)
                m_avgDesT = CreateCounter(cnsAvgDeser);
            if (m_avgDbT == null)
                m_avgDbT = CreateCounter(cnsAvgDb);
            
            if (m_printersInDal == null)
                m_printersInDal = CreateCounter(cnsPrintersInDal);
            if (m_printJobsInDal == null)
                m_printJobsInDal = CreateCounter(cnsPrintJobsInDal);
            if (m_collectedDalPrintJobs == null)
                m_collectedDalPrintJobs = CreateCounter(cnsCollectedDalPrintJobs);

            return (m_itemsInQ != null && m_jobsDone != null &&
                    m_retries != null && m_avgLogT != null && m_avgDesT != null && m_avgDbT != null &&
                    m_printersInDal != null && m_printJobsInDal != null && m_collectedDalPrintJobs != null);
        }

        /// <summary>
        /// Create a known performance counter
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        private PerformanceCounter CreateCounter(string sName)
        {
            // Writable (readOnly false) so UpdateCounters can set RawValue.
            PerformanceCounter pc = new PerformanceCounter(cnsCategory, sName, false);
            // "." targets the local machine.
            pc.MachineName = ".";
            return pc;
        }
        #endregion
    }
}
