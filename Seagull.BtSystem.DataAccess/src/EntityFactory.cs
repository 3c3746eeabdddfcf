using System;
using System.Data.Common;
using System.Data.SqlClient;
using Seagull.BtSystem.DataAccess.SqlClient;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// A factory class for obtaining entity objects.
    /// </summary>
    public class EntityFactory
    {

        #region Constructors and singleton.

        /// <summary>
        /// Initialize the static elements of the factory class.
        /// Files are to be in 4 groups:
        /// 1. where (1-n) the factory supports a SQL Server provider;
        /// 2. where the factory supports a Oracle provider;
        /// 3. files common to both
        /// 4. entity consumer interfaces (defined in the Interfaces project)
        ///     These allow a form or control to return an entity without
        ///     having to deal with the specific implementation details.
        ///
        /// Get the factory object for the current provider.
        /// </summary>
        static EntityFactory()
        {
            // Every member is static, so the provider name must be set before the factory is
            // fetched on the next line, which calls DbProviderFactories.GetFactory with it.
            m_sProviderName = cnSqlServerProvider;
            m_Instance = new EntityFactory();
            m_sPreviousConnection = string.Empty;
            m_prevConnectionLock = new object();
            m_dbFactory = DbProviderProperties.GetFactory(m_sProviderName);
            // The SQL assistant and the update scripts are built last because both are chosen by
            // comparing m_sProviderName with the SQL Server provider name.
            InitializeSqlAssistant();
            InitializeDbUpdateScripts();
        }

        /// <summary>
        /// Singleton implementation is thread safe, and very quick since we avoid
        /// locking once the instance has been created.
        /// </summary>
        public static EntityFactory Instance { get { return m_Instance; } }

        #endregion

        /// <summary>
        /// Get or set the database provider name.  This is the string used with
        /// System.Configuration and System.Data.Common.
        /// For the moment, we support only the SQL Server provider.  The setter
        /// considers this condition already set if the same string is submitted,
        /// otherwise we continue on to look it up with the Providers collection.
        /// </summary>
        public static string ProviderName
        {
            get
            {
                return m_sProviderName;
            }

            set
            {
                // Submitting the current name again returns early, so the factory, assistant and
                // scripts are not rebuilt.
                if (value == m_sProviderName)
                    return;

                // DbProviderFactories.GetFactory throws ArgumentException for an unregistered
                // provider name, so an unknown name leaves the old provider in place and nothing
                // after this line runs.
                DbProviderFactory oNewFactory = DbProviderProperties.GetFactory(value);
                if (oNewFactory != null)
                {
                    m_sProviderName = value;
                    m_dbFactory = oNewFactory;
                }

                // These run even when the factory did not change, and at present both branches of
                // each initializer build the SQL Server objects.
                InitializeSqlAssistant();
                InitializeDbUpdateScripts();
            }
        }

        /// <summary>
        /// The connection string this factory uses.  The base connection string is stored in
        /// the DbProviderProperties singleton, where any given application will have already
        /// set it with the user's connection string.
        /// </summary>
        public static string ConnectionString
        {
            get { return DbProviderProperties.Instance.ConnectionString; }
        }

        /// <summary>
        /// Only used in the case where you need direct enumeration into the ADO.Net provider.
        /// </summary>
        public static DbProviderFactory DbFactory
        {
            get { return m_dbFactory; }
        }

        /// <summary>
        /// Retrieve the current sql assistant object.
        /// </summary>
        public static ISqlAssistant SqlAssistant { get { return m_iSqlAssistant; } }

        /// <summary>
        /// Whether our provider is the SQL Server provider.
        /// </summary>
        public static bool IsSQLServerProvider { get { return m_sProviderName == cnSqlServerProvider; } }

        /// <summary>
        /// The database update scripts for the current provider.
        /// </summary>
        public static IDbUpdateScripts UpdateScripts { get; private set; }

        #region Connections

        /// <summary>
        /// Create a concrete connection object based on the currently selected provider.
        /// </summary>
        /// <param name="bReusable">Specifies whether the caller expects the returned object to be reused.
        /// In most cases, the return is a singleton and can be reused.  Set false to
        /// create a new unique entity with a new connection object</param>
        /// <returns>A concrete EntityConnection with an initialized connection string property.</returns>
        public static EntityConnection CreateConnection(bool bReusable)
        {
            // -1 means "keep the timeout already in the connection string", which
            // CreateDbConnection checks before rewriting it.
            return CreateConnection(ConnectionString, -1, bReusable, true);
        }

        /// <summary>
        /// Create a concrete connection object based on the currently selected provider.
        /// </summary>
        /// <param name="bReusable">Specifies whether the caller expects the returned object to be reused.
        /// In most cases, the return is a singleton and can be reused.  Set false to
        /// create a new unique entity with a new connection object</param>
        /// <param name="timeout">The time in seconds to wait to connect.</param>
        /// <returns>A concrete EntityConnection with an initialized connection string property.</returns>
        public static EntityConnection CreateConnection(bool bReusable, int timeout)
        {
            return CreateConnection(ConnectionString, timeout, bReusable, true);
        }

        /// <summary>
        /// Create a concrete connection object based on the currently selected provider.
        /// Caller gets a non-reusable unique entity with its own connection object.
        /// </summary>
        /// <param name="connectionString">The connection string to open.</param>
        /// <returns></returns>
        public static EntityConnection CreateConnection(string connectionString, bool bTestDbVersion)
        {
            // A connection built from an explicit string is never reusable, whatever the caller
            // expects.
            return CreateConnection(connectionString, -1, false, bTestDbVersion);
        }

        /// <summary>
        /// Create a concrete connection object based on the currently selected provider.
        /// </summary>
        /// <param name="connectionString">The connection string to open.</param>
        /// <param name="timeout">The time in seconds to wait to connect.</param>
        /// <param name="bReusable">Specifies whether the caller expects the returned object to be reused.
        /// In most cases, the return is a singleton and can be reused.  Set false to
        /// create a new unique entity with a new connection object</param>
        /// <returns></returns>
        public static EntityConnection CreateConnection(string connectionString, int timeout, bool bReusable, bool bTestDbVersion)
        {
            // The null test that follows can never succeed, because a constructor never returns
            // null; a bad string throws EntityException inside CreateDbConnection.
            EntityConnection connection = new EntityConnection(
                EntityFactory.CreateDbConnection(connectionString, timeout), 
                bReusable);
            
            if (connection == null)
                return connection;
         
            // The flag is only stored here; this method opens nothing and runs no version test.
            connection.TestSchemaVersion = bTestDbVersion;
            return connection;
        }

        /// <summary>
        /// Create an entity using the CreateConnection method to provide the
        /// underlying data connection object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="connection">An open connection object.</param>
        /// <returns></returns>
        public static T CreateEntity<T>(EntityConnection connection)
            where T : IDataEntity, new()
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            // The new() constraint gives the parameterless construction, and the IDataEntity
            // constraint means the cast below always succeeds.
            T entity = new T();

            IDataEntity dataEntity = entity as IDataEntity;
            if (dataEntity != null)
            {
                dataEntity.SqlAssistant = m_iSqlAssistant;

                // The connection was already checked for null above, so the fallback to a fresh
                // non-reusable connection is never taken.
                EntityConnection testConnection = connection;
                if (testConnection == null)
                    testConnection = CreateConnection(false);

                // The entity gets the caller's connection object itself, so entities built from
                // one reusable connection share it.
                dataEntity.Connection = testConnection;
            }

            return entity;
        }

        /// <summary>
        /// Clear the connection pools in our DataAccess Provider(s).
        /// </summary>
        public static void ClearConnectionPool()
        {
            if (IsSQLServerProvider)
            {
                // SqlConnection.ClearAllPools drops pooled SQL Server connections for the whole
                // process, not just those made by this factory.
                SqlConnection.ClearAllPools();
            }
        }

        /// <summary>
        /// Create a database connection in our factory preferred style.
        /// </summary>
        /// <param name="connectionString">The connection String to use.</param>
        /// <param name="timeout">Specific connection timeout if != -1.</param>
        /// <returns></returns>
        protected static DbConnection CreateDbConnection(string connectionString, int timeout)
        {
            // The timeout is baked into the connection string before it is assigned, because
            // ConnectionTimeout on DbConnection is read-only.
            DbConnection dbc = m_dbFactory.CreateConnection();

            try
            {
                // Since setting the Timeout property of a live Connection is frowned upon we're going to back door it,
                // but "properly" through the DbProviderFactory.
                if (timeout != -1)
                {
                    DbConnectionStringBuilder oStringBuilder = m_dbFactory.CreateConnectionStringBuilder();
                    oStringBuilder.ConnectionString = connectionString;
                    // For example, "Server=s;Database=d" with a timeout of 30 becomes
                    // "Server=s;Database=d;Connect Timeout=30", since the builder normalizes the
                    // key.
                    oStringBuilder["Connection Timeout"] = timeout;
                    connectionString = oStringBuilder.ConnectionString;
                }

                dbc.ConnectionString = connectionString;
            }
            catch (Exception ex)
            {
                // The message leaves out the connection string, because that string may contain a
                // password.
                throw new EntityException("Invalid Connection String.", ex);
            }

            return dbc;
        }

        #endregion

        /// <summary>
        /// This class method is always called whenever we receive an event that could have 
        /// changed our DataAccess provider or its properties.  It is expected to maintain a 
        /// running instance of the best sql assistant for the current provider.
        /// </summary>
        protected static void InitializeSqlAssistant()
        {
            if (m_sProviderName == cnSqlServerProvider)
                m_iSqlAssistant = new SqlAssistantSql();
            else
            {
                m_iSqlAssistant = new SqlAssistantSql();
            }
        }

        protected static void InitializeDbUpdateScripts()
        {
            if (m_sProviderName == cnSqlServerProvider)
                UpdateScripts = new SqlDbUpdateScripts();
            else
            {
                UpdateScripts = new SqlDbUpdateScripts();
            }
        }

        #region Instance variables.

        // well-known provider names
        const string cnSqlServerProvider = "System.Data.SqlClient";
        const string cnOracleProvider = "System.Data.OracleClient";

        // holds the name of the database provider in use.
        static string m_sProviderName;

        // factory for obtaining compliant db connection, command, datareader and other data provider driver objects.
        static DbProviderFactory m_dbFactory;

        //the provider's sql assistant object.
        static ISqlAssistant m_iSqlAssistant;

        // remember the last connection used to test for changes
        static string m_sPreviousConnection;
        static object m_prevConnectionLock;

        /// <summary>
        /// The static constructor assigns this readonly field, so the null initializer is replaced
        /// before Instance can be read.
        /// </summary>
        static readonly EntityFactory m_Instance = null; 

        #endregion
    }
}
