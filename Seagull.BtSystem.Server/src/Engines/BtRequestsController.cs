using System;
using System.Collections.Generic;
using System.Threading;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Keeps the requests that are running and raises IdleTimeout when none has run for the
    /// timeout (in milliseconds); each Add, Remove or ResetTimer starts the wait again.
    /// </summary>
    public class BtRequestsController<T>
    {
        private readonly Dictionary<Guid, T> m_requests = new Dictionary<Guid, T>();
        private readonly int m_timeout;
        private readonly Timer m_timer;

        public event EventHandler IdleTimeout;

        public BtRequestsController(int timeout)
        {
            m_timeout = timeout;
            // Created stopped; it runs one shot at a time and never repeats by itself.
            m_timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// A running request holds the idle timer off.
        /// </summary>
        public void Add(Guid guid, T item)
        {
            lock (m_requests)
            {
                m_requests[guid] = item;
                m_timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void Remove(Guid guid)
        {
            lock (m_requests)
            {
                m_requests.Remove(guid);
                // The wait starts again only once no request is left.
                StartWait();
            }
        }

        public void Clear()
        {
            lock (m_requests)
            {
                m_requests.Clear();
                m_timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void ResetTimer()
        {
            lock (m_requests)
            {
                StartWait();
            }
        }

        private void StartWait()
        {
            // A timeout of zero or less turns the idle event off.
            if (m_requests.Count == 0 && m_timeout > 0)
                m_timer.Change(m_timeout, Timeout.Infinite);
        }

        private void OnTimer(object state)
        {
            lock (m_requests)
            {
                // Checked again under the lock, since a request may have been added after the
                // timer fired.
                if (m_requests.Count > 0)
                    return;
            }
            // Raised outside the lock so a slow handler does not hold up Add and Remove.
            EventHandler handler = IdleTimeout;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
