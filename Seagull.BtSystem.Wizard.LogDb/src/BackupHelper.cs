using System;
using System.Data.Common;
using System.IO;
using Seagull.BtSystem.Client;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  BackupHelper
    //
    //  Has the data service back up a database into the database server's
    //  backup folder (the backup runs on the service's side) and follows the
    //  backup plan until it is done.
    //
    // *************************************************************************
    internal class BackupHelper
    {
        private readonly ServiceClientHelper m_clientHelper;
        private int m_nPlanId = DbMaintenanceInfo.UninitializedId;

        public BackupHelper(ServiceClientHelper clientHelper)
        {
            m_clientHelper = clientHelper;
            ErrorMessage = string.Empty;
            BackupFile = string.Empty;
        }

        public string ConnectionString { get; set; }
        public bool Passed { get; private set; }
        public string BackupFile { get; private set; }
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Starts the backup; false when the service did not take it.
        /// </summary>
        public bool Execute()
        {
            Exception ex = null;
            ServerStatelessConnection dsc = m_clientHelper == null ? null : m_clientHelper.DataServiceConnection;
            if (dsc == null)
            {
                return false;
            }
            string sFolder = dsc.GetBackupPath(ConnectionString, ref ex);
            if (string.IsNullOrEmpty(sFolder))
            {
                ErrorMessage = ex == null ? string.Empty : ex.Message;
                return false;
            }
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = ConnectionString;
            object database;
            string sName = builder.TryGetValue("Initial Catalog", out database) ? Convert.ToString(database) : "BtSystem";
            m_nPlanId = dsc.Backup(ConnectionString, Path.Combine(sFolder, sName + ".bak"), false, ref ex);
            if (ex != null)
            {
                ErrorMessage = ex.Message;
            }
            return !DbMaintenanceInfo.IsUninitializedId(m_nPlanId) && m_nPlanId != int.MaxValue;
        }

        /// <summary>
        /// True once the plan has left the queue; Passed, BackupFile and ErrorMessage then hold
        /// its outcome.
        /// </summary>
        public bool IsComplete()
        {
            Exception ex = null;
            DbMaintenanceInfo info = m_clientHelper.DataServiceConnection.GetQueuedPlanInfo(m_nPlanId, ref ex);
            if (info == null)
            {
                Passed = false;
                ErrorMessage = ex == null ? string.Empty : ex.Message;
                return true;
            }
            if (DbMaintenanceInfo.IsInProcess(info.RunStatus))
            {
                return false;
            }
            Passed = info.Passed;
            BackupFile = info.File;
            ErrorMessage = info.ErrorMessage;
            return true;
        }
    }
}
