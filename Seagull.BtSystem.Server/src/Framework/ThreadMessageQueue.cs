// A queue between threads: Send adds a message and signals MessageAvailable; Receive takes the oldest or returns null.
using System.Collections.Generic;
using System.Threading;

namespace Seagull.Framework.Threading
{
    public class ThreadMessageQueue<T> where T : class
    {
        private readonly Queue<T> m_queue = new Queue<T>();
        private readonly AutoResetEvent m_messageAvailable = new AutoResetEvent(false);

        public WaitHandle MessageAvailable { get { return m_messageAvailable; } }

        public void Send(T message)
        {
            lock (m_queue)
            {
                m_queue.Enqueue(message);
            }
            // Set outside the lock; several Sends before one wait fold into a single signal.
            m_messageAvailable.Set();
        }

        public T Receive()
        {
            lock (m_queue)
            {
                if (m_queue.Count == 0)
                    return null;
                T message = m_queue.Dequeue();
                // Signals again when messages remain, since the AutoResetEvent woke only one
                // waiter. Receivers should still loop until null.
                if (m_queue.Count > 0)
                    m_messageAvailable.Set();
                return message;
            }
        }

        /// <summary>
        /// The event is not reset, so a waiter may wake and find nothing.
        /// </summary>
        public void Clear()
        {
            lock (m_queue)
            {
                m_queue.Clear();
            }
        }
    }
}
