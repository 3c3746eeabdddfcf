using System;
using Seagull.BtSystem;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.Support;
using Seagull.Framework.Threading;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Runs queued maintenance plans one at a time on the worker thread. Each plan is a backup,
    /// backup-and-delete, delete, purge or restore.
    /// </summary>
    class DbMaintenanceWorker : IThreadWorker
    {
        // queue of items to be processed
        private ThreadMessageQueue<DbMaintenancePlan> m_messages =
            new ThreadMessageQueue<DbMaintenancePlan>();

        // worker property: time of actual start of currently running plan
        // set to a NULL (cannot equal) value when no plan is executing
        DateTime m_startTime = DbMaintenanceInfo.UninitializedTime;
        // lock guarding status and error message properties also
        // access to the m_startTime to update m_lastStatusTime
        object m_propLock = new object();

        /// <summary>
        /// Reports zero while no plan is running. Otherwise it reports the time since the current
        /// plan began, read under m_propLock so it stays consistent with Execute.
        /// </summary>
        public TimeSpan ElapsedRunTime
        {
            get
            {
                TimeSpan elapsed;
                lock (m_propLock)
                {
                    if (DbMaintenanceInfo.IsUninitialized(m_startTime))
                        elapsed = TimeSpan.Zero;
                    else
                        elapsed = DateTime.Now - m_startTime;
                }
                return elapsed;
            }
        }
        string m_sError = string.Empty;
        public string ErrorMessage
        {
            get
            {
                string sError;
                lock (m_propLock)
                {
                    sError = m_sError;
                }
                return sError;
            }
            set
            {
                lock (m_propLock)
                {
                    m_sError = value;
                }
            }
        }
        // queue a plan to the worker thread for execution
        public void QueuePlan(DbMaintenancePlan plan)
        {
            // set the status before it goes in the queue
            plan.RunStatus = EPlanRunStatus.Queued;
            // RunStatus is set before Send, so the worker never sees a plan whose status is still
            // unset.
            m_messages.Send(plan);
        }
        /// <summary>
        /// A plan that was deferred because the database was locked is held here between calls.
        /// Execute retries it before taking anything new from the queue.
        /// </summary>
        DbMaintenancePlan m_readyPlan;
        public bool NeedsReset
        {
            get { return false; }
        }
        public bool Initialize(TemplateThread context)
        {
            // The thread wakes on this handle whenever a message is sent to the queue.
            context.AddWaitHandle(m_messages.MessageAvailable, false);
            return true;
        }

        public bool Execute(TemplateThread context)
        {
            // the worker thread receives this message with a queued plan
            bool bMsgReceived = false;
            bool bIsBusy = false;
            // A new plan is taken from the queue only when no deferred plan is waiting.
            if (m_readyPlan == null)
            {
                // get the all or nothing job from the presenter
                m_readyPlan = this.m_messages.Receive();
                // This marks the plan as newly received. The attempt-time and status updates below
                // run once per plan, not on each retry of a deferred plan.
                bMsgReceived = true;
            }
            // no plan is ready to run
            if (m_readyPlan == null)
                return true;
            // set the worker property of start time for a plan
            // it is used to count down to estimated end time
            DateTime dtStart = DateTime.Now;
            // The error is cleared and the start time is set together, so readers of
            // ElapsedRunTime and ErrorMessage never see them mixed between runs.
            lock (m_propLock)
            {
                m_sError = string.Empty;
                m_startTime = dtStart;
            }
            try
            {
                bool bOperationStatus = true;
                // the plan just received also needs to record time
                // since it comes from memory into the worker thread
                if ((bMsgReceived == true) && (m_readyPlan.IsOneShot == false))
                {
                    // One-shot plans have no schedule, so only recurring plans record an attempt
                    // time.
                    m_readyPlan.LastAttemptTime =
                        RemoteMaintenanceCalc.Instance.ToRemoteUTC(DateTime.UtcNow);
                    m_readyPlan.UpdateLastAttemptTime();
                }
                // get the most current view of the maintenance state
                DbMaintenanceOwner ownerInfo = DbMaintenanceOwner.Instance;
                // Refresh must come before IsLocked is read, or the lock state may be stale.
                ownerInfo.Refresh(); // ASSERT: cached state of lock available
                bIsBusy = ownerInfo.IsLocked;
                // Returning here still runs finally. Because bIsBusy is true, the plan stays in
                // m_readyPlan and keeps its status, and it is retried on the next call.
                if (bIsBusy)
                    return true;
                // update the status of the plan to "In Progress"
                if (bMsgReceived == true)
                {
                    m_readyPlan.ErrorMessage = string.Empty;
                    m_readyPlan.RunStatus = EPlanRunStatus.Running;
                }
                LogStartMessage(dtStart);
                // dispach the type of maintenace to be done
                if (m_readyPlan.IsBackup)
                {
                    bOperationStatus = PerformBackup(m_readyPlan);
                }
                else if (m_readyPlan.IsBackupAndDelete)
                {
                    bOperationStatus = PerformBackupDelete(m_readyPlan);
                }
                else if (m_readyPlan.IsPurge)
                {
                    bOperationStatus = PerformPurge(m_readyPlan);
                }
                else if (m_readyPlan.PlanType == EMaintenanceTypes.RestoreDb)
                {
                    // A normal restore does not force multi-user mode. Only the failure path below
                    // does that.
                    bOperationStatus = PerformRestore(m_readyPlan, false/*multiuser*/);
                }
                // save and update the passed state
                m_readyPlan.Passed = bOperationStatus;
                // re-schedule if it's not explicit
                // but we save last attempt time anyway for feedback
                if (m_readyPlan.IsOneShot == false)
                    m_readyPlan.UpdateLastSuccessValues(bOperationStatus);
                // A plan that matches no type above still counts as passed and is logged as
                // completed.
                LogCompletedMessage(m_readyPlan);
            }
            catch (Exception ex)
            {
                // The exception text replaces any message set earlier, such as a lock-failure
                // message.
                m_readyPlan.ErrorMessage =
                    DataServiceTrace.ExceptionCompositeMessage(ex);
                DataServiceTrace.TraceError(
                    MsgNum.Message10107, BtStrings.IDS_MAINTENANCETASKFAIL, ex);
                // Only recurring plans record success values. A throw counts as a failure.
                if (m_readyPlan.IsOneShot == false)
                    m_readyPlan.UpdateLastSuccessValues(false/*status failed*/);
                // restore is not automatic, but manual
                // thus we cannot count on the system to re-initialize for us
                if (m_readyPlan.PlanType == EMaintenanceTypes.RestoreDb)
                {
                    // do a forced reset multi user
                    PerformRestore(m_readyPlan, true/*force set multiuser mode*/);
                }
            }
            finally
            {
                // pass or fail the plan has finished
                if (m_readyPlan != null)
                {
                    // but not if "Busy" which is deferred but queued
                    if (!bIsBusy)
                    {
                        // Both the passed and failed paths end here. Clearing m_readyPlan lets the
                        // next call take a new plan from the queue.
                        m_readyPlan.RunStatus = EPlanRunStatus.Completed;
                        m_readyPlan = null; // delete the member copy of queued obj
                    }
                }
                // reset the worker properties
                lock (m_propLock)
                {
                    // Runs on every path, including the busy deferral, so ElapsedRunTime falls
                    // back to zero between attempts.
                    m_startTime = DbMaintenanceInfo.UninitializedTime;
                }
            }
            return true;
        }
        public bool Reset(TemplateThread context)
        {
            ErrorMessage = string.Empty;
            m_messages.Clear();
            // Pending plans are dropped, including any not yet started.
            return false;
        }

        public bool Shutdown(TemplateThread context)
        {
            m_messages.Clear();
            return false;
        }

        public void OnException(Exception ex)
        {
            // Covers exceptions that escape Execute, such as one thrown by Receive, which the try
            // block does not catch.
            ErrorMessage = DataServiceTrace.ExceptionCompositeMessage(ex);
            DataServiceTrace.TraceError(MsgNum.Message10107,
                BtStrings.IDS_MAINTENANCETASKFAIL, ex);
        }
        // wrap the stale record maintenance and purge in a command object
        // as well as notification to clients who exist in a distributed
        // deployment
        private bool PerformPurge(DbMaintenancePlan plan)
        {
            // create the command object
            DbMaintenanceCommand command =
                new DbMaintenanceCommand((plan.PlanType == EMaintenanceTypes.Purge)
                    ? DbMaintenanceCommandType.Purge
                    : DbMaintenanceCommandType.Delete);
            // assign the properties for the method you are calling
            if (plan.PlanType != EMaintenanceTypes.Purge)
            {
                // Age and category filters apply only to delete-records. A full purge takes no
                // parameters.
                command.Categories = plan.Categories;
                command.OlderThan = plan.StaleCount;
                command.OlderThanUnits = plan.StaleUnits;
            }
            bool bOperationStatus = command.Execute();
            // Caches are cleared whether or not the command succeeded, since a partial run may
            // still have changed data.
            DataServiceSingleton.ClearAllCaches();
            // notify any clients in client-side database mode that they must clear caches
            if (bOperationStatus && (plan.PlanType == EMaintenanceTypes.Purge))
            {
                var notifier = SDSNotifier.Instance;
                // Clients are told only after a successful full purge. A record delete does not
                // notify them.
                notifier.NotifyClients(42);
            }
            // When the database maintenance lock is held elsewhere, the message names the host
            // that holds it.
            if (!bOperationStatus && command.IsLockFailure)
            {
                plan.ErrorMessage = string.Format(BtStrings.IDS_ERR_MAINTENANCE_RUNNING, command.LockHost);
            }
            return bOperationStatus;
        }
        private bool PerformBackup(DbMaintenancePlan plan)
        {
            bool bOperationStatus = true;
            // An empty file means the default device path.
            if (string.IsNullOrEmpty(plan.BackupDevice))
                plan.BackupDevice = DbMaintenanceManager.Instance.GetDefaultBackupFile(plan);
            // validate the file name
            if (string.IsNullOrEmpty(plan.BackupDevice))
            {
                DataServiceTrace.TraceError(
                    MsgNum.Message10104, "BarTender System Maintenance",
                    BtStrings.IDS_NULL_BACKUP_FILE);
                // A plan with no backup target fails without creating a command.
                return false;
            }
            // create the command object
            DbMaintenanceCommand command = new DbMaintenanceCommand(DbMaintenanceCommandType.Backup);
            DbProviderProperties dbProps = DbProviderProperties.Instance;
            command.AssignConnectionString(plan.ConnectionString);
            // The name from the connection string is used first, then the plan's DbName, then the
            // provider's default database.
            if (string.IsNullOrEmpty(command.DatabaseName))
                command.DatabaseName = string.IsNullOrEmpty(plan.DbName) ? dbProps.DatabaseName : plan.DbName;
            command.DeviceName = plan.BackupDevice;
            command.IsDifferential = plan.Differential;
            command.IsTape = plan.UseTape;
            // Serialized file names apply only to recurring plans. A one-shot backup always writes
            // to the exact device name.
            command.FileSerialized = (plan.IsOneShot == false) && plan.FilesSerialized;
            bOperationStatus = command.Execute();
            if (!bOperationStatus && command.IsLockFailure)
            {
                plan.ErrorMessage = string.Format(BtStrings.IDS_ERR_MAINTENANCE_RUNNING, command.LockHost);
            }
            return bOperationStatus;
        }
        private bool PerformBackupDelete(DbMaintenancePlan plan)
        {
            bool bOperationStatus = true;
            // An empty file means the default device path.
            if (string.IsNullOrEmpty(plan.BackupDevice))
                plan.BackupDevice = DbMaintenanceManager.Instance.GetDefaultBackupFile(plan);
            // validate the file name
            if (string.IsNullOrEmpty(plan.BackupDevice))
            {
                DataServiceTrace.TraceError(
                    MsgNum.Message10104, "BarTender System Maintenance",
                    BtStrings.IDS_NULL_BACKUP_FILE);
                return false;
            }
            // create the command object
            // We use new "Backup and Delete" command extension combined into datase object
            DbMaintenanceCommand command = new DbMaintenanceCommand(DbMaintenanceCommandType.BackupDelete);
            DbProviderProperties dbProps = DbProviderProperties.Instance;
            command.AssignConnectionString(plan.ConnectionString);
            if (string.IsNullOrEmpty(command.DatabaseName))
                command.DatabaseName = string.IsNullOrEmpty(plan.DbName) ? dbProps.DatabaseName : plan.DbName;
            command.DeviceName = plan.BackupDevice;
            command.IsDifferential = plan.Differential;
            command.IsTape = plan.UseTape;
            command.FileSerialized = (plan.IsOneShot == false) && plan.FilesSerialized;
            command.Categories = plan.Categories;
            command.OlderThan = plan.StaleCount;
            command.OlderThanUnits = plan.StaleUnits;
            bOperationStatus = command.Execute();
            if (!bOperationStatus && command.IsLockFailure)
            {
                plan.ErrorMessage = string.Format(BtStrings.IDS_ERR_MAINTENANCE_RUNNING, command.LockHost);
            }
            // Unlike purge, the caches are cleared after the lock-failure message is set, and
            // clients are never notified.
            DataServiceSingleton.ClearAllCaches();
            return bOperationStatus;
        }
        private bool PerformRestore(DbMaintenancePlan plan, bool bIsResetMultiUser)
        {
            bool bOperationStatus = true;
            // validate the file name
            if (string.IsNullOrEmpty(plan.BackupDevice))
            {
                DataServiceTrace.TraceError(
                    MsgNum.Message10105, "BarTender System Maintenance",
                    BtStrings.IDS_NULL_BACKUP_FILE);
                return false;
            }
            // create the command object
            DbRestoreCommand command = new DbRestoreCommand();
            // set the database and the file name (attached backup after backup and delete
            // is saved in the plan object)
            DbProviderProperties dbProps = DbProviderProperties.Instance;
            // The restore always targets the provider's configured database, not plan.DbName or
            // the connection string.
            command.DatabaseName = dbProps.DatabaseName;
            command.DeviceName = plan.BackupDevice;
            // set database single user mode if this is part of a repair
            // other ops such as restore should no affect the state of multiuser db
            command.ResetMultiUserMode = bIsResetMultiUser;
            bOperationStatus = command.Execute();
            // The backup was taken under the maintenance lock, which comes back with the database.
            if (bOperationStatus && !bIsResetMultiUser)
                DbMaintenanceOwner.Instance.LockMaintenance(false, true);
            return bOperationStatus;
        }
        // log messages when maintenance begins for any type of backup to track when the tasks
        // are actually executing physically
        private void LogStartMessage(DateTime dtStart)
        {
            // log messages to event log service - any issues with service
            // will prevent us from a complete functional
            // status.  But it's still an important event to track.
            try
            {
                // Local time is used here, while LastAttemptTime is stored as remote UTC.
                string sDetail = string.Format(BtStrings.IDS_MAINTENANCE_STARTED,
                  dtStart.ToLongDateString() + " " + dtStart.ToLongTimeString());
                DataServiceTrace.TraceInformation(MsgNum.Message10109,
                    "BarTender System Maintenance", sDetail);
            }
            catch (Exception){}
        }
        // log messages when maintenance ends for any type of backup
        private void LogCompletedMessage(DbMaintenancePlan plan)
        {
            // log messages to event log service - any issues with service
            // will prevent us from a complete functional
            // status.  But it's still an important event to track.
            try
            {
                DateTime dtEnd = DateTime.Now;
                string sMessage; // complete message, but with no last access date
                string sStatusMsg = string.Empty; // sent to the service programming host
                string sAdditionalMsg = string.Empty; // gives detail to the client
                // display in the event log the type of plan that completed
                MsgNum wMsgNum;
                // Types not listed in the switch leave wMsgNum as 10122 and the status text empty.
                if (plan.Passed)
                {
                    wMsgNum = MsgNum.Message10122;
                    // change this to reflect the type of operation
                    switch (plan.PlanType)
                    {
                        // A plain backup has no extra detail for the completion line, so
                        // sAdditionalMsg stays empty.
                        case EMaintenanceTypes.Backup:
                            sStatusMsg = string.Format(BtStrings.IDS_BACKUP_SUCCESS,
                                plan.DbName, // target
                                plan.DbSource, // source
                                plan.FileLocation // filename doing things with
                                );
                            // sAdditionalMsg is add/del count and target source DB
                            wMsgNum = MsgNum.Message10122;
                            break;
                        case EMaintenanceTypes.BackupDelete:
                            sStatusMsg = string.Format(BtStrings.IDS_BACKUP_SUCCESS,
                                plan.DbName, // target
                                plan.DbSource, // source
                                plan.FileLocation + "\r\n" + // filename doing things with
                                string.Format(BtStrings.IDS_DELETE_OLDER_COMPLETE,
                                    plan.StaleCount, // n count for older than
                                    plan.GetStaleUnitsString(), // days/months/years etc ...
                                    plan.DbName, // target
                                    plan.DbSource)); // source
                            // sAdditionalMsg is add/del count and target source DB
                            sAdditionalMsg = string.Format(
                                BtStrings.IDS_MAINTENANCE_DETAIL_MSG,
                                plan.StaleCount, // n count for older than
                                plan.GetStaleUnitsString(), // days/months/years etc ...
                                BtStrings.IDS_ARCHIVED_AND_DELETED);
                            wMsgNum = MsgNum.Message10123;
                            break;
                        case EMaintenanceTypes.Delete:
                            sStatusMsg = string.Format(BtStrings.IDS_DELETE_OLDER_COMPLETE,
                                plan.StaleCount, // n count for older than
                                plan.GetStaleUnitsString(), // days/months/years etc ...
                                plan.DbName, // target
                                plan.DbSource); // source
                            // sAdditionalMsg is add/del count and target source DB
                            sAdditionalMsg = string.Format(
                                BtStrings.IDS_MAINTENANCE_DETAIL_MSG,
                                plan.StaleCount, // n count for older than
                                plan.GetStaleUnitsString(), // days/months/years etc ...
                                BtStrings.IDS_DELETED);
                            wMsgNum = MsgNum.Message10124;
                            break;
                        case EMaintenanceTypes.Purge:
                            // not a stale record purge
                            sStatusMsg = string.Format(BtStrings.IDS_PURGE_COMPLETE,
                                plan.DbName, // target
                                plan.DbSource); // source
                            wMsgNum = MsgNum.Message10125;
                            break;
                        case EMaintenanceTypes.RestoreDb:
                            sStatusMsg = string.Format(BtStrings.IDS_RESTORE_SUCCESS,
                                plan.DbName, // target
                                plan.DbSource, // source
                                plan.FileLocation // filename doing things with
                                );
                            wMsgNum = MsgNum.Message10126;
                            break;
                    }
                    DataServiceTrace.TraceInformation(wMsgNum,
                        "BarTender System Maintenance", sStatusMsg);
                    // tweak the wMsgNum pass log order
                    // the eventlog displaing them chronocally in the same order
                    // but there's the timing descrepancy:
                    // back sends message with current time stamp, log is 5 seconds later ..
                    // better to have the back done message show up second in the list
                    System.Threading.Thread.Sleep(1000);
                    sMessage = string.Format(BtStrings.IDS_MAINTENANCE_COMPLETE,
                        dtEnd.ToLongDateString() + " " + dtEnd.ToLongTimeString(), sAdditionalMsg);
                    DataServiceTrace.TraceInformation(MsgNum.Message10110,
                        "BarTender System Maintenance", sMessage);
                }
                else
                {
                    string sOperation = string.Empty;
                    switch (plan.PlanType)
                    {
                        case EMaintenanceTypes.Backup:
                            sOperation = BtStrings.IDS_BACKUP;
                            break;
                        case EMaintenanceTypes.BackupDelete:
                            sOperation = BtStrings.IDS_ARCHIVE_DELETE_RECORDS;
                            break;
                        case EMaintenanceTypes.Delete:
                            sOperation = BtStrings.IDS_DELETE_RECORDS;
                            break;
                        case EMaintenanceTypes.Purge:
                            sOperation = BtStrings.IDS_PURGE;
                            break;
                        case EMaintenanceTypes.RestoreDb:
                            sOperation = BtStrings.IDS_RESTORE_DB;
                            break;
                    }
                    // Failures write a single warning that carries the plan's error text. That
                    // text may be empty if the command failed without a lock failure or an
                    // exception.
                    sMessage = string.Format(BtStrings.IDS_MAINTENANCE_OPERATION_STATUS_FAIL_ERROR_TIMESTAMP,
                        sOperation, dtEnd.ToLongDateString() + " " + dtEnd.ToLongTimeString(),
                        plan.ErrorMessage);
                    DataServiceTrace.TraceWarning(MsgNum.Message10183,
                        "BarTender System Maintenance", sMessage);
                }
            }
            catch (Exception) { }
        }
    }
}
