using System.Data.Common;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Schema version checks against the oldest version the update scripts start from.
    /// </summary>
    public static class VersionHelper
    {
        /// <summary>
        /// Returns the schema version; throws DbSchemaVersionException when it can't be read or is
        /// older than EntityFactory.UpdateScripts.MinSchemaVersion.
        /// </summary>
        public static int CheckVersion(DbConnection connection)
        {
            int version;
            string errMsg;
            if (!DbSchemaVersion.GetVersion(connection, out version, out errMsg))
                throw new DbSchemaVersionException(errMsg);
            int minVersion = EntityFactory.UpdateScripts.MinSchemaVersion;
            if (version < minVersion)
                throw new DbSchemaVersionException(string.Format("The database schema version {0} is older than {1}", version, minVersion));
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
