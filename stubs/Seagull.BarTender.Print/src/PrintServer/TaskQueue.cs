// Stand-in for the label engine's print server SDK: the queue that the engines of a task
// manager take their tasks from.
using System;
using System.Collections.Generic;
using System.Threading;
using Seagull.BarTender.PrintServer.Tasks;

namespace Seagull.BarTender.PrintServer
{
    public class TaskQueue
    {
        private readonly LinkedList<Task> m_pending = new LinkedList<Task>();
        private readonly TaskManager m_manager;

        internal TaskQueue(TaskManager manager)
        {
            m_manager = manager;
        }

        /// <summary>When true, an engine whose task outlives the caller's wait is restarted.</summary>
        public bool RestartTaskEngineOnTaskTimeout { get; set; }

        public int Count
        {
            get { lock (m_pending) return m_pending.Count; }
        }

        public void QueueTask(Task task)
        {
            if (task == null)
                throw new ArgumentNullException("task");
            if (m_manager.TaskEngines.AliveCount == 0)
                throw new InvalidOperationException("No label engine is running.");
            task.Queued();
            lock (m_pending)
            {
                m_pending.AddLast(task);
                Monitor.PulseAll(m_pending);
            }
        }

        /// <summary>Queues a task and waits for its end; TaskStatus.Timeout when the wait ran out.</summary>
        public TaskStatus QueueTaskAndWait(Task task, int timeoutMs)
        {
            QueueTask(task);
            if (task.WaitForEnd(timeoutMs))
                return task.Status;
            if (RestartTaskEngineOnTaskTimeout)
                m_manager.RestartEngineOf(task);
            return TaskStatus.Timeout;
        }

        /// <summary>Removes the tasks that have not started; they end as aborted.</summary>
        public void Clear()
        {
            List<Task> removed;
            lock (m_pending)
            {
                removed = new List<Task>(m_pending);
                m_pending.Clear();
            }
            foreach (Task task in removed)
                task.AbortPending();
        }

        internal bool Remove(Task task)
        {
            lock (m_pending)
                return m_pending.Remove(task);
        }

        /// <summary>The next task for an engine; null when the engine is stopping.</summary>
        internal Task Take(TaskEngine engine, object runToken)
        {
            lock (m_pending)
            {
                while (m_pending.Count == 0 && engine.IsCurrent(runToken))
                    Monitor.Wait(m_pending, 1000);
                if (!engine.IsCurrent(runToken))
                    return null;
                Task task = m_pending.First.Value;
                m_pending.RemoveFirst();
                return task;
            }
        }

        internal void Wake()
        {
            lock (m_pending)
                Monitor.PulseAll(m_pending);
        }
    }
}
