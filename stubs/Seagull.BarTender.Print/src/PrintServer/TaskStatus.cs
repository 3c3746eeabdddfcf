// Stand-in for the label engine's print server SDK: the state of a queued task.
using System;
using Seagull.BarTender.PrintServer.Tasks;

namespace Seagull.BarTender.PrintServer
{
    public enum TaskStatus
    {
        Pending = 0,
        Running = 1,
        Aborted = 2,
        /// <summary>The task ran to its end without failure.</summary>
        Succeeded = 3,
        /// <summary>The same state as Succeeded, under the name some callers use.</summary>
        Completed = 3,
        Failed = 4,
        /// <summary>The caller stopped waiting before the task ended.</summary>
        Timeout = 5
    }

    public class TaskEventArgs : EventArgs
    {
        internal TaskEventArgs(Task task, TaskEngine taskEngine)
        {
            Task = task;
            TaskEngine = taskEngine;
        }

        public Task Task { get; private set; }
        /// <summary>The engine that ran the task, or null when it never ran.</summary>
        public TaskEngine TaskEngine { get; private set; }
    }

    /// <summary>When the task manager restarts its engines.</summary>
    public class RestartSchedule
    {
        public enum RestartType
        {
            Never,
            OnlyOnFailure,
            Interval
        }

        public RestartSchedule()
        {
            Type = RestartType.OnlyOnFailure;
        }

        public RestartType Type { get; set; }
        /// <summary>The time between restarts, for RestartType.Interval.</summary>
        public TimeSpan Duration { get; set; }
    }
}
