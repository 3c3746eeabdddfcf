/*
 * Owns the four job-thread pools that the remoted service objects are built on, plus the print
 * events monitor and the peer discovery server, and drives their lifecycle through ServerState.
 * Start creates a background TemplateThread with m_startupWorker, but only from the Unknown state.
 * DoStartup starts every pool, creates the monitor, switches the state to Running and then starts
 * the database and publishing managers. Stop acts only once the state is already Stopping and
 * tears these pieces down. The suspend and resume methods pause and restart every pool, and
 * ClearAllCaches resets the shared lookup caches.
 */
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.Network;
using Seagull.BtSystem.Support;
using Seagull.Framework;
using Seagull.Framework.Threading;
using System;
using System.Diagnostics;
using System.Threading;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Singleton object holding threads that are used for non-thread-safe objects.
    /// </summary>
    public static class DataServiceSingleton
    {
        /// <summary>
        /// Both delegates take no arguments and return nothing, so BeginInvoke can run one pool's
        /// StopAll or SuspendAll on a thread-pool thread.
        /// </summary>
        private delegate void StopAllDelegate();
        private delegate void SuspendAllDelegate();        
        /// <summary>
        /// Each pool takes its thread count from ServiceProperties when the class is first used,
        /// and no code here reassigns these fields, so the getters below hand out the same four
        /// managers every time.
        /// </summary>
        private static JobThreadManager m_messageJobThread = new JobThreadManager("ThreadMessageQueue", ServiceProperties.DataServiceSettings.MessageThreadsNumber);
        private static JobThreadManager m_printResponseJobThread = new JobThreadManager("PrintResponseQueue", ServiceProperties.DataServiceSettings.BtThreadsNumber);
        private static JobThreadManager m_printServiceJobThread = new JobThreadManager("PrintServiceQueue", ServiceProperties.DataServiceSettings.PlThreadsNumber);
        private static JobThreadManager m_securityJobThread = new JobThreadManager("ThreadSecurityQueue", ServiceProperties.DataServiceSettings.SecurityThreadsNumber);
        /// <summary>
        /// Stays null until DoStartup creates it, and Stop sets it back to null, so the
        /// PrintEventsMonitor getter can return null outside a running server.
        /// </summary>
        private static PrintEventsMonitor m_printEventsMonitor = null;
        /// <summary>
        /// Holds at most one discovery server; StartPeerDiscoveryServer stops any previous instance
        /// before it replaces it.
        /// </summary>
        private static PeerDiscoveryServer m_peerServerMonitor = null;
        #region Startup threads
        /// <summary>
        /// Assigned only by Start, and only while the state is Unknown; each such start reuses the
        /// same worker instance.
        /// </summary>
        private static TemplateThread m_startupThread = null;
        private static DataServiceStartupWorker m_startupWorker = new DataServiceStartupWorker();
        #endregion

        public static JobThreadManager MessageJobThread { get { return m_messageJobThread; } }

        public static JobThreadManager PrintResponseJobThread { get { return m_printResponseJobThread; } }

        public static JobThreadManager PrintServiceJobThread { get { return m_printServiceJobThread; } }

        public static JobThreadManager SecurityJobThread { get { return m_securityJobThread; } }

        public static PrintEventsMonitor PrintEventsMonitor { get { return m_printEventsMonitor; } }

        /// <summary>
        /// Suspends all jobs running in all threads
        /// </summary>
        public static void SuspendAllThreads() {
                        // The four SuspendAll calls run at the same time, so the whole wait lasts
                        // about as long as the slowest pool, not the sum of all four.
                        IAsyncResult[] handles = new IAsyncResult[]{
                               new SuspendAllDelegate(m_messageJobThread.SuspendAll).BeginInvoke(null, null)
                            ,new SuspendAllDelegate(m_printResponseJobThread.SuspendAll).BeginInvoke(null, null)
                            ,new SuspendAllDelegate(m_printServiceJobThread.SuspendAll).BeginInvoke(null, null)
                            ,new SuspendAllDelegate(m_securityJobThread.SuspendAll).BeginInvoke(null, null)
                        };
            WaitHandle[] asyncHandles = new WaitHandle[]{
               handles[0].AsyncWaitHandle
            ,handles[1].AsyncWaitHandle
            ,handles[2].AsyncWaitHandle
            ,handles[3].AsyncWaitHandle
            };
            // Blocks the caller until every pool's SuspendAll call has finished.
            WaitHandle.WaitAll(asyncHandles);
        }
        
        /// <summary>
        /// Starts all jobs in all thread queues that were stopped
        /// </summary>
        public static void ResumeAllThreads() {
            // Refresh failures are swallowed, so a problem with the database never stops the pools
            // from resuming.
            try {
                // Version updates and string resources are refreshed only when the system database
                // is set up, and before any queued job runs again.
                if (ServiceProperties.DataServiceOptions.Settings.SystemDbIsSetup) {
                    DbMaintenanceManager.Instance.RefreshVersionUpdates();
                    var stringresources = StringResourceCache.Instance;
                    stringresources.UpdateWithNewValues();
                }
            } catch { /* Ignore startup issues during reset */ }
            // Unlike suspend and stop, the pools resume one after another on the calling thread.
            m_messageJobThread.ResumeAll();
            m_printResponseJobThread.ResumeAll();
            m_printServiceJobThread.ResumeAll();
            m_securityJobThread.ResumeAll();
        }

        /// <summary>
        /// Stops all job threads
        /// </summary>
        private static void StopAllThreads() {
            // Uses the same concurrent pattern as SuspendAllThreads; within this class only Stop
            // calls it, after the print events monitor has been disposed.
            IAsyncResult[] handles = new IAsyncResult[]{
                                new StopAllDelegate(m_messageJobThread.StopAll).BeginInvoke(null, null)
                            ,new StopAllDelegate(m_printResponseJobThread.StopAll).BeginInvoke(null, null)
                            ,new StopAllDelegate(m_printServiceJobThread.StopAll).BeginInvoke(null, null)
                            ,new StopAllDelegate(m_securityJobThread.StopAll).BeginInvoke(null, null)
                        };
            WaitHandle[] asyncHandles = new WaitHandle[]{
               handles[0].AsyncWaitHandle
            ,handles[1].AsyncWaitHandle
            ,handles[2].AsyncWaitHandle
            ,handles[3].AsyncWaitHandle
            };
            WaitHandle.WaitAll(asyncHandles);
        }

        /// <summary>
        /// Returns true only when all four queues are empty; the &amp;&amp; chain stops at the
        /// first queue that still holds work. DataService.FlushDbTimingLog polls this once a
        /// second.
        /// </summary>
        public static bool IsJobQueueEmpty() { 
            return m_messageJobThread.IsJobQueueEmpty()
                && m_printResponseJobThread.IsJobQueueEmpty()
                && m_printServiceJobThread.IsJobQueueEmpty()
                && m_securityJobThread.IsJobQueueEmpty();
        }


        /// <summary>
        /// Gets the message log for remote tracing
        /// </summary>
        /// <returns></returns>
        public static MessageLog GetRemoteTraceMessageLog() {
            // Returns null unless the server is Running, the same check that DataService's getters
            // make.
            if (ServerState.State == ServerState.States.Running)
                return new MessageLog(m_messageJobThread);
            return null;
        }
        /// <summary>
        /// Clears all object caches
        /// </summary>
        public static void ClearAllCaches() {
            // Clears each listed cache in turn without checking the server state; an exception
            // from one cache leaves the caches after it uncleared.
            LabelObjectNameCache.Instance.Clear();
            LabelObjectPropertyCache.Instance.Clear();
            LabelObjectStringCache.Instance.Clear();
            MessageStringCache.Instance.Clear();
            ApplicationCache.Instance.Clear();
            ServerInfo.Clear();
            PrinterCache.Instance.Clear();
            UsersCache.Instance.Clear();
            PrintJobNamesCache.Instance.Clear();
            PrinterStatusCache.Instance.Clear();
            FormatNameCache.Instance.Clear();
            StringResourceCache.Instance.Clear();
            PrintToFileNameCache.Instance.Clear();
        }

        /// <summary>
        /// Starts the server threads
        /// </summary>
        public static void Start() {
            try {
                // The startup thread is created only from the Unknown state, so a Start call once
                // the server is Running does not run DoStartup a second time.
                if (ServerState.State == ServerState.States.Unknown) {
                    // A new thread object is created for each start from Unknown, and any earlier
                    // m_startupThread reference is overwritten.
                    m_startupThread = new TemplateThread();
                    m_startupThread.SyncroTimeout = TimeSpan.FromMilliseconds(100);
                    m_startupThread.Worker = m_startupWorker;
                    m_startupThread.Start();
                }
            } catch (Exception e) {
                // Errors from creating or starting the startup thread are traced, not rethrown, so
                // Start returns normally even when it fails.
                DataServiceTrace.TraceError(MsgNum.MSG31180, DataServiceTrace.CategoryBtSystemService, BtStrings.IDS_STARTING_SERVER_ERROR + ": ", e);
            }
        }

        /// <summary>
        /// Stops the server threads
        /// </summary>
        public static void Stop() {
            // Does nothing unless some other code has already moved the state to Stopping; Stop
            // itself never changes the state.
            if (ServerState.State == ServerState.States.Stopping) {
                try {
                    // Removed by name: the instance is the one that DoStartup added.
                    Trace.Listeners.Remove(DbTraceListener.ListenerName);
                    // The monitor is disposed and cleared before the pools stop, so later callers
                    // of PrintEventsMonitor get null.
                    if (m_printEventsMonitor != null) {
                        m_printEventsMonitor.Dispose();
                        m_printEventsMonitor = null;
                    }

                    // Waits for every pool to stop before the database, global data, notifier and
                    // performance publisher managers are stopped.
                    StopAllThreads();
                    DbMaintenanceManager.Instance.Stop();
                    DbBtGlobalDataManager.Instance.Stop();
                    SDSNotifier.Instance.Stop();
                    PerformancePublisher.Instance.Stop();
                    if (m_peerServerMonitor != null)
                        m_peerServerMonitor.Stop();
                    // The field is cleared even when it was already null, so a later
                    // StartPeerDiscoveryServer call builds a fresh server.
                    m_peerServerMonitor = null;
                    ImageFileCache.Clear();
                } catch (Exception e) {
                    // A failure skips every teardown step after it and is only traced, not
                    // rethrown.
                    DataServiceTrace.TraceError(MsgNum.MSG31179, DataServiceTrace.CategoryBtSystemService, BtStrings.IDS_STOPPING_SERVER_ERROR + ": ", e);
                }
            }
        }

        /// <summary>
        /// Creates a peer discovery service to report the server location
        /// </summary>
        public static void StartPeerDiscoveryServer() {
            if (m_peerServerMonitor != null) {
                m_peerServerMonitor.Stop();
                m_peerServerMonitor = null;
            }
            // Reads the server and client ports from the current settings on each call, so a
            // restart uses any changed ports.
            m_peerServerMonitor = new PeerDiscoveryServer(BtStrings.IDS_DATASERVICE_NAME, ServiceProperties.DataServiceOptions.Settings.ServerPort, ServiceProperties.DataServiceOptions.Settings.ClientPort);
            m_peerServerMonitor.Start();
        }

        /// <summary>
        /// Order matters here: string resources are refreshed, the four pools are started and the
        /// monitor is created before the state becomes Running. The managers, the trace listener
        /// and the discovery server start only after that.
        /// </summary>
        internal static void DoStartup() {
            try {
                var stringresources = StringResourceCache.Instance;
                stringresources.UpdateWithNewValues();
            } catch {
                /* Ignore startup issues during resource updates */
                /* New string resources might be added while processing new logging db mode things */ 
            }

            m_messageJobThread.StartAll();
            m_printResponseJobThread.StartAll();
            m_printServiceJobThread.StartAll();
            m_securityJobThread.StartAll();

            // The monitor is bound to the print response pool, the same pool DataService passes to
            // each BtPrintJob.
            m_printEventsMonitor = new PrintEventsMonitor(m_printResponseJobThread);
            // Clients get print jobs only from here on, with the queues started and the monitor set.
            ServerState.State = ServerState.States.Running;

            // These four managers start only after the state is Running; Stop later stops the same
            // four.
            DbMaintenanceManager.Instance.Start();
            DbBtGlobalDataManager.Instance.Start();
            SDSNotifier.Instance.Start();
            PerformancePublisher.Instance.Start();
            Trace.Listeners.Add(new DbTraceListener());
            StartPeerDiscoveryServer();
        }
    }
}
