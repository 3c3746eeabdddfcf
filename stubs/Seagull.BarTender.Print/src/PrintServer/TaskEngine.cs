// Stand-in for the label engine's print server SDK: one engine of a task manager. The stand-in
// runs each engine as a thread that takes tasks from the manager's queue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer.Tasks;

namespace Seagull.BarTender.PrintServer
{
    public class TaskEngine
    {
        private readonly TaskManager m_manager;
        private readonly EngineSettings m_settings;
        private readonly Window m_window = new Window();
        private Engine m_engine;
        private Thread m_thread;
        // Each start gets a new token; a thread runs only while its token is the current one.
        private volatile object m_runToken;
        private DateTime m_started;

        internal TaskEngine(TaskManager manager, EngineSettings settings)
        {
            m_manager = manager;
            m_settings = settings;
            ParentWindow = settings.ParentWindow;
            ResponsiveTimeout = TimeSpan.FromSeconds(30);
        }

        public VisibleWindows VisibleWindows { get; set; }
        public TimeSpan ResponsiveTimeout { get; set; }
        public IntPtr ParentWindow { get; set; }
        public bool TopMost { get; set; }

        public Window Window
        {
            get { return m_window; }
        }

        public bool IsAlive
        {
            get { return m_thread != null && m_thread.IsAlive && m_runToken != null; }
        }

        /// <summary>Stops the engine at once; a task it is running ends as aborted.</summary>
        public void Terminate()
        {
            m_runToken = null;
            m_manager.TaskQueue.Wake();
        }

        internal Engine Engine
        {
            get { return m_engine; }
        }

        internal void Start()
        {
            m_engine = new Engine(m_settings);
            m_runToken = new object();
            m_started = DateTime.UtcNow;
            m_thread = new Thread(Run);
            m_thread.IsBackground = true;
            m_thread.Name = "Label engine stand-in";
            m_thread.Start(m_runToken);
        }

        internal void Stop(int timeoutMs)
        {
            m_runToken = null;
            m_manager.TaskQueue.Wake();
            if (m_thread != null && m_thread != Thread.CurrentThread)
                m_thread.Join(Math.Max(0, timeoutMs));
        }

        internal bool IsCurrent(object runToken)
        {
            return runToken != null && runToken == m_runToken;
        }

        private void Run(object runToken)
        {
            while (IsCurrent(runToken))
            {
                Task task = m_manager.TaskQueue.Take(this, runToken);
                if (task == null)
                    continue;

                RestartSchedule schedule = m_manager.RestartSchedule;
                if (schedule.Type == RestartSchedule.RestartType.Interval && schedule.Duration > TimeSpan.Zero
                    && DateTime.UtcNow - m_started > schedule.Duration)
                {
                    // A scheduled restart gives the engine a fresh start with no open formats.
                    m_engine = new Engine(m_settings);
                    m_started = DateTime.UtcNow;
                }

                TaskStatus status = task.Run(this, runToken);
                if (status == TaskStatus.Failed && task.Exception != null
                    && m_manager.RestartSchedule.Type == RestartSchedule.RestartType.OnlyOnFailure)
                {
                    // An engine that failed with an exception starts again with no open formats.
                    m_engine = new Engine(m_settings);
                }
            }
        }
    }

    public class TaskEngineCollection : IEnumerable<TaskEngine>
    {
        private readonly List<TaskEngine> m_engines = new List<TaskEngine>();

        internal TaskEngineCollection()
        {
        }

        public int Count
        {
            get { lock (m_engines) return m_engines.Count; }
        }

        public int AliveCount
        {
            get { lock (m_engines) return m_engines.FindAll(e => e.IsAlive).Count; }
        }

        public TaskEngine this[int index]
        {
            get { lock (m_engines) return m_engines[index]; }
        }

        internal void Add(TaskEngine engine)
        {
            lock (m_engines) m_engines.Add(engine);
        }

        internal List<TaskEngine> RemoveAll()
        {
            lock (m_engines)
            {
                List<TaskEngine> all = new List<TaskEngine>(m_engines);
                m_engines.Clear();
                return all;
            }
        }

        public IEnumerator<TaskEngine> GetEnumerator()
        {
            lock (m_engines) return new List<TaskEngine>(m_engines).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
