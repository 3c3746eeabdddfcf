using System;
using System.Data;
using System.Data.Common;

using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Retrieves the database server's backup directory.
    /// </summary>
    internal class DbGetBackupPathCommand : BaseDbCommand
    {
        #region - Members -
        string m_sConnectionStr = String.Empty;
        string m_sBackupPath = String.Empty;
        /// <summary>
        /// Stays -1 when the procedure yields no return code, so Execute reports failure in that
        /// case.
        /// </summary>
        int m_result = -1;

        static readonly string cnsPathParam = "@BackupPath";
        static readonly string cnsResultParam = "@returncode";
        /// <summary>
        /// Used when the stored procedure is missing: reads the backup directory straight from the
        /// SQL Server instance registry through an extended procedure, and needs rights to run it
        /// in master.
        /// </summary>
        static readonly string cnsSqlDirect = "EXEC master.dbo.xp_instance_regread N'hkey_local_machine',N'software\\microsoft\\mssqlserver\\mssqlserver',N'backupdirectory', " +
            cnsPathParam + " OUTPUT, 'no_output'";
        #endregion

        #region - Construction -
        /// <summary>
        /// Constructor
        /// </summary>
        public DbGetBackupPathCommand()
            : base("[dbo].[SpGetBackupPath]")
        {
        }
        #endregion

        #region - Public methods -
        /// <summary>
        /// Get the path
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            using (DbStoredProcedure proc = new DbStoredProcedure(m_sConnectionStr, false, false))
            {
                InitializeProcedure(proc);
                if (!proc.Exists())
                {
                    // db does not contain required stored procedure, use a direct query
                    return GetPathDirect(proc);
                }

                // The path parameter is added first and the return code second, because the
                // results below are read back by position 0 and 1.
                AddPathParam(proc);

                // Create return value parameter
                DbParameter resultCode = proc.CreateParameter(cnsResultParam, ParameterDirection.Output);
                resultCode.DbType = DbType.Int32;
                proc.Parameters.Add(resultCode);

                // Execute specified query
                proc.Execute();

                // Get the results back
                if (proc.Parameters.Count > 0 && proc.Parameters[0].Value != null && proc.Parameters[0].Value!=DBNull.Value)
                    m_sBackupPath = proc.Parameters[0].Value.ToString();
                if (proc.Parameters.Count > 1 && proc.Parameters[1].Value != null && proc.Parameters[1].Value!=DBNull.Value)
                    m_result = Int32.Parse(proc.Parameters[1].Value.ToString());

            }
            // Only a positive code from the procedure counts as success; the direct-query path
            // returns through GetPathDirect instead and never sets m_result.
            return m_result > 0;
        }


        /// <summary>
        /// SQL connection string
        /// </summary>
        public string ConnectionString
        {
            get { return m_sConnectionStr; }
            set { m_sConnectionStr = value; }
        }


        /// <summary>
        /// Resulting path
        /// </summary>
        public string BackupPath { get { return m_sBackupPath; } }

        /// <summary>
        /// Return code from procedure
        /// Result = 0: failure
        /// Result > 0: success
        /// </summary>
        public int Result { get { return m_result; } }

        #endregion

        #region - Private methods -
        /// <summary>
        /// Execute a direct SQL command to get the path
        /// </summary>
        /// <param name="proc"></param>
        /// <returns></returns>
        bool GetPathDirect(DbStoredProcedure proc)
        {
            // The fallback query is SQL Server specific, so other providers simply report failure
            // with an empty path.
            if (!EntityFactory.IsSQLServerProvider)
                return false;

            proc.SqlCommandType = CommandType.Text;
            proc.Name = cnsSqlDirect;

            AddPathParam(proc);

            // Execute specified query
            proc.Execute();

            // Get the results back
            if (proc.Parameters.Count > 0 && proc.Parameters[0].Value != null && proc.Parameters[0].Value != DBNull.Value)
                m_sBackupPath = proc.Parameters[0].Value.ToString();

            // Succeeds once the query runs, even if the path comes back NULL and BackupPath stays
            // empty.
            return true;
        }

        /// <summary>
        /// Prepare path database stored procedure for query
        /// </summary>
        /// <param name="proc"></param>
        private void AddPathParam(DbStoredProcedure proc)
        {
            // Create output parameter
            DbParameter path = proc.CreateParameter(cnsPathParam, ParameterDirection.Output);
            path.DbType = DbType.String;
            // Output string parameters need a size; a longer path would be cut to 300 characters.
            path.Size = 300;
            proc.Parameters.Add(path);
        }
        #endregion
    }
}
