// Kinds of maintenance plan. The plan's names and the manager's names stand for the same kinds.
namespace Seagull.BtSystem
{
    public enum EMaintenanceTypes
    {
        Backup,
        BackupThenRecycle = Backup,
        BackupDelete,
        BackupAndRecycle = BackupDelete,
        Delete,
        OnlyPurge = Delete,
        Purge,
        OnlyPurgeHistory = Purge,
        SysPurgeLog = Purge,
        Restore,
        RestoreDb = Restore
    }
}
