/*
 * Runs database maintenance through a singleton that owns two threads: a monitor thread, for which
 * this class is the worker, and a separate maintenance worker thread. Each time the monitor wakes,
 * whether by timeout or by one of its two events, Execute reloads plans from the service settings,
 * keeps the shared maintenance-owner lock alive, and may take over as the maintenance host when
 * scheduled plans are late. It then queues due plans and hands every ReadyToRun plan to the
 * worker. Public methods add one-shot backup, restore, purge or run-immediately plans and set an
 * event so the monitor acts early. Configured plans in _plans are guarded by lock(_plans), tracked
 * plans in _executingPlans by _rwPlanLock, and IDs by _idLock; when both plan locks are taken,
 * lock(_plans) is always taken first.
 */
namespace Seagull.BtSystem.Server
{
    using Seagull.BtSystem;
    using Seagull.BtSystem.BtStringResources;
    using Seagull.BtSystem.DataAccess.SqlClient;
    using Seagull.BtSystem.Diagnostics;
    using Seagull.BtSystem.Support;
    using Seagull.Framework.Threading;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Threading;

    internal sealed class DbMaintenanceManager : IThreadWorker
    {
        /// <summary>
        /// Selects the monitor thread's wait interval through SetRunMode: FirstRun waits 1 s,
        /// ConnectionChanged and NewDatabase wait 2 s, and Normal waits 60 s.
        /// </summary>
        private enum ERunMode
        {
            FirstRun,
            Normal,
            ConnectionChanged,
            NewDatabase
        };

        /// <summary>
        /// Keys read from the configured connection string with DbConnectionStringBuilder, which
        /// matches keys without regard to case; HaveValidConnectionString requires both to be
        /// present before GetDatabaseDatasource reads them.
        /// </summary>
        public static readonly string DataSourceTitle = "data source";
        public static readonly string CatalogTitle = "initial catalog";

        /// <summary>
        /// Seconds between monitor wake-ups for each run mode; SetRunMode applies them as
        /// SyncroTimeout.
        /// </summary>
        private const double FirstRunSecs = 1;
        private const double NewDbRunSecs = 2;
        private const double NormalRunSecs = 60;
        /// <summary>
        /// Timeout passed to _purgeAllPlan.Initialize when Execute sets up the purge plan.
        /// </summary>
        private const int PurgeAllTimeoutSecs = 30;

        /// <summary>
        /// Milliseconds allowed for the worker thread to stop in Reset and Shutdown.
        /// </summary>
        private const int WorkerShutdownPeriod = 1000; //ms
        /// <summary>
        /// Minimum interval between owner heartbeat checks in UpdateLifeLock.
        /// </summary>
        private const double LifeLockMinutes = 10;
        /// <summary>
        /// Heartbeat age after which UpdateLifeLock releases the owner lock, whichever host holds
        /// it.
        /// </summary>
        private const double DeadLockHostMinutes = 30;
        /// <summary>
        /// When the worker reports a longer elapsed run time, Execute sets _bNeedReset and returns
        /// false.
        /// </summary>
        private static readonly TimeSpan MaxWorkTime = TimeSpan.FromHours(23);

        private TemplateThread _monitorThread = null;
        private TemplateThread _workerThread = null;
        private DbMaintenanceWorker _worker = null;
        private CountdownInterval _lifeLockInterval = null;

        /// <summary>
        /// Configured plans, rebuilt by LoadMaintenancePlans. They act as templates: scheduled runs
        /// are queued as copies, and RunImmediately copies the first entry.
        /// </summary>
        private List<DbMaintenancePlan> _plans = null;
        /// <summary>
        /// Recreated on every successful load and null until the first one, so RunPurge returns
        /// int.MaxValue before that.
        /// </summary>
        private DbPurgeAllPlan _purgeAllPlan = null;

        /// <summary>
        /// Trackers for queued, running and finished plans. Status queries search this list, and
        /// DequeueCompletePlans drops entries five minutes after completion.
        /// </summary>
        private List<PlanTracker> _executingPlans = null;
        private ReaderWriterLock _rwPlanLock = null;
        /// <summary>
        /// Both events are registered with the monitor thread in the constructor so that setting
        /// either one wakes it before its timeout.
        /// </summary>
        private AutoResetEvent _planRefreshEvent = null;
        private AutoResetEvent _runImmediateEvent = null;

        private DbUpdateHelper _updateHelper = null;
        /// <summary>
        /// The first call to NextPlanId returns int.MinValue + 1.
        /// </summary>
        private int _nextPlanId = int.MinValue;
        private object _idLock = new object();
        /// <summary>
        /// Set when the worker overruns MaxWorkTime and exposed through NeedsReset; Reset clears
        /// it.
        /// </summary>
        private bool _bNeedReset = false;
        /// <summary>
        /// Used only by the next wake caused by _planRefreshEvent, which passes it to
        /// LoadMaintenancePlans and then clears it.
        /// </summary>
        private bool _bReadMaintenanceTask = false;

        /// <summary>
        /// Failover state used by ManageMaintenanceOwnership and LatePlanFound: whether a late plan
        /// has been seen, when takeover may happen, and when a never-attempted due plan was first
        /// seen.
        /// </summary>
        private bool _maintenanceLate = false;
        private DateTime _takeoverTriggerTime = DateTime.MaxValue;
        private DateTime _uninitLatePlanTime = DateTime.MaxValue;

