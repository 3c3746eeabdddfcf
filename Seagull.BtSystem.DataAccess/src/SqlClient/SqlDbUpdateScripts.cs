using System.Collections.Generic;

namespace Seagull.BtSystem.DataAccess.SqlClient
{
    /// <summary>
    /// The SQL Server schema updates. Each installed version is a row of DbSchemaUpdates, which
    /// SpGetDBVersion reports the highest of; the create script (sql/BtSystemDb.sql) installs the
    /// current version, and the updates bring an older database up to it.
    /// </summary>
    public class SqlDbUpdateScripts : IDbUpdateScripts
    {
        public const int CurrentSchemaVersion = 150;

        private readonly Dictionary<int, List<DbUpdateSql>> m_updates = new Dictionary<int, List<DbUpdateSql>>();

        public SqlDbUpdateScripts()
        {
            // 150: the maintenance owner table that the SpDs* procedures keep.
            Add(new DbUpdateSql(150,
                "IF OBJECT_ID(N'[dbo].[DsMaintenanceOwner]') IS NULL " +
                "CREATE TABLE [dbo].[DsMaintenanceOwner] ([Id] int NOT NULL PRIMARY KEY, [PrimaryHost] nvarchar(1024) NULL, " +
                "[LockerHost] nvarchar(1024) NULL, [Enabled] int NOT NULL DEFAULT 1, [Locked] int NOT NULL DEFAULT 0, " +
                "[LockTimeUTC] datetime NULL, [HeartbeatTimeUTC] datetime NULL)", false));
            Add(new DbUpdateSql(150,
                "IF NOT EXISTS (SELECT * FROM [dbo].[DsMaintenanceOwner]) " +
                "INSERT INTO [dbo].[DsMaintenanceOwner] ([Id], [Enabled], [Locked]) VALUES (1, 1, 0)", false));
        }

        public List<int> SchemaVersions { get { return new List<int>(m_updates.Keys); } }

        public int MinSchemaVersion
        {
            get
            {
                int min = CurrentSchemaVersion;
                foreach (int version in m_updates.Keys)
                {
                    if (version < min)
                        min = version;
                }
                return min;
            }
        }

        public string UpdateTableName { get { return "DbSchemaUpdates"; } }

        /// <summary>
        /// Returns a row (a non-null scalar) only when it has just created the table.
        /// </summary>
        public string UpdateTableCreationScript
        {
            get
            {
                return "IF OBJECT_ID(N'[dbo].[DbSchemaUpdates]') IS NULL BEGIN " +
                       "CREATE TABLE [dbo].[DbSchemaUpdates] ([Version] int NOT NULL PRIMARY KEY, [InstalledUTC] datetime NOT NULL DEFAULT GETUTCDATE()); " +
                       "SELECT 1 END";
            }
        }

        public string UpdateTableReadScript
        {
            get { return "SELECT [Version] FROM [dbo].[DbSchemaUpdates] ORDER BY [Version]"; }
        }

        /// <summary>
        /// {0} is the version number.
        /// </summary>
        public string UpdateTableInsertScript
        {
            get { return "IF NOT EXISTS (SELECT * FROM [dbo].[DbSchemaUpdates] WHERE [Version] = {0}) INSERT INTO [dbo].[DbSchemaUpdates] ([Version]) VALUES ({0})"; }
        }

        public bool TryGetUpdates(int version, out List<DbUpdateSql> updates)
        {
            return m_updates.TryGetValue(version, out updates);
        }

        private void Add(DbUpdateSql update)
        {
            List<DbUpdateSql> list;
            if (!m_updates.TryGetValue(update.Version, out list))
                m_updates[update.Version] = list = new List<DbUpdateSql>();
            list.Add(update);
        }
    }
}
