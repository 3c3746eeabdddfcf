/*
 * Kinds of database maintenance command, with None as the zero default.
 */
namespace Seagull.BtSystem.Server {
    public enum DbMaintenanceCommandType {
        None = 0,
        Backup,
        Delete,
        BackupDelete,
        Purge
    }
}