        /// <summary>
        /// Stays false until a full owner refresh succeeds, so Execute retries the full refresh on
        /// every cycle until then.
        /// </summary>
        private bool _ownerLoaded = false;
        /// <summary>
        /// Starts as FirstRun, although the monitor thread's interval is not set until Start calls
        /// SetRunMode.
        /// </summary>
        private ERunMode _runMode = ERunMode.FirstRun;

        /// <summary>
        /// Access to the one an only instance.
        /// </summary>
        public static DbMaintenanceManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Internal Constructor.
        /// </summary>
        private DbMaintenanceManager()
        {
            // The monitor thread receives its worker only in Start, while the worker thread is
            // wired to a fresh DbMaintenanceWorker here.
            this._monitorThread = new TemplateThread();
            this._monitorThread.Name = "Db Maintenance Manager";

            this._worker = new DbMaintenanceWorker();
            this._workerThread = new TemplateThread();
            this._workerThread.Name = "Db Maintenance Worker";
            this._workerThread.Worker = this._worker;

            this._plans = new List<DbMaintenancePlan>();
            this._executingPlans = new List<PlanTracker>();

            this._rwPlanLock = new ReaderWriterLock();
            this._planRefreshEvent = new AutoResetEvent(false);
            this._runImmediateEvent = new AutoResetEvent(false);
            this._monitorThread.AddWaitHandle(this._planRefreshEvent, false);
            this._monitorThread.AddWaitHandle(this._runImmediateEvent, false);

            this._updateHelper = new DbUpdateHelper();
        }

        /// <summary>
        /// Start operations for thread and the database maintenance.
        /// </summary>
        /// <returns>TRUE if successful.</returns>
        public bool Start()
        {
            // A pending ConnectionChanged mode set by RefreshVersionUpdates is kept, so its short
            // interval and plan refresh still apply. Otherwise FirstRun gives a 1 s first wake and
            // resets the update helper.
            _monitorThread.Worker = this;
            if (_runMode != ERunMode.ConnectionChanged) {
                SetRunMode(ERunMode.FirstRun);
            }
            return _monitorThread.Start();
        }

