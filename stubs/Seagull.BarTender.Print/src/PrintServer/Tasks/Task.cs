// Stand-in for the label engine's print server SDK: a unit of work that an engine of a task
// manager takes from the queue and runs.
using System;
using System.Threading;
using Seagull.BarTender.Print;

namespace Seagull.BarTender.PrintServer.Tasks
{
    public abstract class Task
    {
        private readonly ManualResetEvent m_ended = new ManualResetEvent(false);
        private volatile bool m_abortRequested;
        private volatile TaskStatus m_status = TaskStatus.Pending;

        protected Task()
        {
            Messages = new Messages();
        }

        /// <summary>The engine that runs the task; set while it runs.</summary>
        public Engine Engine { get; private set; }

        public TaskStatus Status
        {
            get { return m_status; }
        }

        public Messages Messages { get; private set; }

        /// <summary>The exception that made the task fail, or null.</summary>
        public Exception Exception { get; private set; }

        /// <summary>Raised when the task ran, successfully or not.</summary>
        public event EventHandler<TaskEventArgs> Completed;

        /// <summary>Raised when the task was aborted.</summary>
        public event EventHandler<TaskEventArgs> Aborted;

        /// <summary>The task's work; false, or an exception, makes the task fail.</summary>
        protected virtual bool OnRun()
        {
            return true;
        }

        internal TaskEngine TaskEngine { get; private set; }

        internal void Queued()
        {
            m_ended.Reset();
            m_abortRequested = false;
            m_status = TaskStatus.Pending;
        }

        internal TaskStatus Run(TaskEngine taskEngine, object runToken)
        {
            TaskEngine = taskEngine;
            Engine = taskEngine.Engine;
            m_status = TaskStatus.Running;
            TaskStatus status;
            try
            {
                status = OnRun() ? TaskStatus.Succeeded : TaskStatus.Failed;
            }
            catch (Exception ex)
            {
                Exception = ex;
                Messages.Add(new Message(ex.Message, 0, MessageSeverity.Error, "Task"));
                status = TaskStatus.Failed;
            }
            if (m_abortRequested || !taskEngine.IsCurrent(runToken))
                status = TaskStatus.Aborted;
            End(status, taskEngine);
            return status;
        }

        internal void AbortPending()
        {
            End(TaskStatus.Aborted, null);
        }

        internal void RequestAbort()
        {
            m_abortRequested = true;
        }

        internal bool WaitForEnd(int timeoutMs)
        {
            return m_ended.WaitOne(timeoutMs < 0 ? Timeout.Infinite : timeoutMs);
        }

        private void End(TaskStatus status, TaskEngine taskEngine)
        {
            m_status = status;
            EventHandler<TaskEventArgs> handler = status == TaskStatus.Aborted ? Aborted : Completed;
            try
            {
                if (handler != null)
                    handler(this, new TaskEventArgs(this, taskEngine));
            }
            finally
            {
                m_ended.Set();
            }
        }
    }
}
