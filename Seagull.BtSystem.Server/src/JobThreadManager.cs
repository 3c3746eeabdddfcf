using System;
using System.Collections.Generic;
using System.Threading;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// A named queue of work items served by a fixed number of threads. An item that did not
    /// complete and is still in retry mode is queued again after its RetryTimeout.
    /// </summary>
    public class JobThreadManager
    {
        private readonly string m_name;
        private readonly int m_threadCount;
        private readonly LinkedList<IUserWorkItem> m_queue = new LinkedList<IUserWorkItem>();
        private readonly List<Thread> m_threads = new List<Thread>();
        private readonly object m_lock = new object();
        private bool m_stopping;
        private bool m_suspended;
        private int m_busy;
        private int m_waitingRetries;
        private int m_running;

        public JobThreadManager(string name, int threads)
        {
            m_name = name;
            // At least one thread, even for a count of zero or less.
            m_threadCount = Math.Max(1, threads);
        }

        public string Name { get { return m_name; } }

        public void StartAll()
        {
            lock (m_lock)
            {
                // Does nothing while threads exist; StopAll empties the list so a new set can be
                // started.
                if (m_threads.Count > 0)
                    return;
                m_stopping = false;
                m_suspended = false;
                for (int i = 0; i < m_threadCount; i++)
                {
                    // Counted before Start so StopAll waits even for a thread that has not yet
                    // run.
                    m_running++;
                    Thread t = new Thread(Run);
                    t.Name = m_name + " " + i;
                    t.IsBackground = true;
                    m_threads.Add(t);
                    t.Start();
                }
            }
        }

        /// <summary>Ends the threads after the items they run; items still queued stay queued.</summary>
        public void StopAll()
        {
            lock (m_lock)
            {
                // Threads end instead of taking more items, so work still queued stays in the
                // queue.
                m_stopping = true;
                m_threads.Clear();
                Monitor.PulseAll(m_lock);
                // Waits at most 30 seconds, checking every 100 ms; items still running after that
                // go on in background threads.
                DateTime limit = DateTime.UtcNow.AddSeconds(30);
                while (m_running > 0 && DateTime.UtcNow < limit)
                    Monitor.Wait(m_lock, TimeSpan.FromMilliseconds(100));
            }
        }

        /// <summary>Holds the queue: returns when no item runs any more.</summary>
        public void SuspendAll()
        {
            // Threads still wake but take nothing new; this waits only for items already running.
            lock (m_lock)
            {
                m_suspended = true;
                while (m_busy > 0)
                    Monitor.Wait(m_lock);
            }
        }

        public void ResumeAll()
        {
            lock (m_lock)
            {
                m_suspended = false;
                Monitor.PulseAll(m_lock);
            }
        }

        public bool IsJobQueueEmpty()
        {
            lock (m_lock)
            {
                // Items waiting for a retry count as work, so the queue is not reported empty
                // between attempts.
                return m_queue.Count == 0 && m_busy == 0 && m_waitingRetries == 0;
            }
        }

        public void QueueUserWorkItem(IUserWorkItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            lock (m_lock)
            {
                m_queue.AddLast(item);
                // One waiting thread is enough for one item.
                Monitor.Pulse(m_lock);
            }
        }

        private void Run()
        {
            while (true)
            {
                IUserWorkItem item;
                lock (m_lock)
                {
                    // Stopping wins over both suspension and queued items.
                    while (!m_stopping && (m_suspended || m_queue.Count == 0))
                        Monitor.Wait(m_lock);
                    if (m_stopping)
                    {
                        m_running--;
                        Monitor.PulseAll(m_lock);
                        return;
                    }
                    item = m_queue.First.Value;
                    m_queue.RemoveFirst();
                    // Counted under the same lock as the dequeue, so SuspendAll never misses an
                    // item that has just started.
                    m_busy++;
                }
                try
                {
                    // Exceptions are caught so one failing item does not end the thread.
                    item.GetCallback()(item);
                }
                catch (Exception)
                {
                    // The work item logs its own failures.
                }
                // Read after the callback, from the state the item left.
                bool retry = !item.Complete && item.IsInRetryMode;
                lock (m_lock)
                {
                    m_busy--;
                    // Counted before busy is released, so IsJobQueueEmpty sees no gap between the
                    // run and its retry.
                    if (retry)
                        m_waitingRetries++;
                    // Wakes SuspendAll and StopAll, which wait on the counters.
                    Monitor.PulseAll(m_lock);
                }
                if (retry)
                    Requeue(item);
            }
        }

        /// <summary>
        /// One-shot timer: a period of -1 ms never repeats, and the callback disposes its own
        /// timer.
        /// </summary>
        private void Requeue(IUserWorkItem item)
        {
            Timer timer = null;
            timer = new Timer(delegate(object state)
            {
                lock (m_lock)
                {
                    m_waitingRetries--;
                    // A retry that comes due while stopping is dropped, but the waiting count
                    // still goes down.
                    if (!m_stopping)
                    {
                        m_queue.AddLast(item);
                        Monitor.Pulse(m_lock);
                    }
                }
                timer.Dispose();
            }, null, item.RetryTimeout, TimeSpan.FromMilliseconds(-1));
        }
    }
}
