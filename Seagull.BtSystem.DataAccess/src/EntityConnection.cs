using System;
using System.Data;
using System.Data.Common;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// A provider connection with the one command and the one transaction that the entities and
    /// procedures built on it share. The command exists before the connection is opened.
    /// </summary>
    public class EntityConnection : IDisposable
    {
        private DbConnection m_connection;
        private DbCommand m_command;
        private DbTransaction m_transaction;
        private bool m_bReusable;

        public EntityConnection(DbConnection connection, bool bReusable)
        {
            m_connection = connection;
            m_bReusable = bReusable;
            m_command = connection.CreateCommand();
        }

        /// <summary>
        /// When set, Open reads the schema version and throws DbSchemaVersionException for a
        /// database older than the update scripts' minimum.
        /// </summary>
        public bool TestSchemaVersion { get; set; }

        public bool Reusable { get { return m_bReusable; } }

        public DbConnection Connection { get { return m_connection; } }

        public DbCommand Command { get { return m_command; } }

        public DbTransaction Transaction { get { return m_transaction; } }

        public bool IsOpen { get { return m_connection.State == ConnectionState.Open; } }

        public void Open()
        {
            if (IsOpen)
                return;
            m_connection.Open();
            if (TestSchemaVersion)
            {
                int version = VersionHelper.CheckVersion(m_connection);
                if (version < EntityFactory.UpdateScripts.MinSchemaVersion)
                    throw new DbSchemaVersionException(string.Format("The database schema version {0} is older than {1}", version, EntityFactory.UpdateScripts.MinSchemaVersion));
            }
        }

        public void Close()
        {
            if (m_transaction != null)
                RollbackTransaction();
            m_connection.Close();
        }

        public void BeginTransaction()
        {
            Open();
            if (m_transaction == null)
                m_transaction = m_connection.BeginTransaction();
            m_command.Transaction = m_transaction;
        }

        public void CommitTransaction()
        {
            if (m_transaction == null)
                return;
            m_transaction.Commit();
            m_transaction.Dispose();
            m_transaction = null;
            m_command.Transaction = null;
        }

        public void RollbackTransaction()
        {
            if (m_transaction == null)
                return;
            try
            {
                m_transaction.Rollback();
            }
            finally
            {
                m_transaction.Dispose();
                m_transaction = null;
                m_command.Transaction = null;
            }
        }

        /// <summary>
        /// The shared command, opened and joined to the open transaction, with no parameters.
        /// </summary>
        internal DbCommand PrepareCommand()
        {
            Open();
            m_command.Parameters.Clear();
            m_command.Transaction = m_transaction;
            return m_command;
        }

        public void Dispose()
        {
            if (m_connection == null)
                return;
            Close();
            m_command.Dispose();
            // No command marks the connection as disposed: a logger kept across a retry replaces it.
            m_command = null;
            m_connection.Dispose();
            m_connection = null;
        }
    }
}
