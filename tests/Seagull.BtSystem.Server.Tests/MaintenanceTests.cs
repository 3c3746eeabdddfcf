using System;
using System.IO;
using System.Threading;
using Seagull.BtSystem.Client;
using Xunit;

namespace Seagull.BtSystem.Server.Tests
{
    [Collection("Service")]
    public class MaintenanceTests
    {
        private readonly ServiceFixture m_service;

        public MaintenanceTests(ServiceFixture service)
        {
            m_service = service;
        }

        /// <summary>
        /// Plans run asynchronously. int.MaxValue means the service refused because it is busy with
        /// maintenance, and an uninitialized id means nothing was queued. Polling every 100 ms up
        /// to 900 times waits about 90 seconds.
        /// </summary>
        private DbMaintenanceInfo WaitForPlan(ServerStatelessConnection dsc, int planId)
        {
            Assert.True(int.MaxValue != planId, "the service is busy with maintenance");
            Assert.False(DbMaintenanceInfo.IsUninitializedId(planId), "no plan was queued");
            Exception ex = null;
            IMaintainDb maint = m_service.Services().GetMaintenance();
            for (int i = 0; i < 900 && !maint.IsPlanComplete(planId); i++)
                Thread.Sleep(100);
            Assert.True(maint.IsPlanComplete(planId), "the plan did not complete");
            DbMaintenanceInfo info = dsc.GetQueuedPlanInfo(planId, ref ex);
            Assert.Null(ex);
            return info;
        }

        /// <summary>
        /// Event times are stored as tick counts, in both EventDateTime and EventUTC.
        /// </summary>
        private static long Ticks(DateTime utc)
        {
            return utc.Ticks;
        }

