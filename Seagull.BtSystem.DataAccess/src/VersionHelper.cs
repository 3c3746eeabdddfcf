using System.Data.Common;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Reads a database's schema version for the checks of its callers.
    /// </summary>
    public static class VersionHelper
    {
        /// <summary>
        /// Returns the schema version; throws DbSchemaVersionException when it can't be read.
        /// </summary>
        public static int CheckVersion(DbConnection connection)
        {
            int version;
            string errMsg;
            if (!DbSchemaVersion.GetVersion(connection, out version, out errMsg))
                throw new DbSchemaVersionException(errMsg);
            return version;
        }

        /// <summary>
        /// Returns the schema version, or 0 when it can't be read.
        /// </summary>
        public static int TryCheckVersion(DbConnection connection)
        {
            int version;
            string errMsg;
            return DbSchemaVersion.GetVersion(connection, out version, out errMsg) ? version : 0;
        }
    }
}
