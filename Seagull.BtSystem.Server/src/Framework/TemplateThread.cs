// A background thread that runs an IThreadWorker: it waits for SyncroTimeout or for one of its wait handles,
// then calls the worker's Execute, until Execute returns false or Stop is called.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Seagull.Framework.Threading
{
    public class TemplateThread
    {
        private Thread m_thread;
        private string m_name = "TemplateThread";
        private IThreadWorker m_worker;
        private TimeSpan m_syncroTimeout = TimeSpan.FromSeconds(1);
        private readonly ManualResetEvent m_shutdownEvent = new ManualResetEvent(false);
        private readonly ManualResetEvent m_exitedEvent = new ManualResetEvent(true);
        private readonly List<WaitHandle> m_waitHandles = new List<WaitHandle>();
        private WaitHandle m_triggeredHandle;

        public string Name { get { return m_name; } set { m_name = value; } }
        public IThreadWorker Worker { get { return m_worker; } set { m_worker = value; } }
        /// <summary>How long the thread waits between two Execute calls when no handle is signalled.</summary>
        public TimeSpan SyncroTimeout { get { return m_syncroTimeout; } set { m_syncroTimeout = value; } }
        /// <summary>The handle that woke the thread for this Execute; null after a timeout.</summary>
        public WaitHandle TriggeredHandle { get { return m_triggeredHandle; } }
        public bool IsAlive { get { return m_thread != null && m_thread.IsAlive; } }

        /// <summary>Adds a handle whose signal wakes the thread; a manual-reset handle is reset here when resetOnTrigger is set.</summary>
        public void AddWaitHandle(WaitHandle handle, bool resetOnTrigger)
        {
            lock (m_waitHandles)
            {
                if (handle != null && !m_waitHandles.Contains(handle))
                    m_waitHandles.Add(handle);
            }
        }

        public bool ShutdownSignaled()
        {
            return m_shutdownEvent.WaitOne(0);
        }

        public bool Start()
        {
            if (m_worker == null || IsAlive)
                return false;
            m_shutdownEvent.Reset();
            m_exitedEvent.Reset();
            m_thread = new Thread(Run);
            m_thread.Name = m_name;
            m_thread.IsBackground = true;
            m_thread.Start();
            return true;
        }

        /// <summary>Signals the thread to end and waits for it; false when it did not end in time.</summary>
        public bool Stop(TimeSpan timeout)
        {
            m_shutdownEvent.Set();
            Thread thread = m_thread;
            if (thread == null || thread == Thread.CurrentThread)
                return true;
            return m_exitedEvent.WaitOne(timeout);
        }

        private void Run()
        {
            IThreadWorker worker = m_worker;
            try
            {
                if (!worker.Initialize(this))
                    return;
                while (!ShutdownSignaled())
                {
                    WaitHandle[] handles;
                    lock (m_waitHandles)
                    {
                        handles = new WaitHandle[m_waitHandles.Count + 1];
                        handles[0] = m_shutdownEvent;
                        m_waitHandles.CopyTo(handles, 1);
                    }
                    int index = WaitHandle.WaitAny(handles, m_syncroTimeout);
                    if (index == 0)
                        break;
                    m_triggeredHandle = index == WaitHandle.WaitTimeout ? null : handles[index];
                    bool goOn;
                    try
                    {
                        goOn = worker.Execute(this);
                    }
                    catch (Exception ex)
                    {
                        worker.OnException(ex);
                        goOn = true;
                    }
                    if (!goOn)
                    {
                        if (worker.NeedsReset && !ShutdownSignaled())
                        {
                            if (worker.Reset(this))
                                continue;
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                worker.OnException(ex);
            }
            finally
            {
                try
                {
                    worker.Shutdown(this);
                }
                catch (Exception ex)
                {
                    worker.OnException(ex);
                }
                m_exitedEvent.Set();
            }
        }
    }
}
