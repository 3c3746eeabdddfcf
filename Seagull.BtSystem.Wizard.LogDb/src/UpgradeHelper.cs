using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Wizard.LogDb.Common;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  UpgradeHelper
    //
    //  Upgrades a system database from its schema version to the one the
    //  data service expects: the update scripts of each version in between
    //  (the data access library's), in one transaction in the database that
    //  $(dbname) names, each version then recorded in the update table.
    //
    // *************************************************************************
    internal class UpgradeHelper
    {
        private const string cnsDatabaseToken = "$(dbname)";
        private readonly int m_nCurrentVersion;
        private readonly int m_nExpectedVersion;
        private readonly List<int> m_versions = new List<int>();
        private IDbUpdateScripts m_scripts;

        public UpgradeHelper(int nCurrentVersion, int nExpectedVersion)
        {
            m_nCurrentVersion = nCurrentVersion;
            m_nExpectedVersion = nExpectedVersion;
            Replacements = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Replacements { get; set; }
        public string ConnectionString { get; set; }

        /// <summary>
        /// Finds the versions to apply; false when there is no database to upgrade.
        /// </summary>
        public bool Initialize()
        {
            m_versions.Clear();
            m_scripts = EntityFactory.UpdateScripts;
            if (m_scripts == null || string.IsNullOrEmpty(ConnectionString))
            {
                return false;
            }
            foreach (int nVersion in m_scripts.SchemaVersions)
            {
                if (nVersion > m_nCurrentVersion && nVersion <= m_nExpectedVersion)
                {
                    m_versions.Add(nVersion);
                }
            }
            m_versions.Sort();
            return true;
        }

        public bool Upgrade()
        {
            ProgressReporter progReporter = ProgressReporter.Instance;
            DbCommand command;
            DbConnection connection = SqlServerHelper.PrepareConnection(ConnectionString, true, out command);
            if (connection == null)
            {
                return false;
            }

            // The connection names the server; the updates run in the database the tokens name.
            bool bSuccess = !Replacements.ContainsKey(cnsDatabaseToken) || Run(command, "USE [" + cnsDatabaseToken + "]", 0);
            bSuccess = bSuccess && Run(command, m_scripts.UpdateTableCreationScript, 0);
            foreach (int nVersion in m_versions)
            {
                List<DbUpdateSql> updates;
                if (!bSuccess || !m_scripts.TryGetUpdates(nVersion, out updates))
                {
                    continue;
                }
                foreach (DbUpdateSql update in updates)
                {
                    bSuccess = bSuccess && Run(command, update.Sql, nVersion);
                }
                bSuccess = bSuccess && Run(command,
                    string.Format(CultureInfo.InvariantCulture, m_scripts.UpdateTableInsertScript, nVersion), nVersion);
                progReporter.IncreaseProgressBy(1, null);
            }

            SqlServerHelper.CleanupConnection(connection, command, bSuccess);
            return bSuccess;
        }

        private bool Run(DbCommand command, string sSql, int nVersion)
        {
            if (string.IsNullOrEmpty(sSql))
            {
                return true;
            }
            foreach (KeyValuePair<string, string> token in Replacements)
            {
                sSql = sSql.Replace(token.Key, token.Value ?? string.Empty);
            }
            command.CommandText = sSql;
            return SqlServerHelper.ExecuteDBCommand(command, nVersion, nVersion);
        }
    }
}
