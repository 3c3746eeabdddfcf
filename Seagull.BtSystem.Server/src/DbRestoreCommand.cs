using System;
using System.Data;
using System.Data.Common;
using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Restores the system database from a backup device, on a connection to the server's master
    /// database: the database is set to single user for the restore (the other connections to it
    /// are ended, their transactions rolled back) and back to multi user after it. With
    /// ResetMultiUserMode only the multi user mode is set again (after a failed restore).
    /// </summary>
    internal class DbRestoreCommand : BaseDbCommand
    {
        private const string cnsDatabaseParam = "@database";
        private const string cnsDeviceParam = "@device";

        public DbRestoreCommand()
            : base("RESTORE DATABASE")
        {
        }

        public string DatabaseName { get; set; }
        public string DeviceName { get; set; }
        public bool ResetMultiUserMode { get; set; }

        public override bool Execute()
        {
            if (string.IsNullOrEmpty(DatabaseName))
                return false;
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b.ConnectionString = DbProviderProperties.Instance.ConnectionString;
            b["Initial Catalog"] = "master";
            string db = "[" + DatabaseName.Replace("]", "]]") + "]";
            EntityFactory.ClearConnectionPool();
            using (DbStoredProcedure proc = new DbStoredProcedure(b.ConnectionString, false, false))
            {
                proc.SqlCommandType = CommandType.Text;
                if (!ResetMultiUserMode)
                {
                    if (string.IsNullOrEmpty(DeviceName))
                        return false;
                    proc.Name = "ALTER DATABASE " + db + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE";
                    proc.Execute();
                    try
                    {
                        proc.Name = "RESTORE DATABASE " + cnsDatabaseParam + " FROM DISK = " + cnsDeviceParam + " WITH REPLACE";
                        CreateAddParam(proc, cnsDatabaseParam, ParameterDirection.Input, DatabaseName);
                        CreateAddParam(proc, cnsDeviceParam, ParameterDirection.Input, DeviceName);
                        proc.Execute();
                    }
                    finally
                    {
                        proc.Parameters.Clear();
                        proc.Name = "ALTER DATABASE " + db + " SET MULTI_USER";
                        proc.Execute();
                    }
                }
                else
                {
                    proc.Name = "ALTER DATABASE " + db + " SET MULTI_USER";
                    proc.Execute();
                }
            }
            EntityFactory.ClearConnectionPool();
            return true;
        }
    }
}
