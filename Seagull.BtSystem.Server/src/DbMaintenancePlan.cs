// DbMaintenancePlan.cs implementation of the CDbMaintenancePlan class.
using System;

using Seagull.BtSystem.Support;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.DataAccess.SqlClient;

namespace Seagull.BtSystem.Server
{
    ///////////////////////////////////////////////////////////////////////////////
    internal class DbMaintenancePlan
    {
        //Constructors
        public DbMaintenancePlan()
        {
            //Initialize last attempt time to the maximum date value
            System.DateTime dtEpoch = System.DateTime.MaxValue;
            // DateTime.MaxValue carries a fraction of a second, and rebuilding it from year
            // through second drops that fraction, so the start value is the maximum truncated to
            // whole seconds. It is set through LastAttemptTime, which locks m_planInfo; field
            // initializers have already run, so m_planInfo exists here.
            LastAttemptTime = new System.DateTime(dtEpoch.Year, dtEpoch.Month, dtEpoch.Day, dtEpoch.Hour, dtEpoch.Minute, dtEpoch.Second);
        }
        //CTOR
        public DbMaintenancePlan(Seagull.BtSystem.DataServiceMaintenanceTasksTask task, int timeout, bool readFromTask)
            : this()
        {
            //Gets empty members from the database
            UpdatePlan(task, timeout, readFromTask);
        }

        //CopyCTOR
        public DbMaintenancePlan(DbMaintenancePlan rhs)
        {
            // This constructor does not chain to the parameterless one, so LastAttemptTime comes
            // only from rhs. CopyVitals is virtual, so a derived override runs here, before the
            // derived constructor body.
            CopyVitals(rhs);            
        }

