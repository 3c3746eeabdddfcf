using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Record for DsScheduledTasks, the schedule and last result of a maintenance task.
    /// </summary>
    public class DsScheduledTasksEntity : BaseDataEntity
    {
        /// <summary>
        /// Key column; the lookup and save methods overwrite it with their result.
        /// </summary>
        DbField<Int32> m_taskID = new DbField<Int32>("TaskID", int.MinValue, 1);
        DbField<String> m_name = new DbField<String>("Name");
        DbField<Int32> m_planID = new DbField<Int32>("PlanID");
        /// <summary>
        /// ScheduledDayOfWeek and Recurrence are plain Int32 values passed through unchanged.
        /// </summary>
        DbField<Int32> m_scheduledDayOfWeek = new DbField<Int32>("ScheduledDayOfWeek");
        DbField<Int32> m_recurrence = new DbField<Int32>("Recurrence");
        /// <summary>
        /// These four are DateTime columns, unlike the Int64 time columns of the other entities
        /// here.
        /// </summary>
        DbField<DateTime> m_scheduledTimeOfDay = new DbField<DateTime>("ScheduledTimeOfDay");
        DbField<DateTime> m_nextScheduledTime = new DbField<DateTime>("NextScheduledTime");
        DbField<DateTime> m_lastAttemptedTime = new DbField<DateTime>("LastAttemptedTime");
        DbBit m_lastAttemptPassed = new DbBit("LastAttemptPassed");
        DbField<DateTime> m_lastSuccessfulTime = new DbField<DateTime>("LastSuccessfulTime");
        DbField<String> m_errorMessage = new DbField<String>("ErrorMessage");

        public DsScheduledTasksEntity()
            : base("DsScheduledTasks")
        {
            // All eleven fields in declaration order. The initializers have already run, so none
            // is null.
            m_dbFields = new IDbField[] { m_taskID, m_name, m_planID, m_scheduledDayOfWeek, m_recurrence, m_scheduledTimeOfDay, m_nextScheduledTime, m_lastAttemptedTime, m_lastAttemptPassed, m_lastSuccessfulTime, m_errorMessage };
        }

        // Properties
        //
        public Int32 TaskID { get { return m_taskID.Val; } set { m_taskID.Val = value; } }
        public String Name { get { return m_name.Val; } set { m_name.Val = value; } }
        public Int32 PlanID { get { return m_planID.Val; } set { m_planID.Val = value; } }
        public Int32 ScheduledDayOfWeek { get { return m_scheduledDayOfWeek.Val; } set { m_scheduledDayOfWeek.Val = value; } }
        public Int32 Recurrence { get { return m_recurrence.Val; } set { m_recurrence.Val = value; } }
        public DateTime ScheduledTimeOfDay { get { return m_scheduledTimeOfDay.Val; } set { m_scheduledTimeOfDay.Val = value; } }
        public DateTime NextScheduledTime { get { return m_nextScheduledTime.Val; } set { m_nextScheduledTime.Val = value; } }
        public DateTime LastAttemptedTime { get { return m_lastAttemptedTime.Val; } set { m_lastAttemptedTime.Val = value; } }
        public Boolean LastAttemptPassed { get { return m_lastAttemptPassed.Val; } set { m_lastAttemptPassed.Val = value; } }
        public DateTime LastSuccessfulTime { get { return m_lastSuccessfulTime.Val; } set { m_lastSuccessfulTime.Val = value; } }
        public String ErrorMessage { get { return m_errorMessage.Val; } set { m_errorMessage.Val = value; } }

        // Methods: LookupKey, Save, SaveUnique, SaveEntity, SaveEntityUnique
        //
        public Int32 LookupKey(bool bTransactional, bool bUseLock)
        {
            // The key from FindKey replaces TaskID and is returned.
            return m_taskID.Val = FindKey(bTransactional, bUseLock, false);
        }

        public Int32 Save()
        {
            return m_taskID.Val = Insert(true);
        }

        public Int32 SaveUnique(out bool bExisted)
        {
            // DbFlags.Selected picks the fields to match; bExisted says whether the task row
            // already existed.
            return m_taskID.Val = InsertIfNotFound(true, DbFlags.Selected, out bExisted);
        }

        public override void SaveEntity()
        {
            // The inserted key is kept only in TaskID; nothing is returned.
            m_taskID.Val = Insert(true);
        }

        public override void SaveEntityUnique(int keyFlag, out bool bExisted)
        {
            // Uses the caller's key flag instead of DbFlags.Selected.
            m_taskID.Val = InsertIfNotFound(true, keyFlag, out bExisted);
        }
    }
}
