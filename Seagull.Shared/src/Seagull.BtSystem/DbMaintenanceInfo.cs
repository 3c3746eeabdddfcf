// What is known about one maintenance plan (its schedule, its last run, its state); passed by value to remote clients.
using System;

namespace Seagull.BtSystem
{
    /// <summary>
    /// [Serializable] copies every field, private ones included, into the value a remote client
    /// receives.
    /// </summary>
    [Serializable]
    public class DbMaintenanceInfo
    {
        /// <summary>
        /// Markers for "never set": int.MinValue for the ID and DateTime.MinValue for times. Test
        /// them with IsUninitializedId and IsUninitialized.
        /// </summary>
        public const int UninitializedId = int.MinValue;
        public static readonly DateTime UninitializedTime = DateTime.MinValue;

        private string m_name = string.Empty;
        private int m_id = UninitializedId;
        private EMaintenanceTypes m_planType = EMaintenanceTypes.BackupAndRecycle;
        private EPlanRunStatus m_runStatus = EPlanRunStatus.Idle;
        private DateTime m_completeTime = UninitializedTime;
        private EMaintenancePeriods m_recurrence = EMaintenancePeriods.Weeks;
        private DayOfWeek m_weekday = DayOfWeek.Sunday;
        private DateTime m_scheduledTime = UninitializedTime;
        private DateTime m_nextRunTime = UninitializedTime;
        private DateTime m_lastAttemptTime = UninitializedTime;
        private DateTime m_lastRunTime = UninitializedTime;
        private bool m_passed;
        private string m_errorMessage = string.Empty;
        private string m_dbName = string.Empty;
        private string m_dbSource = string.Empty;
        private string m_displayFriendlyDbSource = string.Empty;
        private string m_file = string.Empty;
        private bool m_fileNameSerialized = true;
        private string m_categories = string.Empty;
        /// <summary>
        /// 15 days, matching the default task's OlderThan and OlderThanUnits.
        /// </summary>
        private int m_staleCount = 15;
        private EMaintenancePeriods m_staleUnits = EMaintenancePeriods.Days;

        public static bool IsUninitialized(DateTime time) { return time == UninitializedTime; }
        public static bool IsUninitializedId(int id) { return id == UninitializedId; }

        /// <summary>True while a plan waits for or holds the maintenance worker.</summary>
        public static bool IsInProcess(EPlanRunStatus status)
        {
            // Any other status, Idle included, counts as not in process.
            return status == EPlanRunStatus.ReadyToRun || status == EPlanRunStatus.Queued || status == EPlanRunStatus.Running;
        }

        public string Name { get { return m_name; } set { m_name = value; } }
        public int ID { get { return m_id; } set { m_id = value; } }
        public EMaintenanceTypes PlanType { get { return m_planType; } set { m_planType = value; } }
        public EPlanRunStatus RunStatus { get { return m_runStatus; } set { m_runStatus = value; } }
        public DateTime CompleteTime { get { return m_completeTime; } set { m_completeTime = value; } }
        public EMaintenancePeriods Recurrence { get { return m_recurrence; } set { m_recurrence = value; } }
        public DayOfWeek Weekday { get { return m_weekday; } set { m_weekday = value; } }
        public DateTime ScheduledTime { get { return m_scheduledTime; } set { m_scheduledTime = value; } }
        public DateTime NextRunTime { get { return m_nextRunTime; } set { m_nextRunTime = value; } }
        public DateTime LastAttemptTime { get { return m_lastAttemptTime; } set { m_lastAttemptTime = value; } }
        public DateTime LastRunTime { get { return m_lastRunTime; } set { m_lastRunTime = value; } }
        public bool Passed { get { return m_passed; } set { m_passed = value; } }
        public string ErrorMessage { get { return m_errorMessage; } set { m_errorMessage = value; } }
        public string DbName { get { return m_dbName; } set { m_dbName = value; } }
        public string DbSource { get { return m_dbSource; } set { m_dbSource = value; } }
        public string DisplayFriendlyDbSource { get { return m_displayFriendlyDbSource; } set { m_displayFriendlyDbSource = value; } }
        public string File { get { return m_file; } set { m_file = value; } }
        public bool FileNameSerialized { get { return m_fileNameSerialized; } set { m_fileNameSerialized = value; } }
        public string Categories { get { return m_categories; } set { m_categories = value; } }
        public int StaleCount { get { return m_staleCount; } set { m_staleCount = value; } }
        public EMaintenancePeriods StaleUnits { get { return m_staleUnits; } set { m_staleUnits = value; } }

        /// <summary>Copies every value of another plan's information.</summary>
        public void CopyVitals(DbMaintenanceInfo rhs)
        {
            // Null or the object itself is a no-op. String fields end up shared, not duplicated.
            if (rhs == null || ReferenceEquals(rhs, this))
                return;
            // Every field is copied, ID and run status included. A field added to the class must
            // be added here too, or copies keep their own old value.
            m_name = rhs.m_name;
            m_id = rhs.m_id;
            m_planType = rhs.m_planType;
            m_runStatus = rhs.m_runStatus;
            m_completeTime = rhs.m_completeTime;
            m_recurrence = rhs.m_recurrence;
            m_weekday = rhs.m_weekday;
            m_scheduledTime = rhs.m_scheduledTime;
            m_nextRunTime = rhs.m_nextRunTime;
            m_lastAttemptTime = rhs.m_lastAttemptTime;
            m_lastRunTime = rhs.m_lastRunTime;
            m_passed = rhs.m_passed;
            m_errorMessage = rhs.m_errorMessage;
            m_dbName = rhs.m_dbName;
            m_dbSource = rhs.m_dbSource;
            m_displayFriendlyDbSource = rhs.m_displayFriendlyDbSource;
            m_file = rhs.m_file;
            m_fileNameSerialized = rhs.m_fileNameSerialized;
            m_categories = rhs.m_categories;
            m_staleCount = rhs.m_staleCount;
            m_staleUnits = rhs.m_staleUnits;
        }

        /// <summary>Takes the schedule, the actions, the record age and the backup file of a configured task.</summary>
        public void LoadFromTask(DataServiceMaintenanceTasksTask task)
        {
            // A null task changes nothing. ID, run status and run history are never touched here,
            // so a loaded plan keeps its identity and state.
            if (task == null)
                return;
            // An empty task name keeps the current name. Likewise a null BackupFile keeps the
            // current file, while an empty one clears it.
            if (!string.IsNullOrEmpty(task.Name))
                m_name = task.Name;
            bool backup = task.HasAction(DataServiceMaintenanceTasksTask.ActionBackup);
            bool purge = task.HasAction(DataServiceMaintenanceTasksTask.ActionPurge);
            // Both actions give BackupAndRecycle, Backup alone BackupThenRecycle, and Purge alone
            // OnlyPurge. A task with neither leaves the current plan type as it was.
            if (backup && purge)
                m_planType = EMaintenanceTypes.BackupAndRecycle;
            else if (backup)
                m_planType = EMaintenanceTypes.BackupThenRecycle;
            else if (purge)
                m_planType = EMaintenanceTypes.OnlyPurge;
            m_recurrence = task.Recurrence;
            m_weekday = task.DayOfWeek;
            m_scheduledTime = task.Time;
            // The task carries no next run time: it is unset, to be computed from the new schedule.
            m_nextRunTime = UninitializedTime;
            m_staleCount = task.OlderThan;
            m_staleUnits = task.OlderThanUnits;
            if (task.BackupFile != null)
                m_file = task.BackupFile;
            m_fileNameSerialized = task.SerializeFiles;
        }
    }
}
