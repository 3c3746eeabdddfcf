/*
 * Sorts SQL Server error numbers into groups by comparing them against the named integer constants
 * in the nested SQLWin32ErrorCodes class. IsNoConnectionError tests a fixed list, IsDuplicateError
 * matches one code, and IsDeadlockError matches two lock codes. Changing a classification means
 * editing the list of constant names in that predicate.
 */
namespace Seagull.BtSystem.DataAccess.SqlClient
{
    public static class SQLServerError
    {
        // see http://msdn.microsoft.com/en-us/library/cc645905.aspx
        public static bool IsNoConnectionError(int error)
        {
            // Returns true when the number equals any listed constant. The list includes lock
            // codes such as LK_VICTIM (1205), so 1205 returns true here and also from
            // IsDeadlockError; a caller that checks both predicates sees both as true.
            return
              (error == SQLWin32ErrorCodes.ERROR_BAD_NAME) ||
              (error == SQLWin32ErrorCodes.ERROR_FILE_NOT_FOUND) ||
              (error == SQLWin32ErrorCodes.ERROR_BAD_NETPATH) ||
              (error == SQLWin32ErrorCodes.ERROR_NETNAME_DELETED) ||
              (error == SQLWin32ErrorCodes.WSAECONNREFUSED) ||
              (error == SQLWin32ErrorCodes.NOALLOCPG) ||
              (error == SQLWin32ErrorCodes.NO_MORE_SPACE_IN_FG) ||
              (error == SQLWin32ErrorCodes.LK_NOT) ||
              (error == SQLWin32ErrorCodes.LK_OUTOF) ||
              (error == SQLWin32ErrorCodes.LK_VICTIM) ||
              (error == SQLWin32ErrorCodes.DMPIO_BUFFER_OVERFLOW) ||
              (error == SQLWin32ErrorCodes.DBCC4_TABLE_LOCK_TIMEOUT_EXCEEDED) ||
              (error == SQLWin32ErrorCodes.EXCHNGSTART_ERR) ||
              (error == SQLWin32ErrorCodes.LOG_IS_FULL) ||
              (error == SQLWin32ErrorCodes.MSSQL_ERROR_10060) ||
              (error == SQLWin32ErrorCodes.MSSQL_ERROR_11001) ||
              (error == SQLWin32ErrorCodes.MSSQL_ERROR_233) ||
              (error == SQLWin32ErrorCodes.NOSYSMEM) ||
              (error == SQLWin32ErrorCodes.BUF_LONG_IO) ||
              (error == SQLWin32ErrorCodes.DB_IS_SHUTDOWN) ||
              (error == SQLWin32ErrorCodes.MSSQL_ERROR_948) ||
              (error == SQLWin32ErrorCodes.MSSQL_ERROR_4060) ||
              (error == SQLWin32ErrorCodes.MSSQL_ERROR_87) ||
              (error == SQLWin32ErrorCodes.MSSQL_ERROR_18456);
        }

        public static bool IsDuplicateError(int error)
        {
            // Only MSSQL_ERROR_2627 counts as a duplicate; any other number returns false.
            return error == SQLWin32ErrorCodes.MSSQL_ERROR_2627;
        }

        public static bool IsDeadlockError(int error)
        {
            // True for LK_VICTIM (1205) or LK_TIMEOUT (1222). LK_TIMEOUT is not in the
            // IsNoConnectionError list, so 1222 is reported only as a deadlock.
            return
                error == SQLWin32ErrorCodes.LK_VICTIM ||
                error == SQLWin32ErrorCodes.LK_TIMEOUT;
        }

        /// <summary>
        /// Plain int constants, so they compare directly with an error number. ERROR_BAD_NAME is
        /// -1, so passing -1 makes IsNoConnectionError return true.
        /// </summary>
        public static class SQLWin32ErrorCodes
        {
            public const int ERROR_BAD_NAME = -1;
            public const int ERROR_FILE_NOT_FOUND = 2;
            public const int ERROR_BAD_NETPATH = 53;
            public const int ERROR_NETNAME_DELETED = 64;
            public const int WSAECONNREFUSED = 10061;
            public const int NOALLOCPG = 1101;
            public const int NO_MORE_SPACE_IN_FG = 1105;
            public const int LK_NOT = 1203;
            public const int LK_OUTOF = 1204;
            public const int LK_VICTIM = 1205;
            public const int LK_TIMEOUT = 1222;
            public const int DMPIO_BUFFER_OVERFLOW = 3260;
            public const int DBCC4_TABLE_LOCK_TIMEOUT_EXCEEDED = 5245;
            public const int MEMGRANT_ERR = 8651;
            public const int OPTIMIZER_STACK_OVERFLOW_ERR = 8621;
            public const int EXCHNGSTART_ERR = 8642;
            public const int COST_TOO_HIGH = 8649;
            public const int LOG_IS_FULL = 9002;
            public const int MSSQL_ERROR_10060 = 10060;
            public const int MSSQL_ERROR_11001 = 11001;
            public const int MSSQL_ERROR_233 = 233;
            public const int NOSYSMEM = 701;
            public const int NO_BUFS = 802;
            public const int BUF_LONG_IO = 833;
            public const int DB_IS_SHUTDOWN = 945;
            public const int MSSQL_ERROR_948 = 948;
            public const int MSSQL_ERROR_4060 = 4060;
            public const int MSSQL_ERROR_87 = 87;
            public const int MSSQL_ERROR_18456 = 18456;
            public const int MSSQL_ERROR_2627 = 2627;

        }
    }
}