        [Fact]
        public void BackupWritesTheBackupFile()
        {
            ServerStatelessConnection dsc = m_service.Connect();
            string file = Path.Combine(m_service.WorkFolder, "Backup.bak");
            Exception ex = null;
            // Backup only queues a plan and returns its id.
            int id = dsc.Backup(string.Empty, file, false, ref ex);
            DbMaintenanceInfo info = WaitForPlan(dsc, id);
            Assert.True(info.Passed, info.ErrorMessage);
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void BackupAfterAFailedBackupWritesTheBackupFile()
        {
            ServerStatelessConnection dsc = m_service.Connect();
            Exception ex = null;
            // A backup into a folder that does not exist fails. The next backup must still pass,
            // so a failed plan must not block the queue.
            Assert.False(WaitForPlan(dsc, dsc.Backup(string.Empty, Path.Combine(m_service.WorkFolder, "NoSuchFolder", "x.bak"), false, ref ex)).Passed);
            string file = Path.Combine(m_service.WorkFolder, "AfterFailure.bak");
            DbMaintenanceInfo info = WaitForPlan(dsc, dsc.Backup(string.Empty, file, false, ref ex));
            Assert.True(info.Passed, info.ErrorMessage);
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void SubmittedDailyPlanRunsNextAtItsTimeOfDay()
        {
            ServerStatelessConnection dsc = m_service.Connect();
            XmlDataService options = dsc.GetDataServiceOptions(true, -1);
            options.Maintenance.Tasks[0].Recurrence = EMaintenancePeriods.Days;
            // Only the time of day counts. The year 2000 date part plays no part in the expected
            // next run.
            options.Maintenance.Tasks[0].Time = new DateTime(2000, 1, 1, 5, 30, 0);
            Exception ex = null;
            Assert.True(dsc.SetDataServiceOptions(options, ref ex));
            IMaintainDb maint = m_service.Services().GetMaintenance();
            DbMaintenanceInfo info = null;
            // New options are picked up asynchronously. This polls up to 100 times at 100 ms,
            // about 10 seconds, until the scheduled plan shows Days.
            for (int i = 0; i < 100 && (info == null || info.Recurrence != EMaintenancePeriods.Days); i++)
            {
                Thread.Sleep(100);
                info = maint.GetScheduledPlanInfo(0, 30);
            }
            // The next 05:30, on the database server's clock (which differs from this one by its
            // offset, a fraction of a second here).
            DateTime next = DateTime.Today.AddHours(5.5);
            // Once 05:30 has passed today, the next run is tomorrow: at 09:00 the expected time is
            // 05:30 the next day.
            if (next <= DateTime.Now)
                next = next.AddDays(1);
            // NextRunTime is UTC, and the one-second margin absorbs the clock offset.
            Assert.InRange(info.NextRunTime, next.ToUniversalTime().AddSeconds(-1), next.ToUniversalTime().AddSeconds(1));
        }

        [Fact]
        public void RunNowDeletesTheRecordsOlderThanThePlanAge()
        {
            ServerStatelessConnection dsc = m_service.Connect();
            // The plan age must lie between 1 and 60 days, so one row is removed and one kept.
            // Applications 901 and 902 tell them apart.
            DateTime old = DateTime.UtcNow.AddDays(-60);
            DateTime recent = DateTime.UtcNow.AddDays(-1);
            string insert = "INSERT INTO [dbo].[ScSecurityEvents] ([Application], [Permission], [EventDateTime], [EventUTC]) VALUES (@p0, 1, @p1, @p1)";
            m_service.Query(insert, 901, Ticks(old));
            m_service.Query(insert, 902, Ticks(recent));
            Exception ex = null;
            int id = dsc.RunMaintenanceImmediate(ref ex);
            Assert.True(ex == null, ex == null ? "" : ex.ToString());
            DbMaintenanceInfo info = WaitForPlan(dsc, id);
            Assert.True(info.Passed, info.ErrorMessage);
            Assert.Equal(0, Convert.ToInt32(m_service.Scalar("SELECT COUNT(*) FROM [dbo].[ScSecurityEvents] WHERE [Application] = 901")));
            Assert.Equal(1, Convert.ToInt32(m_service.Scalar("SELECT COUNT(*) FROM [dbo].[ScSecurityEvents] WHERE [Application] = 902")));
        }

        [Fact]
        public void PurgeRemovesAllLoggedRecords()
        {
            ServerStatelessConnection dsc = m_service.Connect();
            m_service.Query("INSERT INTO [dbo].[ScSecurityEvents] ([Application], [Permission], [EventDateTime], [EventUTC]) VALUES (903, 1, @p0, @p0)", DateTime.UtcNow.Ticks);
            Exception ex = null;
            DbMaintenanceInfo info = WaitForPlan(dsc, dsc.Purge(ref ex));
            Assert.True(info.Passed, info.ErrorMessage);
            // Purge empties the whole table, whatever the application or age, which also clears
            // rows that other tests in the collection wrote.
            Assert.Equal(0, Convert.ToInt32(m_service.Scalar("SELECT COUNT(*) FROM [dbo].[ScSecurityEvents]")));
        }

        [Fact]
        public void RestoreOfAMissingBackupFails()
        {
            ServerStatelessConnection dsc = m_service.Connect();
            Exception ex = null;
            // A missing backup file yields a queued plan that fails, not an immediate error.
            int id = dsc.Restore(Path.Combine(m_service.WorkFolder, "NoSuchBackup.bak"), ref ex);
            DbMaintenanceInfo info = WaitForPlan(dsc, id);
            Assert.False(info.Passed);
        }

        [Fact]
        public void RestoreBringsBackTheBackedUpDatabase()
        {
            ServerStatelessConnection dsc = m_service.Connect();
            string file = Path.Combine(m_service.WorkFolder, "Restore.bak");
            Exception ex = null;
            Assert.True(WaitForPlan(dsc, dsc.Backup(string.Empty, file, false, ref ex)).Passed);
            // This row is added after the backup, so the restore must remove it.
            m_service.Query("INSERT INTO [dbo].[ScSecurityEvents] ([Application], [Permission], [EventDateTime], [EventUTC]) VALUES (904, 1, @p0, @p0)", DateTime.UtcNow.Ticks);
            DbMaintenanceInfo info = WaitForPlan(dsc, dsc.Restore(file, ref ex));
            Assert.True(info.Passed, info.ErrorMessage);
            Assert.Equal(0, Convert.ToInt32(m_service.Scalar("SELECT COUNT(*) FROM [dbo].[ScSecurityEvents] WHERE [Application] = 904")));
            // Maintenance must still run against the restored database.
            info = WaitForPlan(dsc, dsc.RunMaintenanceImmediate(ref ex));
            Assert.True(info.Passed, info.ErrorMessage);
        }

        [Fact]
        public void BackupWithNoFileWritesToTheServersBackupFolder()
        {
            ServerStatelessConnection dsc = m_service.Connect();
            Exception ex = null;
            // With no file given, the backup goes to the server's backup folder as the database
            // name plus ".bak".
            DbMaintenanceInfo info = WaitForPlan(dsc, dsc.Backup(string.Empty, string.Empty, false, ref ex));
            Assert.True(info.Passed, info.ErrorMessage);
            string folder = m_service.Services().GetMaintenance().GetBackupPath(string.Empty);
            Assert.True(File.Exists(Path.Combine(folder, m_service.DbName + ".bak")), folder);
        }

        [Fact]
        public void HostThatTakesOverMaintenanceIsThePrimary()
        {
            IMaintainDb maint = m_service.Services().GetMaintenance();
            // Taking over makes this host the primary, and maintenance is enabled once it
            // initializes as primary.
            Assert.True(maint.BecomeMaintenancePrimary(true));
            Assert.True(maint.IsPrimaryMaintenanceHost);
            Assert.True(maint.InitializeAsMaintenancePrimary(true));
            Assert.True(maint.IsMaintenanceEnabled());
        }

        [Fact]
        public void UnknownPlanHasNoQueuedInfo()
        {
            ServerStatelessConnection dsc = m_service.Connect();
            Exception ex = null;
            // A plan id never queued gives null info and is never complete.
            Assert.Null(dsc.GetQueuedPlanInfo(123456, ref ex));
            Assert.False(m_service.Services().GetMaintenance().IsPlanComplete(123456));
        }
    }
}
