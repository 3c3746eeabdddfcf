using System;
using System.Threading;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer;
using Seagull.BarTender.PrintServer.Tasks;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// The engine SDK's task manager running the service's XML scripts, one engine per
    /// processor; requests run in parallel as the task engines allow.
    /// </summary>
    public class BtEnginesSdk : BtEngines
    {
        private TaskManager m_taskManager;
        private readonly object m_lock = new object();

        public BtEnginesSdk()
            : base()
        {
            m_allowParallelRequests = true;
        }

        protected override void OnStartEngines()
        {
            lock (m_lock)
            {
                if (m_taskManager != null)
                    return;
                TaskManager manager = new TaskManager();
                // One task engine per processor, at least one.
                manager.Start(Math.Max(1, Environment.ProcessorCount), new EngineSettings());
                m_taskManager = manager;
            }
        }

        protected override void OnStopEngines()
        {
            lock (m_lock)
            {
                if (m_taskManager == null)
                    return;
                // Stop errors are ignored so the manager is always cleared and the engines can be
                // started again.
                try
                {
                    m_taskManager.Stop(1000, true);
                    m_taskManager.Dispose();
                }
                catch (Exception)
                {
                }
                m_taskManager = null;
            }
        }

        /// <summary>
        /// Runs on the thread pool so the caller is not blocked; the result is seen through
        /// request.Completed.
        /// </summary>
        protected override void OnExecute(BtRequest request)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(ExecuteInvoked), request);
        }

        /// <summary>
        /// Stops every engine, so running requests fail as well, not only this one.
        /// </summary>
        protected override void OnAbort(BtRequest request)
        {
            OnStopEngines();
        }

        void ExecuteInvoked(object state)
        {
            BtRequest request = state as BtRequest;
            if (request == null)
                return;
            try
            {
                XMLScriptTask task = new XMLScriptTask(request.Xml, XMLSourceType.ScriptString);
                // Read once into a local, since a concurrent stop may clear the field while this
                // runs.
                TaskManager manager = m_taskManager;
                if (manager == null)
                    throw new InvalidOperationException("The engine was stopped.");
                // Waits with no limit; only a failure or a stop ends a hung task.
                manager.TaskQueue.QueueTaskAndWait(task, Timeout.Infinite);
                request.Result.Response = task.ResponseXml;
            }
            catch (Exception ex)
            {
                // A failure goes back to the caller as an error message in the result; it is
                // traced only as verbose.
                string msg = String.Format(BtStrings.IDS_REQUEST_FAILED, new object[] { BtStrings.IDS_DATASERVICE_NAME, BtStrings.IDS_BARTENDER })
                    + " " + DataServiceTrace.ExceptionCompositeMessage(ex);
                DataServiceTrace.TraceVerbose(MsgNum.IDS_REQUEST_FAILED, DataServiceTrace.CategoryBtSystemService, msg);
                request.Result.Messages = new PmtMessage[] { Support.CreateError(msg, MsgNum.IDS_REQUEST_FAILED) };
            }
            finally
            {
                // Set in finally so whoever waits on the request is released on success and
                // failure alike.
                request.Completed = true;
            }
        }
    }
}
