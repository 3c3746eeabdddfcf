using System;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer;

namespace BatchMaker
{
    /// <summary>
    /// The one label engine the program uses, for thumbnails and for running batches. It is started
    /// on a background thread when the form opens; callers that need it wait for that start.
    /// </summary>
    internal static class TaskManagerSingleton
    {
        private static readonly object m_lock = new object();
        private static TaskManager m_taskManager;
        private static IntPtr m_parentWindow = IntPtr.Zero;
        private static string m_startError;

        /// <summary>The window that owns the engine's dialogs.</summary>
        public static IntPtr ParentWindow
        {
            get { return m_parentWindow; }
            set
            {
                m_parentWindow = value;
                lock (m_lock)
                {
                    if (m_taskManager != null)
                        m_taskManager.TaskEngines[0].ParentWindow = value;
                }
            }
        }

        /// <summary>Why the engine could not be started, or null.</summary>
        public static string StartError
        {
            get { return m_startError; }
        }

        /// <summary>Starts the engine, unless it runs already; a failure is kept in StartError.</summary>
        public static void Initialize()
        {
            lock (m_lock)
            {
                if (m_taskManager != null && m_taskManager.TaskEngines[0].IsAlive)
                    return;

                DeleteInstance();
                TaskManager manager = new TaskManager();
                try
                {
                    EngineSettings settings = new EngineSettings();
                    settings.ParentWindow = m_parentWindow;

                    manager.RestartSchedule.Type = RestartSchedule.RestartType.Never;
                    manager.Start(1, settings);
                    manager.TaskEngines[0].VisibleWindows = VisibleWindows.InteractiveDialogs;
                    manager.TaskEngines[0].ParentWindow = m_parentWindow;

                    m_taskManager = manager;
                    m_startError = null;
                }
                catch (Exception ex)
                {
                    manager.Dispose();
                    m_startError = ex.Message;
                }
            }
        }

        /// <summary>The running engine's task manager, started if needed; null if it can't start.</summary>
        public static TaskManager GetInstance()
        {
            Initialize();
            lock (m_lock)
            {
                return m_taskManager;
            }
        }

        /// <summary>Stops the engine.</summary>
        public static void DeleteInstance()
        {
            lock (m_lock)
            {
                try
                {
                    if (m_taskManager != null)
                    {
                        m_taskManager.Terminate();
                        m_taskManager.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                m_taskManager = null;
            }
        }
    }
}
