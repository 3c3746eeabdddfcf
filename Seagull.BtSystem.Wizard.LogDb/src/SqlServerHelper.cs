using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.DataAccess.SqlClient;
using Seagull.BtSystem.Wizard.LogDb.Common;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  SqlServerHelper
    //
    //  The wizard's own SQL Server work: open a connection (optionally in a
    //  transaction), run a script block, close with commit or rollback, hide
    //  passwords in logged connection strings, and check the system against
    //  the SQL Server installer's requirements.
    //
    // *************************************************************************
    internal static class SqlServerHelper
    {
        public static bool ExecuteDBCommand(DbCommand command, int nStartLine, int nEndLine)
        {
            try
            {
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(string.Format(BtStrings.IDS_ERROR_MESSAGE,
                    string.Format("lines {0}-{1}: {2}", nStartLine, nEndLine, ex.Message)));
                return false;
            }
        }

        /// <summary>
        /// An open connection and a command on it (in a new transaction when asked); null when the
        /// connection fails, which is logged.
        /// </summary>
        public static DbConnection PrepareConnection(string sConnection, bool bTransactional, out DbCommand command)
        {
            command = null;
            DbConnection connection = null;
            try
            {
                connection = SqlClassifier.CreateConnection(sConnection);
                connection.Open();
                command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                if (bTransactional)
                {
                    command.Transaction = connection.BeginTransaction();
                }
                return connection;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(string.Format(BtStrings.IDS_ERROR_MESSAGE, ex.Message));
                if (connection != null)
                {
                    connection.Dispose();
                }
                command = null;
                return null;
            }
        }

        public static void CleanupConnection(DbConnection connection, DbCommand command, bool bCommit)
        {
            try
            {
                if (command != null && command.Transaction != null)
                {
                    if (bCommit)
                    {
                        command.Transaction.Commit();
                    }
                    else
                    {
                        command.Transaction.Rollback();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(string.Format(BtStrings.IDS_ERROR_MESSAGE, ex.Message));
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// The connection string with its password shown as ****.
        /// </summary>
        public static string HidePassword(string sConnection)
        {
            if (string.IsNullOrEmpty(sConnection))
            {
                return sConnection;
            }
            return Regex.Replace(sConnection, @"((?:Password|PWD)\s*=\s*)(""[^""]*""|'[^']*'|[^;]*)", "$1****", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// False, with the reason, when the installer's SQL Server release can't run here; an
        /// installer that is not there is left to the missing-file check.
        /// </summary>
        public static bool IsOSCompatible(out string sReason)
        {
            sReason = string.Empty;
            string sInstaller = WizardConfiguration.Instance.SqlInstallerPath;
            if (!System.IO.File.Exists(sInstaller))
            {
                return true;
            }
            CompatibilityResult result = SqlServerProductManager.TestCompatibility(sInstaller);
            if (result == CompatibilityResult.OSSufficient)
            {
                return true;
            }
            sReason = result + ": " + Environment.OSVersion.VersionString;
            return false;
        }
    }
}
