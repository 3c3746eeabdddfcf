// Stand-in for the label engine's print server SDK: a pool of engines that run queued tasks.
using System;
using System.Collections.Generic;
using System.Globalization;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer.Tasks;

namespace Seagull.BarTender.PrintServer
{
    public class TaskManager : IDisposable
    {
        private readonly TaskEngineCollection m_engines = new TaskEngineCollection();
        private readonly RestartSchedule m_restartSchedule = new RestartSchedule();
        private readonly TaskQueue m_queue;
        private EngineSettings m_settings = new EngineSettings();

        public TaskManager()
        {
            m_queue = new TaskQueue(this);
        }

        public TaskEngineCollection TaskEngines
        {
            get { return m_engines; }
        }

        public TaskQueue TaskQueue
        {
            get { return m_queue; }
        }

        public RestartSchedule RestartSchedule
        {
            get { return m_restartSchedule; }
        }

        /// <summary>The version of the running engines; throws when none is running.</summary>
        public string EngineVersion
        {
            get
            {
                if (m_engines.AliveCount == 0)
                    throw new InvalidOperationException("No label engine is running.");
                return StandInSettings.EngineVersion;
            }
        }

        public void Start(int engineCount, EngineSettings settings)
        {
            if (engineCount < 1)
                throw new ArgumentOutOfRangeException("engineCount", "At least one engine is started.");
            m_settings = settings ?? new EngineSettings();
            for (int i = 0; i < engineCount; i++)
            {
                TaskEngine engine = new TaskEngine(this, m_settings);
                m_engines.Add(engine);
                engine.Start();
            }
        }

        /// <summary>Stops the engines; with abortTasks, the tasks still queued end as aborted.</summary>
        public void Stop(int timeoutMs, bool abortTasks)
        {
            if (abortTasks)
                m_queue.Clear();
            foreach (TaskEngine engine in m_engines.RemoveAll())
                engine.Stop(timeoutMs);
        }

        public void Restart(int timeoutMs, bool abortTasks)
        {
            int count = Math.Max(1, m_engines.Count);
            Stop(timeoutMs, abortTasks);
            Start(count, m_settings);
        }

        public void Resize(int engineCount, int timeoutMs, bool abortTasks)
        {
            Stop(timeoutMs, abortTasks);
            Start(engineCount, m_settings);
        }

        /// <summary>Stops the engines at once, without waiting for their tasks.</summary>
        public void Terminate()
        {
            m_queue.Clear();
            foreach (TaskEngine engine in m_engines.RemoveAll())
                engine.Terminate();
        }

        /// <summary>Aborts a task: a queued one is taken off the queue, a running one ends as aborted.</summary>
        public void AbortTask(Task task)
        {
            if (task == null)
                throw new ArgumentNullException("task");
            if (m_queue.Remove(task))
                task.AbortPending();
            else
                task.RequestAbort();
        }

        internal void RestartEngineOf(Task task)
        {
            TaskEngine engine = task.TaskEngine;
            if (engine == null)
                return;
            task.RequestAbort();
            engine.Stop(0);
            engine.Start();
        }

        public void Dispose()
        {
            Stop(1000, true);
        }

        /// <summary>True when the engine's version is at least the given "major.minor" version.</summary>
        internal bool IsVersionOrBetter(string version)
        {
            return CompareVersions(EngineVersion, version) >= 0;
        }

        private static int CompareVersions(string left, string right)
        {
            int[] a = ParseVersion(left);
            int[] b = ParseVersion(right);
            for (int i = 0; i < 3; i++)
            {
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            }
            return 0;
        }

        // "9.4 SR1" gives 9, 4, 1.
        private static int[] ParseVersion(string version)
        {
            int[] parts = new int[3];
            string[] words = (version ?? String.Empty).Trim().Split(' ');
            string[] numbers = words[0].Split('.');
            for (int i = 0; i < 2 && i < numbers.Length; i++)
                Int32.TryParse(numbers[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out parts[i]);
            if (words.Length > 1 && words[1].StartsWith("SR", StringComparison.OrdinalIgnoreCase))
                Int32.TryParse(words[1].Substring(2), NumberStyles.Integer, CultureInfo.InvariantCulture, out parts[2]);
            return parts;
        }
    }

    /// <summary>A task manager for programs that need a licence for the engine. The engine's own
    /// licence is not the project's to check: the stand-in starts its engines as the plain task
    /// manager does (the project's own licence and edition checks stay with its callers).</summary>
    public class LicensedTaskManager
    {
        private readonly TaskManager m_taskManager = new TaskManager();

        public LicensedTaskManager()
        {
        }

        public TaskManager TaskManager
        {
            get { return m_taskManager; }
        }

        public void Start(int engineCount, EngineSettings settings)
        {
            m_taskManager.Start(engineCount, settings);
        }

        public bool IsVersionOrBetter(string version)
        {
            return m_taskManager.IsVersionOrBetter(version);
        }
    }
}