        //Methods
        public void SelectCategory(EMaintenanceCategoryBits which, bool bOnOff)
        {
            // The enum value is used as the bit index, the same index GetCategoryNames tests.
            // Changing the selection does not rebuild the Categories string; only UpdatePlan does
            // that.
            m_categories.Toggle((int)which, bOnOff);
        }
        public void ClearCategories()
        {
            m_categories.Clear();
        }
        /// <summary>
        /// Reads back only the status fields (pass flag, last successful time, error text) from the
        /// task row, so a plan sees runs made by other machines; schedule and plan settings stay as
        /// they are. Any exception, including a failed connection, is swallowed and leaves whatever
        /// was already assigned.
        /// </summary>
        public void RefreshStatusFromDb(int timeout)
        {
            DsScheduledTasksEntity dsTask = null;
            try
            {
                using (EntityConnection c = EntityFactory.CreateConnection(true, timeout))
                {
                    //Load Scheduled Task
                    dsTask = EntityFactory.CreateEntity<DsScheduledTasksEntity>(c);
                    // LoadScheduledTask caches m_taskID as a side effect when it finds the row by
                    // name; when no row exists nothing is assigned.
                    if (LoadScheduledTask(dsTask))
                    {
                        //In a Cluster environment, other machines may have run this task
                        //Fill in the task's status fields in the info structure too.
                        m_planInfo.Passed = dsTask.LastAttemptPassed;
                        m_planInfo.LastRunTime = dsTask.LastSuccessfulTime;
                        if ((object)dsTask.ErrorMessage == DBNull.Value)
                        {
                            m_planInfo.ErrorMessage = string.Empty;
                        }
                        else
                        {
                            m_planInfo.ErrorMessage = dsTask.ErrorMessage;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes the in-memory LastAttemptTime to the task row, so callers set LastAttemptTime
        /// first. No row is created when the task is missing, and failures are swallowed.
        /// </summary>
        public void UpdateLastAttemptTime()
        {
            DsScheduledTasksEntity dsTask = null;
            try
            {
                using (EntityConnection c = EntityFactory.CreateConnection(true))
                {
                    //Find existing Scheduled Task
                    dsTask = EntityFactory.CreateEntity<DsScheduledTasksEntity>(c);
                    if (LoadScheduledTask(dsTask))
                    {
                        dsTask.LastAttemptedTime = LastAttemptTime;
                        dsTask.Update(false, true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Persists m_planInfo.NextRunTime, the value CalculateNextRunTime works on; like the other
        /// update methods it only changes an existing row.
        /// </summary>
        public void UpdateNextRunTime()
        {
            DsScheduledTasksEntity dsTask = null;
            try
            {
                using (EntityConnection c = EntityFactory.CreateConnection(true))
                {
                    //Find existing Scheduled Task
                    dsTask = EntityFactory.CreateEntity<DsScheduledTasksEntity>(c);
                    if (LoadScheduledTask(dsTask))
                    {
                        dsTask.NextScheduledTime = m_planInfo.NextRunTime;
                        dsTask.Update(false, true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Records the outcome of a run. The pass flag and error text are written in both cases,
        /// but LastSuccessfulTime moves to the current time only when bSuccess is true.
        /// ErrorMessage is taken from this object, so callers set or clear it first. The in-memory
        /// LastRunTime is not changed here; RefreshStatusFromDb reads it back.
        /// </summary>
        public void UpdateLastSuccessValues(bool bSuccess)
        {
            DsScheduledTasksEntity dsTask = null;
            try
            {
                using (EntityConnection c = EntityFactory.CreateConnection(true))
                {
                    //Find existing Scheduled Task
                    dsTask = EntityFactory.CreateEntity<DsScheduledTasksEntity>(c);
                    if (LoadScheduledTask(dsTask))
                    {
                        dsTask.LastAttemptPassed = bSuccess;
                        if (bSuccess)
                        {
                            // Stored in the same RemoteMaintenanceCalc time frame that IsTimeToRun
                            // compares against.
                            dsTask.LastSuccessfulTime = RemoteMaintenanceCalc.Instance.ToRemoteUTC(System.DateTime.UtcNow);
                        }

                        dsTask.ErrorMessage = ErrorMessage;
                        dsTask.Update(false, true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns true once the task row is found and copied, even when there is no plan row.
        /// Returns false when the task is missing or any step throws.
        /// </summary>
        public bool LoadFromDb(int timeout)
        {
            //Load the Task first so that we can grab
            //the PlanID as well.
            bool bRet = false;
            DsScheduledTasksEntity dsTask = null;
            DsMaintenancePlansEntity dsPlan = null;
            try
            {
                using (EntityConnection c = EntityFactory.CreateConnection(true, timeout))
                {
                    dsTask = EntityFactory.CreateEntity<DsScheduledTasksEntity>(c);

                    bool bFetchedTask = LoadScheduledTask(dsTask);
                    if (!bFetchedTask)
                    {
                        return bRet;
                    }
                    // Int32.MinValue is the value treated as "no plan id", the same marker
                    // m_taskID uses. In that case dsPlan stays null and CopyFromDbPlan copies only
                    // the task fields.
                    if (dsTask.PlanID != System.Int32.MinValue)
                    {
                        dsPlan = EntityFactory.CreateEntity<DsMaintenancePlansEntity>(c);
                        dsPlan.PlanID = dsTask.PlanID;
                        dsPlan.Find(false, false, ETableLockType.None);
                    }
                }

                // The copy runs after the connection is disposed and reads the values already
                // fetched into the entities.
                CopyFromDbPlan(dsTask, dsPlan);
                bRet = true;
            }
            catch (Exception)
            {
            }
            return bRet;
        }

        //Attributes
        public string Name
        {
            // Each property locks m_planInfo, the shared state object, so other threads see whole
            // assignments. The lock is reentrant, so these properties also work inside code that
            // already holds it, as CopyToDbPlan does.
            get { lock (m_planInfo) { return m_planInfo.Name; } }
            set { lock (m_planInfo) { m_planInfo.Name = value; } }
        }
        public int ID
        {
            get { lock (m_planInfo) { return m_planInfo.ID; } }
            set { lock (m_planInfo) { m_planInfo.ID = value; } }
        }
        public EMaintenanceTypes PlanType
        {
            get { lock (m_planInfo) { return m_planInfo.PlanType; } }
            // Setting the type also resets Name from it, in a second lock. Name is part of the
            // task lookup key for OnlyPurgeHistory plans, so while m_taskID is unknown, changing
            // the type can change which row LoadScheduledTask finds.
            set
            {
                lock (m_planInfo) { m_planInfo.PlanType = value; }

                Name = Utils.NameFromPlanType(value);
            }
        }
        public EPlanRunStatus RunStatus
        {
            get { lock (m_planInfo) { return m_planInfo.RunStatus; } }
            set { lock (m_planInfo) { m_planInfo.RunStatus = value; } }
        }
        public System.DateTime CompleteTime
        {
            get { lock (m_planInfo) { return m_planInfo.CompleteTime; } }
            set { lock (m_planInfo) { m_planInfo.CompleteTime = value; } }
        }
        public EMaintenancePeriods Recurrence
        {
            get { lock (m_planInfo) { return m_planInfo.Recurrence; } }
            set { lock (m_planInfo) { m_planInfo.Recurrence = value; } }
        }
        public System.DayOfWeek WeekDay
        {
            get { lock (m_planInfo) { return m_planInfo.Weekday; } }
            set { lock (m_planInfo) { m_planInfo.Weekday = value; } }
        }
        public System.DateTime ScheduledTime
        {
            get { lock (m_planInfo) { return m_planInfo.ScheduledTime; } }
            set { lock (m_planInfo) { m_planInfo.ScheduledTime = value; } }
        }
        public System.DateTime NextRunTime
        {
            get { lock (m_planInfo) { return m_planInfo.NextRunTime; } }
            set { lock (m_planInfo) { m_planInfo.NextRunTime = value; } }
        }
        public System.DateTime LastAttemptTime
        {
            get { lock (m_planInfo) { return m_planInfo.LastAttemptTime; } }
            set { lock (m_planInfo) { m_planInfo.LastAttemptTime = value; } }
        }
        /// <summary>
        /// There is no setter; the value is filled only from the database, by CopyFromDbPlan and
        /// RefreshStatusFromDb.
        /// </summary>
        public System.DateTime LastRunTime
        {
            get { lock (m_planInfo) { return m_planInfo.LastRunTime; } }
        }
        public bool Passed
        {
            get { lock (m_planInfo) { return m_planInfo.Passed; } }
            set { lock (m_planInfo) { m_planInfo.Passed = value; } }
        }
        public string ErrorMessage
        {
            get { lock (m_planInfo) { return m_planInfo.ErrorMessage; } }
            set { lock (m_planInfo) { m_planInfo.ErrorMessage = value; } }
        }
        public string DbName
        {
            get { lock (m_planInfo) { return m_planInfo.DbName; } }
        }
        public string DbSource
        {
            get { lock (m_planInfo) { return m_planInfo.DbSource; } }
        }
        /// <summary>
        /// FileLocation and BackupDevice both read the same m_planInfo.File field.
        /// </summary>
        public string FileLocation
        {
            get { lock (m_planInfo) { return m_planInfo.File; } }            
        }        
        public bool FilesSerialized
        {
            get { lock (m_planInfo) { return m_planInfo.FileNameSerialized; } }
            set { lock (m_planInfo) { m_planInfo.FileNameSerialized = value; } }
        }
        /// <summary>
        /// BackupThenRecycle is stored with DoBackup set and DoPurge cleared; see CopyToDbPlan.
        /// </summary>
        public bool IsBackup
        {
            get { lock (m_planInfo) { return m_planInfo.PlanType == EMaintenanceTypes.BackupThenRecycle; } }
        }
        /// <summary>
        /// Both purge types count here. Only OnlyPurge can come back from the database, because
        /// CopyFromDbPlan never produces OnlyPurgeHistory.
        /// </summary>
        public bool IsPurge
        {
            get { lock (m_planInfo) { return (m_planInfo.PlanType == EMaintenanceTypes.OnlyPurgeHistory || m_planInfo.PlanType == EMaintenanceTypes.OnlyPurge); } }
        }
        public bool IsBackupAndDelete
        {
            get { lock (m_planInfo) { return m_planInfo.PlanType == EMaintenanceTypes.BackupAndRecycle; } }
        }
        public string Categories
        {
            get { lock (m_planInfo) { return m_planInfo.Categories; } }
        }
        public int StaleCount
        {
            get { lock (m_planInfo) { return m_planInfo.StaleCount; } }
            set { lock (m_planInfo) { m_planInfo.StaleCount = value; } }
        }
        public EMaintenancePeriods StaleUnits
        {
            get { lock (m_planInfo) { return m_planInfo.StaleUnits; } }
            set { lock (m_planInfo) { m_planInfo.StaleUnits = value; } }
        }
        public string BackupDevice
        {
            get { lock (m_planInfo) { return m_planInfo.File; } }
            set { lock (m_planInfo) { m_planInfo.File = value; } }
        }
        /// <summary>
        /// An uninitialized NextRunTime means the plan is never due. Otherwise the current UTC time
        /// is converted by RemoteMaintenanceCalc and compared with NextRunTime. For example,
        /// NextRunTime 02:00:00 and a converted now of 02:00:05 gives Compare 1, so true; at
        /// exactly 02:00:00 Compare is 0, which is still true.
        /// </summary>
        public bool IsTimeToRun
        {
            get
            {
                lock (m_planInfo)
                {
                    if (DbMaintenanceInfo.IsUninitialized(m_planInfo.NextRunTime) == true)
                    {
                        return false;
                    }

                    return (System.DateTime.Compare(RemoteMaintenanceCalc.Instance.ToRemoteUTC(System.DateTime.UtcNow), m_planInfo.NextRunTime) >= 0);
                }
            }            
        }
        /// <summary>
        /// Set by UpdatePlan during construction from a task. The copy constructor does not copy
        /// it, so a copy reports false.
        /// </summary>
        public bool LoadedFromDb
        {
            get { return m_bDbLoaded; }
        }
        /// <summary>
        /// These four settings live only in this object: they are not taken under the lock, and no
        /// database method here reads or writes them.
        /// </summary>
        public string ConnectionString
        {
            get { return m_sConnectionStr; }
            set { m_sConnectionStr = value; }
        }
        public bool UseTape
        {
            get { return m_bUseTape; }
            set { m_bUseTape = value; }
        }
        public bool Differential
        {
            get { return m_bDifferential; }
            set { m_bDifferential = value; }
        }
        public bool IsOneShot
        {
            get { return m_bOneShot; }
            set { m_bOneShot = value; }
        }
        /// <summary>
        /// Copies the plan state into a caller-supplied object under the lock, giving a consistent
        /// snapshot rather than a shared reference.
        /// </summary>
        public void GetInfo(DbMaintenanceInfo info)
        {
            lock (m_planInfo)
            {
                info.CopyVitals(m_planInfo);
            }
        }
        		
        /// <summary>
        /// The calculator receives the live m_planInfo, not a copy, and runs while the lock is
        /// held. Whatever it reads or changes in the info object is therefore not interleaved with
        /// property access from other threads.
        /// </summary>
        public void CalculateNextRunTime()
        {
            RemoteMaintenanceCalc maintOwner = RemoteMaintenanceCalc.Instance;

            lock (m_planInfo)
            {
                maintOwner.CalcNextRunTime(m_planInfo);
            }
        }
        /// <summary>
        /// Writes the whole plan to the database and creates rows that do not exist. The plan row
        /// is saved before the task row, so a newly saved plan's key can be put into the task's
        /// PlanID first. Any exception is swallowed, and the method returns true in every case.
        /// </summary>
        protected bool UpdateToDb(int timeout)
        {
            //update usually succeeds, therefore try/catch all at once is performant
            try
            {
                DsScheduledTasksEntity dsTask = null;
                DsMaintenancePlansEntity dsPlan = null;
                using (EntityConnection c = EntityFactory.CreateConnection(true, timeout))
                {
                    dsTask = EntityFactory.CreateEntity<DsScheduledTasksEntity>(c);
                    dsPlan = EntityFactory.CreateEntity<DsMaintenancePlansEntity>(c);

                    //Load Task by its ID or name
                    bool bFetchedTask = LoadScheduledTask(dsTask);

                    //Load Plan, where planID = dsTask.PlanID
                    bool bFetchedPlan = false;
                    // Without a task row no plan lookup is made, so a new task is always saved
                    // together with a new plan row.
                    if (bFetchedTask)
                    {
                        dsPlan.PlanID = dsTask.PlanID;
                        bFetchedPlan = dsPlan.Find(false, false, ETableLockType.None) > 0;
                    }

                    // In-memory values are copied onto both entities after the lookups, so fetched
                    // rows are overwritten field by field before they are written.
                    CopyToDbPlan(dsTask, dsPlan);

                    if (bFetchedPlan)
                    {
                        dsPlan.Update(false, true);
                    }
                    else
                    {
                        // Save's return value becomes the task's PlanID, which links the new plan
                        // row to the task.
                        dsTask.PlanID = dsPlan.Save();
                    }

                    if (bFetchedTask)
                    {
                        dsTask.Update(false, true);
                    }
                    else
                    {
                        // A new task row starts as not passed. The key returned by Save is cached
                        // so later calls find the row by ID instead of by name.
                        dsTask.LastAttemptPassed = false;
                        m_taskID = dsTask.Save();
                    }
                }
            }
            catch (Exception)
            {
            }
            //No recovery performed
            return true;
        }
        /// <summary>
        /// Maps StaleUnits to a localized unit word. Invalid, and any value without a case, gives
        /// an empty string.
        /// </summary>
        public string GetStaleUnitsString()
        {
            switch (StaleUnits)
            {
                case EMaintenancePeriods.Days:
                    return BtStringResources.BtStrings.IDS_DAYS;
                case EMaintenancePeriods.Weeks:
                    return BtStringResources.BtStrings.IDS_WEEKS;
                case EMaintenancePeriods.Months:
                    return BtStringResources.BtStrings.IDS_MONTHS;
                case EMaintenancePeriods.Invalid:
                    return string.Empty;
                default:
                    break;
            }
            return string.Empty;
        }
        /// <summary>
        /// The friendly source name is whatever the name helper's FullName returns after dbsource
        /// is assigned to it. The shared helper is used only under the m_planInfo lock here. The
        /// method always returns true.
        /// </summary>
        public bool UpdateDBInformation(string dbsource, string dbname)
        {
            lock (m_planInfo)
            {
                m_planInfo.DbSource = dbsource;
                m_nameHelper.FullName = dbsource;
                m_planInfo.DisplayFriendlyDbSource = m_nameHelper.FullName;
                m_planInfo.DbName = dbname;
            }

            return true;
        }

        //Member Data
        private int m_taskID = System.Int32.MinValue;
        /// <summary>
        /// Task row name for every plan type except OnlyPurgeHistory, which uses its own Name. When
        /// looked up by name, all other types therefore share one task row.
        /// </summary>
        private const string DefaultPlanName = "Plan01";
        private string m_sConnectionStr = string.Empty;
        private bool m_bUseTape = false;
        private bool m_bDifferential = false;
        private bool m_bOneShot = false;
        /// <summary>
        /// Bit set indexed by EMaintenanceCategoryBits values; GetCategoryNames builds the
        /// Categories string from it.
        /// </summary>
        protected BitFlags m_categories = new BitFlags();
        /// <summary>
        /// Holds almost all plan state and also serves as the lock for it. It is never reassigned
        /// in this class, which the locking relies on.
        /// </summary>
        private DbMaintenanceInfo m_planInfo = new DbMaintenanceInfo();
        private SqlDSNameHelper m_nameHelper = new SqlDSNameHelper(); // for friendly (machine) name
        protected bool m_bDbLoaded;

        //Implementation
        protected virtual void CopyVitals(DbMaintenancePlan rhs)
        {
            // Copies the plan info, task key, tape, differential, one-shot and category bits. The
            // connection string, load flag and name helper keep this object's own values.
            lock (m_planInfo)
            {
                m_planInfo.CopyVitals(rhs.m_planInfo);
            }
            m_taskID = rhs.m_taskID;
            m_bUseTape = rhs.m_bUseTape;
            m_bDifferential = rhs.m_bDifferential;
            // Only the flags value is copied, so the two objects keep separate BitFlags instances.
            m_categories.Flags = rhs.m_categories.Flags;            
            m_bOneShot = rhs.m_bOneShot;
        }
        /// <summary>
        /// Schedule and status come from the task row, and backup and purge settings come from the
        /// plan row. A null plan, which LoadFromDb passes when the task has no plan id, leaves the
        /// plan settings untouched.
        /// </summary>
        private void CopyFromDbPlan(DsScheduledTasksEntity dsTask, DsMaintenancePlansEntity dsPlan)
        {
            if (dsTask == null)
            {
                return;
            }

            //Schedule and status fields come from the task
            lock (m_planInfo)
            {
                // The stored integers are cast to the enums without range checks.
                m_planInfo.Weekday = (System.DayOfWeek)dsTask.ScheduledDayOfWeek;
                m_planInfo.Recurrence = (EMaintenancePeriods)dsTask.Recurrence;
                m_planInfo.ScheduledTime = dsTask.ScheduledTimeOfDay;
                m_planInfo.NextRunTime = dsTask.NextScheduledTime;
                m_planInfo.LastAttemptTime = dsTask.LastAttemptedTime;
                m_planInfo.Passed = dsTask.LastAttemptPassed;
                m_planInfo.LastRunTime = dsTask.LastSuccessfulTime;
                if ((object)dsTask.ErrorMessage == DBNull.Value)
                {
                    m_planInfo.ErrorMessage = string.Empty;
                }
                else
                {
                    m_planInfo.ErrorMessage = dsTask.ErrorMessage;
                }
            }
            if ((object)dsTask.ErrorMessage != DBNull.Value)
            {
                ErrorMessage = dsTask.ErrorMessage;
            }

            if (dsPlan == null)
            {
                return;
            }

            //Backup and purge settings come from the plan
            lock (m_planInfo)
            {
                m_planInfo.File = dsPlan.DeviceName;
                m_planInfo.FileNameSerialized = dsPlan.SerializeFiles;
                m_planInfo.StaleCount = dsPlan.OlderThan;
                m_planInfo.StaleUnits = (EMaintenancePeriods)dsPlan.OlderThanUnits;
                m_planInfo.Categories = dsPlan.Categories;
                // The plan type is rebuilt from the two flags. Both set gives BackupAndRecycle,
                // backup only gives BackupThenRecycle, and anything else, including neither flag
                // set, gives OnlyPurge.
                if (dsPlan.DoBackup && dsPlan.DoPurge)
                {
                    m_planInfo.PlanType = EMaintenanceTypes.BackupAndRecycle;
                }
                else if (dsPlan.DoBackup)
                {
                    m_planInfo.PlanType = EMaintenanceTypes.BackupThenRecycle;
                }
                else
                {
                    m_planInfo.PlanType = EMaintenanceTypes.OnlyPurge;
                }
            }
        }
        /// <summary>
        /// Mirrors CopyFromDbPlan. The task name rule here must match LoadScheduledTask so that a
        /// saved task can later be found by name.
        /// </summary>
        private void CopyToDbPlan(DsScheduledTasksEntity dsTask, DsMaintenancePlansEntity dsPlan)
        {
            if (dsTask == null)
            {
                return;
            }

            lock (m_planInfo)
            {
                // PlanType and Name are properties that lock m_planInfo again; this works because
                // the lock is reentrant.
                dsTask.Name = PlanType == EMaintenanceTypes.OnlyPurgeHistory ? Name : DefaultPlanName;
                dsTask.ScheduledDayOfWeek = (int)m_planInfo.Weekday;
                dsTask.Recurrence = (int)m_planInfo.Recurrence;
                dsTask.ScheduledTimeOfDay = m_planInfo.ScheduledTime;
                dsTask.NextScheduledTime = m_planInfo.NextRunTime;
                dsTask.LastAttemptedTime = m_planInfo.LastAttemptTime;
                dsTask.LastSuccessfulTime = m_planInfo.LastRunTime;
                dsTask.ErrorMessage = m_planInfo.ErrorMessage;
            }

            if (dsPlan == null)
            {
                return;
            }

            lock (m_planInfo)
            {
                dsPlan.DeviceName = m_planInfo.File;
                dsPlan.OlderThan = m_planInfo.StaleCount;
                dsPlan.OlderThanUnits = (int)m_planInfo.StaleUnits;
                dsPlan.Categories = m_planInfo.Categories;
                // OnlyPurgeHistory is stored like OnlyPurge. Any unlisted type writes both flags,
                // which CopyFromDbPlan reads back as BackupAndRecycle.
                switch (m_planInfo.PlanType)
                {
                    // Backup only: DoBackup is set and DoPurge is cleared.
                    case EMaintenanceTypes.BackupThenRecycle:
                        dsPlan.DoBackup = true;
                        dsPlan.DoPurge = false;
                        break;
                    case EMaintenanceTypes.BackupAndRecycle:
                        dsPlan.DoBackup = true;
                        dsPlan.DoPurge = true;
                        break;
                    case EMaintenanceTypes.OnlyPurge:
                    case EMaintenanceTypes.OnlyPurgeHistory:
                        dsPlan.DoPurge = true;
                        dsPlan.DoBackup = false;
                        break;
                    default:
                        dsPlan.DoBackup = true;
                        dsPlan.DoPurge = true;
                        break;
                }
                dsPlan.SerializeFiles = m_planInfo.FileNameSerialized;
            }
        }
        /// <summary>
        /// Uses m_taskID when it is not Int32.MinValue, the "unknown" marker. Otherwise it searches
        /// by name and caches the key of the row it finds, so after the first hit every lookup goes
        /// by ID, even if Name changes.
        /// </summary>
        private bool LoadScheduledTask(DsScheduledTasksEntity entity)
        {
            //Look the task up by its ID when known, otherwise by its name
            if (m_taskID != System.Int32.MinValue)
            {
                entity.TaskID = m_taskID;
                return entity.Find(false, false, ETableLockType.None) > 0;
            }

            entity.Name = PlanType == EMaintenanceTypes.OnlyPurgeHistory ? Name : DefaultPlanName;
            bool bFound = false;
            if (entity.Find(false, true, ETableLockType.None) > 0)
            {
                m_taskID = entity.TaskID;
                bFound = true;
            }
            return bFound;
        }
        /// <summary>
        /// The codes of the selected categories, comma separated, as the delete procedures take
        /// them.
        /// </summary>
        private string GetCategoryNames()
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            // Bits are tested in index order from 0 up to, but not including, Max, and their codes
            // are joined with commas. For example, with only the BtMessages and BtPrintJobs bits
            // set and BtMessages at the lower index, the result is "BTMS,BTPJ". With no bits set
            // the result is an empty string.
            for (int cat = 0; cat < (int)EMaintenanceCategoryBits.Max; cat++)
            {
                if (m_categories.Test(cat))
                    names.Add(GetCategoryName((EMaintenanceCategoryBits)cat));
            }
            return string.Join(",", names.ToArray());
        }
        /// <summary>
        /// Returns a four-letter code per category; AllCategories and any unmatched value both give
        /// "ALLR".
        /// </summary>
        private string GetCategoryName(EMaintenanceCategoryBits cat)
        {
            switch(cat)
            {
                case EMaintenanceCategoryBits.BtMessages:
                    return "BTMS";
                case EMaintenanceCategoryBits.BtLabelImages:
                    return "BTLI";
                case EMaintenanceCategoryBits.BtLabelData:
                    return "BTLD";
                case EMaintenanceCategoryBits.BtPrintJobs:
                    return "BTPJ";
                case EMaintenanceCategoryBits.BtFormatBlobs:
                    return "BTFB";
                case EMaintenanceCategoryBits.BtFormats:
                    return "BTFM";
                case EMaintenanceCategoryBits.AppMessages:
                    return "APMS";
                case EMaintenanceCategoryBits.PmPrinterEvents:
                    return "PMPR";
                case EMaintenanceCategoryBits.PmInventoryEvents:
                    return "PMIN";
                case EMaintenanceCategoryBits.ScSecurityEvents:
                    return "SCEV";
                case EMaintenanceCategoryBits.AllCategories:
                    return "ALLR";
                default:
                    return "ALLR";
            }
        }
        /// <summary>
        /// Runs once, from the constructor. Database values are loaded first, and unless
        /// readFromTask is true a successful load ends the setup with them. Otherwise the task's
        /// settings are applied over them and the categories are rebuilt; on the primary
        /// maintenance host the result is then written back.
        /// </summary>
        private void UpdatePlan(Seagull.BtSystem.DataServiceMaintenanceTasksTask task, int timeout, bool readFromTask)
        {
            DbMaintenanceOwner dbOwner = DbMaintenanceOwner.Instance;

            //Read local instance parameters from the database
            m_bDbLoaded = LoadFromDb(timeout);

            //Create the generic name for the plan type
            m_planInfo.Name = Utils.NameFromPlanType(PlanType);
            
            // Runs before the early return, so a plan kept from the database still gets a next run
            // time computed when its stored one is uninitialized.
            if (DbMaintenanceInfo.IsUninitialized(m_planInfo.NextRunTime) == true)
            {
                CalculateNextRunTime();
            }

            //If we already have the configuration from the database, return
            if (m_bDbLoaded && readFromTask == false)
            {
                return;
            }

            //Read Task struct	
            m_planInfo.LoadFromTask(task);
            
            // Checked again because loading from the task can leave NextRunTime uninitialized.
            if (DbMaintenanceInfo.IsUninitialized(m_planInfo.NextRunTime) == true)
            {
                CalculateNextRunTime();
            }

            //Always refresh categories in case a user broke something.            
            m_categories.Toggle(10, true);
            // Bit index 10 is switched on each time before the string is rebuilt, so its code
            // always appears in Categories.
            lock (m_planInfo) { m_planInfo.Categories = GetCategoryNames(); }
            // Only the primary host writes to the database, and UpdateToDb's result is not
            // checked.
            if (dbOwner.IsPrimaryMaintenanceHost)
            {
                //If we are Primary in a BtSystem that is disconnected from the database, then a copy of the
                //Task structure settings is still better than nothing.
                UpdateToDb(timeout);
            }            
        }
    }
}
