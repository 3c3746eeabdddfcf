// Remote interface of the data service's database maintenance (backup, restore, purge, plans).
using System;

namespace Seagull.BtSystem
{
    public interface IMaintainDb
    {
        bool IsPrimaryMaintenanceHost { get; }
        int Backup(string sConnectionString, string sBackupFile, bool bIsDifferential);
        string GetBackupPath(string sConnectionString);
        int Restore(string sBackupFile);
        int Purge();
        bool InitializeAsMaintenancePrimary(bool enableMaintenance);
        bool BecomeMaintenancePrimary(bool useForce);
        bool EnableMaintenance(bool bOnOff);
        bool IsValidPlanId(int ID);
        bool IsPlanComplete(int planID);
        /// <summary>
        /// hostName is an out parameter, so it is assigned on every normal return, including when
        /// the method gives false.
        /// </summary>
        bool IsMaintenanceRunning(out string hostName);
        bool IsMaintenanceEnabled();
        EPlanRunStatus GetPlanRunStatus(int planID);
        DbMaintenanceInfo GetQueuedPlanInfo(int planID);
        DbMaintenanceInfo GetScheduledPlanInfo(int planID, int timeout);
        int RunMaintenanceImmediate();
        void RefreshMaintenancePlans(bool readTask);
        void GetMaintenanceServerTimes(out DateTime ServerUTC, out DateTime ServerLocal);
    }
}
