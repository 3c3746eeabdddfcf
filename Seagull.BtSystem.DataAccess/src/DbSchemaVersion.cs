using System;
using System.Data;
using System.Threading;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Reads a system database's schema version through its SpGetDBVersion procedure.
    /// </summary>
    public static class DbSchemaVersion
    {
        public const string GetVersionProcedure = "[dbo].[SpGetDBVersion]";

        /// <summary>
        /// Only ever incremented and never reset here, so ErrorsLogged stays true once the first
        /// error is counted.
        /// </summary>
        private static int s_logCount;

        /// <summary>
        /// Whether a schema version error has been logged already.
        /// </summary>
        public static bool ErrorsLogged { get { return s_logCount > 0; } }

        public static void IncrLogCount()
        {
            // Interlocked so that concurrent callers don't lose increments.
            Interlocked.Increment(ref s_logCount);
        }

        /// <summary>
        /// Opens the connection if needed; false with the error text when the version can't be
        /// read.
        /// </summary>
        public static bool GetVersion(IDbConnection connection, out int version, out string errMsg)
        {
            // The outs are set first so that every exit, the catch included, leaves them defined:
            // 0 and empty on failure.
            version = 0;
            errMsg = string.Empty;
            try
            {
                // An already open connection is reused. None is closed here; the caller owns it.
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = GetVersionProcedure;
                    IDbDataParameter prmVersion = command.CreateParameter();
                    prmVersion.ParameterName = "@Version";
                    prmVersion.DbType = DbType.Int32;
                    prmVersion.Direction = ParameterDirection.Output;
                    command.Parameters.Add(prmVersion);
                    IDbDataParameter prmDescription = command.CreateParameter();
                    prmDescription.ParameterName = "@DbDescription";
                    prmDescription.DbType = DbType.String;
                    // Output string parameters need a size. The description is read but never
                    // returned.
                    prmDescription.Size = 100;
                    prmDescription.Direction = ParameterDirection.Output;
                    command.Parameters.Add(prmDescription);
                    command.ExecuteNonQuery();
                    // Without this check, Convert.ToInt32 would throw on DBNull.
                    if (prmVersion.Value == null || prmVersion.Value == DBNull.Value)
                    {
                        errMsg = "The database has no schema version";
                        return false;
                    }
                    version = Convert.ToInt32(prmVersion.Value);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including opening the connection, comes back as false with its
                // message, never as an exception.
                errMsg = ex.Message;
                return false;
            }
        }
    }
}