        /// <summary>
        /// Stop thread operations and database maintenance.
        /// </summary>
        /// <returns>TRUE if successful.</returns>
        public bool Stop()
        {
            // Waits up to 5 seconds for the monitor thread to stop.
            return _monitorThread.Stop(TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Configure and schedule a backup task for immediate execution.
        /// </summary>
        /// <param name="sConnectionString">Connection string to database. Blank uses default database.</param>
        /// <param name="sBackupFile">Target backup path. Empty string uses default device path.</param>
        /// <param name="bIsDifferential">Differential (true) or full backup (false).</param>
        /// <returns>Task Id.</returns>
        public int RunBackup(string sConnectionString, string sBackupFile, bool bIsDifferential)
        {
            // int.MaxValue means maintenance is already active, either here or under the shared
            // owner lock. The plan is queued by reference, so the returned ID is the one tracked
            // in _executingPlans. The event wakes the monitor, which passes the ReadyToRun plan to
            // the worker.
            if (IsMaintenanceRunning()) {
                return int.MaxValue;
            }
            DbMaintenancePlan plan = PreparePlan(EMaintenanceTypes.Backup);
            plan.ConnectionString = sConnectionString;
            plan.BackupDevice = sBackupFile;
            plan.Differential = bIsDifferential;
            QueuePlanForExecution(plan, false);
            _runImmediateEvent.Set();
            return plan.ID;
        }

        /// <summary>
        /// Get path to database backups.
        /// </summary>
        /// <param name="sConnectionString">Connection string to database. Blank uses default database.</param>
        /// <returns>Full path.</returns>
        public string GetBackupPath(string sConnectionString)
        {
            DbGetBackupPathCommand cmd = new DbGetBackupPathCommand();
            // A null or empty argument uses the entity factory's default connection string.
            cmd.ConnectionString = string.IsNullOrEmpty(sConnectionString)
                ? DataAccess.EntityFactory.ConnectionString
                : sConnectionString;
            cmd.Execute();
            return cmd.BackupPath;
        }

        /// <summary>
        /// The default device path of a backup: the database's name with .bak in the server's
        /// backup folder; empty when that folder is not known.
        /// </summary>
        public string GetDefaultBackupFile(DbMaintenancePlan plan)
        {
            // Example: a backup folder of D:\Backups and a database named Sales give
            // D:\Backups\Sales.bak. If the plan has no DbName, the provider's current database
            // name is used.
            string sPath = GetBackupPath(plan.ConnectionString);
            string sDatabase = string.IsNullOrEmpty(plan.DbName) ? DataAccess.DbProviderProperties.Instance.DatabaseName : plan.DbName;
            if (string.IsNullOrEmpty(sPath) || string.IsNullOrEmpty(sDatabase))
                return string.Empty;
            return System.IO.Path.Combine(sPath, sDatabase + ".bak");
        }

        /// <summary>
        /// Configure and schedule a restore. Database must be reassigned after.
        /// </summary>
        /// <param name="sBackupFile">Source backup path.</param>
        /// <returns>Task Id.</returns>
        public int RunRestore(string sBackupFile)
        {
            // No connection string is set on this plan, so it uses only the database and data
            // source that PreparePlan read from the configured connection string.
            if (IsMaintenanceRunning()) {
                return int.MaxValue;
            }
            DbMaintenancePlan plan = PreparePlan(EMaintenanceTypes.Restore);
            plan.BackupDevice = sBackupFile;
            plan.Differential = false;
            QueuePlanForExecution(plan, false);
            _runImmediateEvent.Set();
            return plan.ID;
        }

        /// <summary>
        /// Configure and schedule a purge maintenance task for immediate execution.
        /// </summary>
        /// <returns>Task Id.</returns>
        public int RunPurge()
        {
            // The single shared purge plan is reused. Each call refreshes its database
            // information, gives it a new ID and queues that same object again.
            if (IsMaintenanceRunning() || _purgeAllPlan == null) {
                return int.MaxValue;
            }
            string sDsName, sDatabase;
            GetDatabaseDatasource(out sDatabase, out sDsName);
            _purgeAllPlan.UpdateDBInformation(sDsName, sDatabase);
            _purgeAllPlan.ID = NextPlanId();
            QueuePlanForExecution(_purgeAllPlan, false);
            _runImmediateEvent.Set();
            return _purgeAllPlan.ID;
        }

        /// <summary>
        /// Force a wake-up in monitor thread to reload maintenance tasks. 
        /// </summary>
        /// <param name="readTask">True if we should read from SysDbMaintenance task entity.</param>
        /// <remarks>
        /// Forcing the thread to reload helps us make changes for database plans and
        /// failover settings take hold now instead of at the next plan refresh time.
        /// </remarks>
        public void RefreshPlans(bool readTask)
        {
            // The flag is stored before the event is set so that the woken monitor reads it.
            // Execute uses the flag only when the wake came from this event.
            _bReadMaintenanceTask = readTask;
            _planRefreshEvent.Set();
        }

        /// <summary>
        /// Prepare and execute a configured run immediately maintenance plan.
        /// </summary>
        /// <remarks>
        /// Find and use the run immediately plan from maintenance settings if it exists.
        /// Else return error.
        /// </remarks>
        /// <returns>ID of plan.</returns>
        public int RunImmediately()
        {
            // Returns int.MaxValue when maintenance is busy and UninitializedId when no plan is
            // configured; otherwise it returns the ID read from the queued copy.
            if (IsMaintenanceRunning()) {
                return int.MaxValue;
            }

            int id = DbMaintenanceInfo.UninitializedId;
            lock (_plans) {
                if (_plans.Count == 0) {
                    //no immediate plan configured
                    return DbMaintenanceInfo.UninitializedId;
                }
                // A copy is queued so that status changes made while it runs do not alter the
                // template in _plans.
                DbMaintenancePlan plan = new DbMaintenancePlan(_plans[0]); //always get first plan
                // Database name and source are filled in from the configured connection string
                // only when the copy lacks either one.
                if (string.IsNullOrEmpty(plan.DbName) || string.IsNullOrEmpty(plan.DbSource)) {
                    string sDatasource, sDatabase;
                    GetDatabaseDatasource(out sDatabase, out sDatasource);
                    plan.UpdateDBInformation(sDatasource, sDatabase);
                }
                id = plan.ID;
                // This runs inside lock(_plans) and takes the writer lock, the same lock order
                // that QueueScheduledPlans uses.
                QueuePlanForExecution(plan, false);
            }
            _runImmediateEvent.Set(); //triggers db worker thread to check plan queue soon
            return id;
        }

        /// <summary>
        /// Determine if manager thread is executing a database maintenance plan.
        /// </summary>
        /// <returns>True if it has a current plan.</returns>
        public bool IsMaintenanceRunning()
        {
            // Idle, ReadyToRun and Running count as active, while Complete and Recycle do not. A
            // tracker with a null plan reports Idle, so it counts as active until
            // DequeueCompletePlans removes it.
            bool bRun = false;
            _rwPlanLock.AcquireReaderLock(-1);
            if (_executingPlans.Count != 0) {
                EPlanRunStatus status;
                foreach (PlanTracker p in _executingPlans) {
                    status = p.RunStatus;
                    if (status == EPlanRunStatus.Idle ||
                        status == EPlanRunStatus.ReadyToRun ||
                        status == EPlanRunStatus.Running) {
                        bRun = true;
                        break;
                    }
                }
            }
            _rwPlanLock.ReleaseReaderLock();

            // The reader lock is released before this point, so the owner refresh, which reports a
            // lock held by any host, runs without holding the lock.
            if (bRun) {
                return true;
            } else {
                DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
                owner.Refresh();
                return owner.IsLocked;
            }
        }

        /// <summary>
        /// Determine if manager thread is executing a database maintenance plan
        /// and return the name of the host that executed it.
        /// </summary>
        /// <param name="hostName">SimpleHostName of the DS where maintenance is running.</param>
        /// <returns>True if it has a current plan.</returns>
        public bool IsMaintenanceRunning(out string hostName)
        {
            // hostName stays empty when the result is false. When a local plan is active, the
            // owner is not refreshed here, so LockHost is whatever the last refresh stored.
            hostName = string.Empty;
            if (!IsMaintenanceRunning()) {
                return false;
            }
            DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
            hostName = owner.LockHost;
            return true;
        }

        /// <summary>
        /// Determine whether a queued maintenance plan has finished.
        /// </summary>
        /// <param name="planID">ID of completed plan.</param>
        /// <returns>True if plan was completed, false if not.</returns>
        public bool IsPlanComplete(int planID)
        {
            // Uninitialized IDs and IDs no longer tracked return false; Recycle counts as
            // complete.
            if (!IsValidPlanId(planID)) {
                return false;
            }
            bool bComplete = false;
            _rwPlanLock.AcquireReaderLock(-1);
            foreach (PlanTracker p in _executingPlans) {
                if (p.Plan.ID == planID) {
                    bComplete = (p.RunStatus == EPlanRunStatus.Complete ||
                        p.RunStatus == EPlanRunStatus.Recycle);
                    break;
                }
            }
            _rwPlanLock.ReleaseReaderLock();
            return bComplete;
        }

        /// <summary>
        /// Determines current status of the maintenance plan.
        /// </summary>
        /// <param name="planID">ID of completed plan.</param>
        /// <returns>Plan status as an enum.</returns>
        public EPlanRunStatus GetPlanRunStatus(int planID)
        {
            // Idle is returned for uninitialized, unknown and removed IDs alike, so a result of
            // Idle cannot tell a plan that has not run from one that is gone.
            if (!IsValidPlanId(planID)) {
                return EPlanRunStatus.Idle;
            }
            EPlanRunStatus runStatus = EPlanRunStatus.Idle;
            _rwPlanLock.AcquireReaderLock(-1);
            foreach (PlanTracker p in _executingPlans) {
                if (p.Plan.ID == planID) {
                    runStatus = p.RunStatus;
                    break;
                }
            }
            _rwPlanLock.ReleaseReaderLock();
            return runStatus;
        }

        /// <summary>
        /// Retrieve information on the plan currently running or last completed.
        /// </summary>
        /// <param name="planID">ID of plan.</param>
        /// <returns>Information on plan status.</returns>
        /// <remarks>Based on the plan id, the plan set may contain information
        /// for a schedule plan configuration which is loaded on demand.
        /// Otherwise, the plan set information is built from a queued running plan.</remarks>
        public DbMaintenanceInfo GetQueuedPlanInfo(int planID)
        {
            // With UninitializedId, the first Running tracker is chosen; otherwise the tracker
            // with that ID is chosen. Returns null when nothing matches.
            DbMaintenanceInfo info = null;
            _rwPlanLock.AcquireReaderLock(-1);
            if (_executingPlans.Count != 0) {
                bool useIt;
                foreach (PlanTracker p in _executingPlans) {
                    useIt = false;
                    if (planID == DbMaintenanceInfo.UninitializedId) {
                        //check for running plan, take it 
                        if (p.RunStatus == EPlanRunStatus.Running) {
                            useIt = true;
                        }
                    } else if (planID == p.Plan.ID) {
                        useIt = true;
                    }
                    if (useIt) {
                        // Reading a completed plan moves it to Recycle. IsPlanComplete still
                        // counts Recycle as complete, and removal still waits five minutes from
                        // CompleteTime.
                        if (p.RunStatus == EPlanRunStatus.Complete) {
                            p.RunStatus = EPlanRunStatus.Recycle;
                        }
                        info = new DbMaintenanceInfo();
                        p.Plan.GetInfo(info);
                        break; //use first match that is running
                    }
                }
            }
            _rwPlanLock.ReleaseReaderLock();
            return info;
        }

        /// <summary>
        /// Retrieve information on the next plan to execute.
        /// </summary>
        /// <param name="planID">ID of a plan in the set.</param>
        /// <param name="timeout">Timeout for database connection.</param>
        /// <returns>Information on plan status.</returns>
        public DbMaintenanceInfo GetScheduledPlanInfo(int planID, int timeout)
        {
            DbMaintenanceInfo info = null;
            // This check is made outside the lock. The list can still be cleared by a reload
            // before the copy is taken, so the count is checked again inside the lock.
            if (_plans == null || _plans.Count == 0) {
                return info;
            }
            DbMaintenancePlan plan = null;
            lock (_plans) {
                if (_plans.Count == 0) {
                    return info;
                }
                // Only the copy is taken under the lock; LoadFromDb runs afterwards so database
                // access does not hold up plan reloads.
                plan = new DbMaintenancePlan(_plans[0]); //always first plan
            }
            plan.LoadFromDb(timeout);
            info = new DbMaintenanceInfo();
            plan.GetInfo(info);
            return info;
        }

        /// <summary>
        /// Refresh specific DB connection information if necessary.
        /// </summary>
        public void RefreshVersionUpdates()
        {
            // ConnectionChanged sets a 2 s interval, resets the update helper and sets the refresh
            // event. On later cycles ProcessDatabaseUpdates moves the mode on through NewDatabase.
            SetRunMode(ERunMode.ConnectionChanged);
        }

        /// <summary>
        /// Gets whether the manager thread needs it's worker thread restarted.
        /// </summary>
        public bool NeedsReset
        {
            get
            {
                return _bNeedReset;
            }
        }

        /// <summary>
        /// Get/create the singleton of the class.
        /// </summary>
        private static readonly DbMaintenanceManager _instance = new DbMaintenanceManager();

        #region IThreadWorker Members

        /// <summary>
        /// Executes on thread start.
        /// </summary>
        public bool Initialize(TemplateThread context)
        {
            // Runs when the monitor thread starts. It clears the failover state, loads plans with
            // a timeout of 3, and reports success only if the worker thread also starts.
            _lifeLockInterval = CountdownInterval.FromMinutes(LifeLockMinutes);
            _maintenanceLate = false;
            _takeoverTriggerTime = DateTime.MaxValue;
            _uninitLatePlanTime = DateTime.MaxValue;
            LoadMaintenancePlans(3, false);
            return _workerThread.Start();
        }

        /// <summary>
        /// Executes after the timeout period elapses with no notifications received.
        /// </summary>
        /// <returns>true continue, false to cancel thread.</returns>
        public bool Execute(TemplateThread context)
        {
            // After the first cycle, the interval moves from 1 s to 60 s unless a later mode
            // change sets it again.
            if (_runMode == ERunMode.FirstRun) {
                SetRunMode(ERunMode.Normal);
            }

            bool bConnected = false;
            bool canRun = CanRunPlans(out bConnected);
            // Without a usable connection string the cycle does nothing more and returns true, so
            // the thread keeps running.
            if (!bConnected) {
                return true;
            }

            ProcessDatabaseUpdates();

            //check elapsed run time if cycle running. If over max, restart thread.
            TimeSpan runTime = _worker.ElapsedRunTime;
            if (runTime > MaxWorkTime) {
                _bNeedReset = true;
                return false;
            }
            // A wake caused by RefreshPlans reloads with a timeout of 0 and the requested task
            // flag. Any other wake reloads with a timeout of 3, so settings changes take effect
            // within one interval.
            if (context.TriggeredHandle == _planRefreshEvent) {
                LoadMaintenancePlans(0, _bReadMaintenanceTask);
                _bReadMaintenanceTask = false;
            } else {
                LoadMaintenancePlans(3, false);
            }

            if (!_ownerLoaded) {
                _ownerLoaded = RefreshMaintenanceOwner(true);
            }

            // Order matters here: heartbeat the owner lock, drop old finished trackers, then try a
            // takeover. If this host has just become primary, canRun is computed again so that due
            // plans queue in this same cycle.
            UpdateLifeLock();
            DequeueCompletePlans();
            if (ManageMaintenanceOwnership()) {
                canRun = CanRunPlans(out bConnected);
            }
            if (canRun) {
                QueueScheduledPlans();
            }
            // This runs even when canRun is false, so one-shot plans queued by the public methods
            // still reach the worker.
            SubmitQueuedPlans();

            // The purge plan is set up lazily and retried on each cycle while LoadedFromDb is
            // false and no database name can be read.
            if (_purgeAllPlan != null && !_purgeAllPlan.LoadedFromDb) {
                string sDatasource, sDatabase;
                GetDatabaseDatasource(out sDatabase, out sDatasource);
                if (!string.IsNullOrEmpty(sDatabase)) {
                    _purgeAllPlan.UpdateDBInformation(sDatasource, sDatabase);
                    _purgeAllPlan.Initialize(PurgeAllTimeoutSecs);
                }
            }

            return true;
        }

        public bool Reset(TemplateThread context)
        {
            // The old worker thread gets up to 1 s to stop before a new worker and thread replace
            // it.
            _bNeedReset = false;
            //shutdown worker thread
            _workerThread.Stop(TimeSpan.FromMilliseconds(WorkerShutdownPeriod));
            _workerThread = null;
            _worker = null;

            _worker = new DbMaintenanceWorker();
            _workerThread = new TemplateThread();
            _workerThread.Worker = this._worker;
            _workerThread.Name = "Db Maintenance Worker";

            //startup worker thread
            return _workerThread.Start();
        }

        public bool Shutdown(TemplateThread context)
        {
            // The worker thread gets up to 1 s to stop, and both references are then cleared.
            _workerThread.Stop(TimeSpan.FromMilliseconds(WorkerShutdownPeriod));
            _workerThread = null;
            _worker = null;
            return true;
        }

        public void OnException(Exception ex)
        {
            // Logs any exception reported by the thread framework as a maintenance task failure.
            DataServiceTrace.TraceError(
              MsgNum.E10107_MaintenanceTaskFail, BtStrings.IDS_MAINTENANCETASKFAIL, ex);
        }

        #endregion IThreadWorker Members

        // PRIVATE
        private void QueuePlanForExecution(DbMaintenancePlan plan, bool bCopyPlan)
        {
            // The tracker marks the plan ReadyToRun; that status is what SubmitQueuedPlans looks
            // for. With bCopyPlan false, the caller's own object is tracked.
            PlanTracker pt = new PlanTracker(plan, bCopyPlan);
            try {
                _rwPlanLock.AcquireWriterLock(-1);
                _executingPlans.Add(pt);
            } finally {
                _rwPlanLock.ReleaseWriterLock();
            }
        }

        private void DequeueCompletePlans()
        {
            try {
                _rwPlanLock.AcquireWriterLock(-1);
                if (_executingPlans.Count != 0) {
                    // Removal happens in a second pass because removing from a List while
                    // enumerating it throws InvalidOperationException.
                    List<PlanTracker> removeList = new List<PlanTracker>();
                    foreach (PlanTracker p in _executingPlans) {
                        if (p.CanRemove) {
                            removeList.Add(p);
                        }
                    }
                    foreach (PlanTracker p in removeList) {
                        _executingPlans.Remove(p);
                    }
                    removeList.Clear();
                }
            } finally {
                _rwPlanLock.ReleaseWriterLock();
            }
        }

        private void SubmitQueuedPlans()
        {
            // Each ReadyToRun tracker is passed to the worker on every call, not only on the first
            // call after it is queued.
            _rwPlanLock.AcquireReaderLock(-1);
            foreach (PlanTracker p in _executingPlans) {
                if (p.RunStatus == EPlanRunStatus.ReadyToRun) {
                    _worker.QueuePlan(p.Plan);
                }
            }
            _rwPlanLock.ReleaseReaderLock();
        }

        private void LoadMaintenancePlans(int timeout, bool readFromTask)
        {
            // If settings are missing or the connection string is unusable, the earlier plans and
            // purge plan are kept unchanged.
            DataServiceMaintenance maintenance = GetMaintenanceSettings();
            if (maintenance == null || !HaveValidConnectionString()) {
                return;
            }
            DbMaintenancePlan plan;
            // The clear and the later adds take the lock separately, so a reader can see an empty
            // list in between; GetScheduledPlanInfo checks again inside the lock for this reason.
            lock (_plans) {
                _plans.Clear();
            }

            // With no configured task list, one plan is loaded from the database and named after
            // its plan type when it has no name. Each load assigns new IDs through AddPlan.
            if (maintenance.Tasks == null) {
                plan = new DbMaintenancePlan();
                plan.LoadFromDb(timeout);
                if (string.IsNullOrEmpty(plan.Name)) {
                    plan.Name = Utils.NameFromPlanType(plan.PlanType);
                }
                AddPlan(plan);
            } else {
                foreach (DataServiceMaintenanceTasksTask task in maintenance.Tasks) {
                    plan = new DbMaintenancePlan(task, timeout, readFromTask);
                    AddPlan(plan);
                }
            }

            // The purge plan is replaced on every successful load.
            _purgeAllPlan = new DbPurgeAllPlan(timeout);
        }

        private int AddPlan(DbMaintenancePlan plan)
        {
            int id;
            lock (_plans) {
                // The ID is assigned under the same lock as the add, so a plan is never visible in
                // the list without its ID.
                plan.ID = NextPlanId();
                _plans.Add(plan);
                id = plan.ID;
            }
            return id;
        }

        private void UpdateLifeLock()
        {
            // Acts only when the 10-minute countdown reports expired, and only if a full owner
            // refresh succeeds.
            if (!_lifeLockInterval.Expired) {
                return;
            }
            DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
            if (!RefreshMaintenanceOwner(true)) {
                return;
            }
            if (owner.IsLocked) {
                // Only the host that holds the lock sends heartbeats.
                if (owner.IsLockerLocalHost) {
                    owner.SendHeartbeatUpdate();
                }
                // See if we need to remove lock due to deadlock on host.
                // We will wait a fairly long time for possible clock drift effects.
                TimeSpan dlDuration = TimeSpan.FromMinutes(DeadLockHostMinutes);
                // The remote heartbeat is converted to local UTC before the age test. Example: a
                // heartbeat at 10:00 checked at 10:31 gives 31 minutes, which is over 30, so the
                // lock is released even if this host holds it.
                TimeSpan curDuration = DateTime.UtcNow - RemoteMaintenanceCalc.Instance.ToLocalUTC(owner.LockHostHeartbeat);
                if (curDuration > dlDuration) {
                    owner.LockMaintenance(false, true);
                }
            }
        }

        private bool ManageMaintenanceOwnership()
        {
            DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
            // Takeover is considered only on an enabled host that is not primary while no host
            // holds the lock.
            if (owner.IsPrimaryMaintenanceHost || owner.IsLocked || !owner.IsEnabled) {
                return false;
            }

            bool retVal = false;
            // Works in two phases. The first cycle that finds a late plan arms
            // _takeoverTriggerTime. A cycle after that time checks again and becomes primary if a
            // plan is still late. In either outcome the second phase clears all failover state,
            // and the method returns true only on takeover.
            if (!_maintenanceLate) {
                //check for late plans
                bool bLateCheck = false;
                lock (_plans) {
                    foreach (DbMaintenancePlan plan in _plans) {
                        // A plan can be late only if it is recurring, due, and not already
                        // Running, ReadyToRun or NeedsSetup.
                        if (!plan.IsOneShot && plan.IsTimeToRun && plan.RunStatus != EPlanRunStatus.Running
                            && plan.RunStatus != EPlanRunStatus.ReadyToRun && plan.RunStatus != EPlanRunStatus.NeedsSetup) {
                            bLateCheck = true;
                            break;
                        }
                    }
                }
                if (!bLateCheck) {
                    return false;
                }

                if (LatePlanFound()) {
                    //starting logic for failover
                    _maintenanceLate = true;
                    // The delay comes from a per-host offset that GetTimeOffset derives from this
                    // host's name.
                    _takeoverTriggerTime = DateTime.Now.AddSeconds(
                        DbMaintenanceOwner.GetTimeOffset(Utils.SimpleHostName));
                }
            } else if (DateTime.Now > _takeoverTriggerTime) {
                //do failover takeover
                if (LatePlanFound()) {
                    owner.BecomePrimary(true);
                    retVal = true;
                }
                _maintenanceLate = false;
                _takeoverTriggerTime = DateTime.MaxValue;
                _uninitLatePlanTime = DateTime.MaxValue;
            }
            return retVal;
        }

        /// <summary>
        /// A plan is late when it is recurring, due, and its last attempt, converted to local UTC,
        /// is more than one minute ago.
        /// </summary>
        private bool LatePlanFound()
        {
            DateTime lastAttempt;
            bool unInit;
            DateTime lastLocal;

            lock (_plans) {
                foreach (DbMaintenancePlan plan in _plans) {
                    if (!plan.IsOneShot && plan.IsTimeToRun) {
                        unInit = false;
                        // For a plan never attempted, the first sighting records the current time
                        // and returns false immediately, without checking other plans. Example:
                        // seen first at 12:00:00 UTC, the plan counts as late from 12:01:00 UTC.
                        if (DbMaintenanceInfo.IsUninitialized(plan.LastAttemptTime)) {
                            if (_uninitLatePlanTime == DateTime.MaxValue) {
                                _uninitLatePlanTime = DateTime.UtcNow;
                                return false;
                            } else {
                                lastAttempt = _uninitLatePlanTime;
                                unInit = true;
                            }
                        } else {
                            lastAttempt = plan.LastAttemptTime;
                        }
                        lastLocal = unInit ? lastAttempt : RemoteMaintenanceCalc.Instance.ToLocalUTC(lastAttempt);
                        lastLocal = lastLocal.AddMinutes(1);
                        if (DateTime.UtcNow > lastLocal) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each due plan gets its database information and next run time recalculated. A one-shot
        /// plan is skipped entirely when the owner forbids it. A recurring plan is always
        /// recalculated, but is updated and queued as a copy only when scheduled runs are allowed.
        /// </summary>
        private void QueueScheduledPlans()
        {
            DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
            // Only the first due plan in the list refreshes the owner's state. Every later plan,
            // including one-shots, is checked without a refresh.
            bool refreshOwner = true;
            bool okToRunScheduled;
            string sDatasource, sDatabase;
            lock (_plans) {
                foreach (DbMaintenancePlan plan in _plans) {
                    if (plan.IsTimeToRun) {
                        okToRunScheduled = true;
                        if (plan.IsOneShot) {
                            if (!owner.CanRunOneShotMaintenance(refreshOwner)) {
                                refreshOwner = false;
                                continue;
                            }
                        } else {
                            if (!owner.CanRunScheduledMaintenance(refreshOwner)) {
                                okToRunScheduled = false;
                            }
                        }
                        refreshOwner = false;
                        GetDatabaseDatasource(out sDatabase, out sDatasource);
                        plan.UpdateDBInformation(sDatasource, sDatabase);
                        plan.CalculateNextRunTime();
                        if (okToRunScheduled) {
                            plan.UpdateNextRunTime();
                            QueuePlanForExecution(plan, true);
                        }
                    }
                }
            }
        }

        private bool CanRunPlans(out bool bConnected)
        {
            // bConnected reports only whether the connection string is usable; the return value
            // reports whether scheduled plans may run.
            bConnected = HaveValidConnectionString();
            if (!bConnected) {
                return false;
            }

            DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
            // A partial refresh accepts the owner's cached state when it exists. If the refresh
            // fails, only an explicit Enable of false in the settings blocks running.
            if (RefreshMaintenanceOwner(false)) {
                return owner.CanRunScheduledMaintenance(false);
            } else {
                DataServiceMaintenance maintenance = GetMaintenanceSettings();
                if (maintenance != null && maintenance.Enable == false) {
                    return false;
                }
            }
            return true;
        }

        private bool HaveValidConnectionString()
        {
            // Requires the system database to be set up and a non-empty connection string with
            // both keys. Example: "Data Source=srv;Initial Catalog=db" passes; without Initial
            // Catalog it fails. A malformed string makes the builder's setter throw.
            if (!ServiceProperties.DataServiceOptions.Settings.SystemDbIsSetup) {
                return false;
            }
            DataServiceDatabase db = GetDatabaseSettings();
            if (db == null || db.ConnectionString == null || string.IsNullOrEmpty(db.ConnectionString.Value)) {
                return false;
            }
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b.ConnectionString = db.ConnectionString.Value;
            if (!b.ContainsKey(DataSourceTitle) || ! b.ContainsKey(CatalogTitle)) {
                return false;
            }
            return true;
        }

        private bool RefreshMaintenanceOwner(bool doFullRefresh)
        {
            DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
            // A partial refresh skips the database call once the owner has been refreshed at least
            // once.
            if (!doFullRefresh && owner.WasRefreshed) {
                return true;
            }
            return (owner.Refresh());
        }

        private int NextPlanId()
        {
            int planId;
            lock (_idLock) {
                // The counter wraps before it overflows: on reaching int.MaxValue - 1 it restarts
                // so that the next ID is UninitializedId + 2. The largest ID returned is
                // int.MaxValue - 1, so an ID never equals the busy code that the public Run
                // methods return.
                if (_nextPlanId >= int.MaxValue - 1) {
                    _nextPlanId = DbMaintenanceInfo.UninitializedId + 1;
                }
                _nextPlanId++;
                planId = _nextPlanId;
            }
            return planId;
        }

        private DbMaintenancePlan PreparePlan(EMaintenanceTypes planType)
        {
            // One-shot plan with a fresh ID and database information read from the configured
            // connection string.
            DbMaintenancePlan plan = new DbMaintenancePlan();
            plan.ID = NextPlanId();
            plan.IsOneShot = true;
            plan.PlanType = planType;
            string sDatasource, sDatabase;
            GetDatabaseDatasource(out sDatabase, out sDatasource);
            plan.UpdateDBInformation(sDatasource, sDatabase);
            return plan;
        }

        private DataServiceMaintenance GetMaintenanceSettings()
        {
            XmlDataService options = ServiceProperties.DataServiceOptions;
            return options.Maintenance;
        }

        private void SetRunMode(ERunMode mode)
        {
            _runMode = mode;
            // Only FirstRun and ConnectionChanged reset the update helper. ConnectionChanged also
            // sets the refresh event so that plans reload on the next wake.
            switch (_runMode) {
                case ERunMode.FirstRun:
                    _monitorThread.SyncroTimeout = TimeSpan.FromSeconds(FirstRunSecs);
                    _updateHelper.Reset(); //will check for first time updates.
                    break;
                case ERunMode.ConnectionChanged:
                    _monitorThread.SyncroTimeout = TimeSpan.FromSeconds(NewDbRunSecs);
                    _updateHelper.Reset(); //will check for updates if db was in setup ...
                    _planRefreshEvent.Set();
                    break;
                case ERunMode.NewDatabase:
                    _monitorThread.SyncroTimeout = TimeSpan.FromSeconds(NewDbRunSecs);
                    break;
                case ERunMode.Normal:
                    _monitorThread.SyncroTimeout = TimeSpan.FromSeconds(NormalRunSecs);
                    break;
            }
        }

        private void ProcessDatabaseUpdates()
        {
            // ConnectionChanged waits one cycle, moving to NewDatabase without running updates.
            if (_runMode == ERunMode.ConnectionChanged) {
                SetRunMode(ERunMode.NewDatabase);
                return;
            }

            // NewDatabase becomes Normal once reloads finish or expire; Normal goes back to
            // NewDatabase while neither has happened, which keeps the 2 s interval.
            if (_runMode == ERunMode.NewDatabase
                && (_updateHelper.ReloadComplete || _updateHelper.ReloadsExpired)) {
                SetRunMode(ERunMode.Normal);
            } else if (_runMode == ERunMode.Normal
                && !_updateHelper.ReloadComplete && !_updateHelper.ReloadsExpired) {
                SetRunMode(ERunMode.NewDatabase);
            }

            // Updates run each cycle until they complete or their retries run out. A bad
            // connection forces Normal mode and its 60 s interval.
            if (!_updateHelper.UpdatesComplete && !_updateHelper.RetriesExpired) {
                _updateHelper.Execute();
                if (_updateHelper.HasBadConnection) {
                    SetRunMode(ERunMode.Normal);
                }
            }
        }

        private static DataServiceDatabase GetDatabaseSettings()
        {
            XmlDataService options = ServiceProperties.DataServiceOptions;
            return options.Database;
        }

        /// <summary>
        /// Outputs stay empty when there are no settings or the connection string is empty. The
        /// database comes first among the outputs, while UpdateDBInformation takes the data source
        /// first. The data source is passed through SqlDSNameHelper.FullName and read back.
        /// </summary>
        private static void GetDatabaseDatasource(out string sDatabase, out string sDatasource)
        {
            sDatabase = string.Empty;
            sDatasource = string.Empty;
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            DataServiceDatabase db = GetDatabaseSettings();
            if (db == null || db.ConnectionString == null) {
                return;
            }
            b.ConnectionString = db.ConnectionString.Value;
            if (string.IsNullOrEmpty(b.ConnectionString)) {
                return;
            }
            sDatabase = b[CatalogTitle].ToString();
            SqlDSNameHelper ds = new SqlDSNameHelper();
            ds.FullName = b[DataSourceTitle].ToString();
            sDatasource = ds.FullName;
        }


        /// <summary>
        /// Determine if database server is local.
        /// </summary>
        /// <returns>True if local.</returns>
        public static bool IsLocalDbServer()
        {
            string sDatabase, sDatasource;
            GetDatabaseDatasource(out sDatabase, out sDatasource);
            // Uses the data source from the configured connection string.
            return MsSqlSearcher.IsLocalServer(sDatasource);
        }

        /// <summary>
        /// Determine if identification number is valid.
        /// </summary>
        /// <param name="id">Identification number.</param>
        /// <returns>True if valid.</returns>
        public static bool IsValidPlanId(int id)
        {
            return !DbMaintenanceInfo.IsUninitializedId(id);
        }
    }

    /// <summary>
    /// Wraps a plan so that status reads and removal decisions work even when the plan is null: a
    /// null plan reports Idle and can be removed at once.
    /// </summary>
    internal class PlanTracker
    {
        private DbMaintenancePlan _plan = null;
        public DbMaintenancePlan Plan
        {
            get { return _plan; }
            set { _plan = value; }
        }

        public EPlanRunStatus RunStatus
        {
            get
            {
                return (_plan == null ? EPlanRunStatus.Idle : _plan.RunStatus);
            }
            set
            {
                if (_plan != null) {
                    _plan.RunStatus = value;
                }
            }
        }

        public bool IsRunning
        {
            get
            {
                return (_plan == null ? false : _plan.RunStatus == EPlanRunStatus.Running);
            }
        }

        public bool CanRemove
        {
            get
            {
                if (_plan == null) {
                    return true;
                }
                // Finished plans are kept for five minutes so that callers can still read their
                // status. Example: completed at 10:00, removable at any check after 10:05.
                if (_plan.RunStatus == EPlanRunStatus.Complete || _plan.RunStatus == EPlanRunStatus.Recycle) {
                    TimeSpan elapsed = DateTime.Now - _plan.CompleteTime;
                    if (elapsed > TimeSpan.FromMinutes(5)) {
                        return true;
                    }
                }
                return false;
            }
        }

        public PlanTracker()
        {
        }
        /// <summary>
        /// Scheduled runs pass bMakeCopy true so the template in _plans stays separate. Setting
        /// ReadyToRun is what lets SubmitQueuedPlans hand the plan to the worker, and without a
        /// copy this also changes the caller's object.
        /// </summary>
        public PlanTracker(DbMaintenancePlan plan, bool bMakeCopy)
        {
            if (bMakeCopy) {
                _plan = new DbMaintenancePlan(plan);
            } else {
                _plan = plan;
            }
            if (_plan == null) {
                return;
            }
            _plan.RunStatus = EPlanRunStatus.ReadyToRun;
        }
    }
}
