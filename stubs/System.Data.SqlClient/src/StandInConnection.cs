// SQL Server stand-in: a connection. "Data Source" may name any server (it is always this
// machine); "Initial Catalog"/"Database" picks the database; "Integrated Security" or
// "User ID"/"Password" pick the login (see StandInServer).
using System;
using System.Data;
using System.Data.Common;

namespace SqlServerStandIn
{
    public sealed class StandInConnection : DbConnection
    {
        private string m_connectionString = string.Empty;
        private StandInSession m_session;
        private StandInTransaction m_transaction;

        public StandInConnection()
        {
            StandInFunctions.Register();
        }

        public StandInConnection(string connectionString)
            : this()
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return m_connectionString; }
            set { m_connectionString = value ?? string.Empty; }
        }

        public override string Database { get { return m_session != null ? m_session.DatabaseName : Setting("Initial Catalog", "Database") ?? "master"; } }

        public override string DataSource { get { return Setting("Data Source", "Server", "Address") ?? string.Empty; } }

        /// <summary>
        /// A fixed version, given even while closed, unlike SqlConnection, which reports the
        /// server's version and throws while closed.
        /// </summary>
        public override string ServerVersion { get { return "10.50.0.0"; } }

        public override ConnectionState State { get { return m_session != null ? ConnectionState.Open : ConnectionState.Closed; } }

        internal StandInSession Session
        {
            get
            {
                if (m_session == null)
                    throw new InvalidOperationException("The connection is not open.");
                return m_session;
            }
        }

        internal StandInTransaction Transaction { get { return m_transaction; } set { m_transaction = value; } }

        public override void Open()
        {
            if (m_session != null)
                throw new InvalidOperationException("The connection is already open.");
            string integrated = Setting("Integrated Security", "Trusted_Connection") ?? string.Empty;
            bool bIntegrated = integrated.Equals("true", StringComparison.OrdinalIgnoreCase) || integrated.Equals("sspi", StringComparison.OrdinalIgnoreCase)
                               || integrated.Equals("yes", StringComparison.OrdinalIgnoreCase);
            string user = Setting("User ID", "UID", "User");
            StandInLogin login = StandInServer.Authenticate(bIntegrated || string.IsNullOrEmpty(user), user, Setting("Password", "PWD"));
            if (login == null)
                throw SqlErrors.Create(SqlErrors.LoginFailed, 14, string.Format("Login failed for user '{0}'.", user), null);
            m_session = new StandInSession(login, Setting("Initial Catalog", "Database"));
        }

        public override void Close()
        {
            if (m_session == null)
                return;
            m_transaction = null;
            m_session.Dispose();
            m_session = null;
        }

        public override void ChangeDatabase(string databaseName)
        {
            Session.Use(databaseName, SqlErrors.DatabaseNotFound);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (m_transaction != null)
                throw new InvalidOperationException("SqlConnection does not support parallel transactions.");
            new TSqlInterpreter(Session).BeginTran();
            // The isolation level is only stored, never applied, unlike SqlConnection, which sets
            // it on the server.
            m_transaction = new StandInTransaction(this, isolationLevel);
            return m_transaction;
        }

        protected override DbCommand CreateDbCommand()
        {
            return new StandInCommand { Connection = this };
        }

        protected override DbProviderFactory DbProviderFactory { get { return StandInFactory.Instance; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }

        private string Setting(params string[] keys)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = m_connectionString };
            object value;
            foreach (string key in keys)
            {
                if (builder.TryGetValue(key, out value))
                    return Convert.ToString(value);
            }
            return null;
        }
    }

    public sealed class StandInTransaction : DbTransaction
    {
        private StandInConnection m_connection;
        private readonly IsolationLevel m_isolationLevel;

        internal StandInTransaction(StandInConnection connection, IsolationLevel isolationLevel)
        {
            m_connection = connection;
            m_isolationLevel = isolationLevel;
        }

        public override IsolationLevel IsolationLevel { get { return m_isolationLevel; } }

        protected override DbConnection DbConnection { get { return m_connection; } }

        public override void Commit()
        {
            End(true);
        }

        public override void Rollback()
        {
            End(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_connection != null && m_connection.State == ConnectionState.Open)
                End(false);
            base.Dispose(disposing);
        }

        private void End(bool commit)
        {
            if (m_connection == null)
                throw new InvalidOperationException("This SqlTransaction has completed; it is no longer usable.");
            StandInSession session = m_connection.Session;
            TSqlInterpreter interpreter = new TSqlInterpreter(session);
            m_connection.Transaction = null;
            m_connection = null;
            if (session.TranCount == 0)
                return;
            if (commit)
            {
                while (session.TranCount > 0)
                    interpreter.CommitTran();
            }
            else
            {
                interpreter.RollbackTran();
            }
        }
    }
}
