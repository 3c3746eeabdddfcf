using System;
using System.Data;
using System.Data.Common;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// One stored procedure call (or, with SqlCommandType Text, one statement) with its
    /// parameters; output parameters hold their values after Execute. Without a connection of
    /// its own it opens one from EntityFactory and closes it on Dispose.
    /// </summary>
    public class DbStoredProcedure : IDisposable
    {
        private EntityConnection m_connection;
        private bool m_bOwnConnection;
        private bool m_bTransactional;
        private DbCommand m_command;

        public DbStoredProcedure()
            : this((EntityConnection)null, false)
        {
        }

        /// <summary>
        /// connection may be null; bTransactional runs Execute in a transaction of its own when
        /// the connection has none open.
        /// </summary>
        public DbStoredProcedure(EntityConnection connection, bool bTransactional)
        {
            m_bOwnConnection = connection == null;
            m_connection = connection ?? EntityFactory.CreateConnection(false);
            m_bTransactional = bTransactional;
            m_command = m_connection.Connection.CreateCommand();
            SqlCommandType = CommandType.StoredProcedure;
        }

        public DbStoredProcedure(string connectionString, bool bTransactional, bool bTestDbVersion)
            : this(EntityFactory.CreateConnection(connectionString, bTestDbVersion), bTransactional)
        {
            m_bOwnConnection = true;
        }

        public string Name { get; set; }

        public CommandType SqlCommandType { get; set; }

        /// <summary>
        /// True when the caller keeps using the connection it handed in. A handed-in connection is
        /// never closed here; one the procedure made itself is closed on Dispose.
        /// </summary>
        public bool ShareConnection { get; set; }

        public DbParameterCollection Parameters { get { return m_command.Parameters; } }

        public DbParameter CreateParameter(string name, ParameterDirection direction)
        {
            DbParameter param = m_command.CreateParameter();
            param.ParameterName = name;
            param.Direction = direction;
            return param;
        }

        /// <summary>
        /// Whether the database holds a procedure of this Name.
        /// </summary>
        public bool Exists()
        {
            m_connection.Open();
            using (DbCommand command = m_connection.Connection.CreateCommand())
            {
                command.Transaction = m_connection.Transaction;
                command.CommandText = "SELECT OBJECT_ID(@name)";
                DbParameter param = command.CreateParameter();
                param.ParameterName = "@name";
                param.Value = Name;
                command.Parameters.Add(param);
                object id = command.ExecuteScalar();
                return id != null && id != DBNull.Value;
            }
        }

        /// <summary>
        /// Runs the procedure; returns the rows it changed.
        /// </summary>
        public int Execute()
        {
            m_connection.Open();
            bool bOwnTransaction = m_bTransactional && m_connection.Transaction == null;
            if (bOwnTransaction)
                m_connection.BeginTransaction();
            try
            {
                m_command.CommandType = SqlCommandType;
                m_command.CommandText = Name;
                m_command.Transaction = m_connection.Transaction;
                int rows = m_command.ExecuteNonQuery();
                if (bOwnTransaction)
                    m_connection.CommitTransaction();
                return rows;
            }
            catch
            {
                if (bOwnTransaction)
                    m_connection.RollbackTransaction();
                throw;
            }
        }

        public void Dispose()
        {
            m_command.Dispose();
            if (m_bOwnConnection)
                m_connection.Dispose();
        }
    }
}
