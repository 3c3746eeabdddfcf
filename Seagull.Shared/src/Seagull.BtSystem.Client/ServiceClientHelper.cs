// What a setup program uses to reach the data service: the host and port, the connection, and the
// service's options (settings, maintenance task, database connection string) read and submitted as a whole.
using System;
using System.Configuration;
using Seagull.BtSystem.Network;

namespace Seagull.BtSystem.Client
{
    public class ServiceClientHelper
    {
        /// <summary>Port used when the program's settings name none (appSettings "DataServicePort").</summary>
        public const int DefaultPort = 5160;

        private Peer m_host = new Peer("localhost");
        /// <summary>
        /// An instance field initializer, so the setting is read each time a helper is created.
        /// </summary>
        private int m_port = ReadPort();
        private ServerStatelessConnection m_connection;
        private XmlDataService m_options;

        public Peer Host { get { return m_host; } set { m_host = value; } }
        public int Port { get { return m_port; } set { m_port = value; } }
        public ServerStatelessConnection DataServiceConnection { get { return m_connection; } set { m_connection = value; } }

        private static int ReadPort()
        {
            int port;
            string s = ConfigurationManager.AppSettings["DataServicePort"];
            // A missing or non-numeric setting gives DefaultPort. Any number int.TryParse accepts,
            // negative ones included, is used as it stands.
            return int.TryParse(s, out port) ? port : DefaultPort;
        }

        /// <summary>Connects to the service on Host and Port and reads its options.</summary>
        public bool Connect()
        {
            // A connection is reused only while it still points at the current Host and Port.
            // After either property changes, the next call opens a new one to the new address.
            if (m_connection == null || !m_connection.Host.Equals(m_host) || m_connection.Port != m_port)
                m_connection = new ServerStatelessConnection(m_host, m_port);
            try
            {
                if (!m_connection.Connect())
                    return false;
                m_options = m_connection.GetDataServiceOptions(true, -1);
                return m_options != null;
            }
            catch (Exception)
            {
                // Every failure reads as false, and no reason is given. If the options call
                // throws, m_options keeps what an earlier call read. If it returns null, m_options
                // becomes null.
                return false;
            }
        }

        /// <summary>True when the service answers.</summary>
        public bool TestServiceConnection()
        {
            return Connect();
        }

        public XmlDataServiceSettings Settings { get { return m_options == null ? null : m_options.Settings; } }

        /// <summary>
        /// False before a successful Connect, as no settings are known then.
        /// </summary>
        public bool SystemDbIsSetup { get { return Settings != null && Settings.SystemDbIsSetup; } }

        public bool MaintenanceEnabled
        {
            get { return m_options != null && m_options.Maintenance != null && m_options.Maintenance.Enable; }
            set
            {
                // Before a successful Connect there are no options to change, and the value is
                // dropped silently. The other setters here do the same.
                if (m_options == null)
                    return;
                if (m_options.Maintenance == null)
                    m_options.Maintenance = new DataServiceMaintenance();
                m_options.Maintenance.Enable = value;
            }
        }

        public DataServiceMaintenanceTasksTask GetTask(int index)
        {
            // Returns null, not an exception, for a missing section or an index out of range.
            if (m_options == null || m_options.Maintenance == null || m_options.Maintenance.Tasks == null
                || index < 0 || index >= m_options.Maintenance.Tasks.Length)
                return null;
            return m_options.Maintenance.Tasks[index];
        }

        public bool SetTask(int index, DataServiceMaintenanceTasksTask task)
        {
            // Only a negative index is refused. A large one grows the array to fit.
            if (m_options == null || index < 0)
                return false;
            if (m_options.Maintenance == null)
                m_options.Maintenance = new DataServiceMaintenance();
            DataServiceMaintenanceTasksTask[] tasks = m_options.Maintenance.Tasks ?? new DataServiceMaintenanceTasksTask[0];
            if (index >= tasks.Length)
                Array.Resize(ref tasks, index + 1);
            tasks[index] = task;
            m_options.Maintenance.Tasks = tasks;
            return true;
        }

        /// <summary>The task a new system database gets: weekly backup and removal of records older than 15 days.</summary>
        public DataServiceMaintenanceTasksTask GetDefaultMaintenanceTask()
        {
            // Each call gives a new instance, so a caller may change it without affecting another
            // caller's copy.
            return new DataServiceMaintenanceTasksTask();
        }

        public string ConnectionStr { get { return GetConnectionString(); } }

        public string GetConnectionString()
        {
            if (m_options == null || m_options.Database == null || m_options.Database.ConnectionString == null)
                return string.Empty;
            return m_options.Database.ConnectionString.Value;
        }

        public bool SetConnectionString(string connectionString)
        {
            if (m_options == null)
                return false;
            if (m_options.Database == null)
                m_options.Database = new DataServiceDatabase();
            m_options.Database.ConnectionString.Value = connectionString;
            return true;
        }

        /// <summary>Sends the options changed here to the service, which stores them.</summary>
        public bool SubmitServiceProperties()
        {
            Exception ex = null;
            // Needs a successful Connect for both the connection and the options. The exception
            // the call reports is dropped, so failure shows only as false.
            return m_connection != null && m_options != null && m_connection.SetDataServiceOptions(m_options, ref ex);
        }

        /// <summary>"True" when the service can open the database, else the error.</summary>
        public string TestDatabaseConnection(string connectionString)
        {
            Exception ex = null;
            IServerProperties props = m_connection == null ? null : m_connection.GetProperties(ref ex);
            if (props == null)
                return ex == null ? "The data service is not connected." : ex.Message;
            return props.TestDatabaseConnection(connectionString);
        }

        public bool TestDbAccess(string connectionString, out bool connected)
        {
            string error = TestDatabaseConnection(connectionString);
            // Only the reply "True", in any case, counts as success. Any other text is an error
            // message.
            connected = string.Equals(error, bool.TrueString, StringComparison.OrdinalIgnoreCase);
            return connected;
        }

        public int ExpectedSchemaVersion()
        {
            Exception ex = null;
            IServerProperties props = m_connection == null ? null : m_connection.GetProperties(ref ex);
            // Returns 0 whenever the properties can't be read, so 0 also means the version could
            // not be learned.
            return props == null ? 0 : props.ExpectedSchemaVersion();
        }

        public bool IsDbUpgradeRequired(string connectionString)
        {
            Exception ex = null;
            IServerProperties props = m_connection == null ? null : m_connection.GetProperties(ref ex);
            return props != null && props.IsDbUpgradeRequired(connectionString);
        }
            /// <summary>Whether the service caches print-job records while the system database can't be reached.</summary>
        public bool CacheEnabled
        {
            get { return m_options != null && m_options.DatabaseCache != null && m_options.DatabaseCache.Enable; }
            set
            {
                if (m_options == null)
                    return;
                if (m_options.DatabaseCache == null)
                    m_options.DatabaseCache = new DataServiceDatabaseCache();
                m_options.DatabaseCache.Enable = value;
            }
        }

        /// <summary>The free disk space (MB) below which the service stops caching.</summary>
        public int CacheMinSize
        {
            // With no cache section yet, the getter reports the default that a new section would
            // carry. That matches what the setter starts from.
            get { return m_options == null || m_options.DatabaseCache == null ? new DataServiceDatabaseCache().StopIfFreeDiskSpaceLessThan : m_options.DatabaseCache.StopIfFreeDiskSpaceLessThan; }
            set
            {
                if (m_options == null)
                    return;
                if (m_options.DatabaseCache == null)
                    m_options.DatabaseCache = new DataServiceDatabaseCache();
                m_options.DatabaseCache.StopIfFreeDiskSpaceLessThan = value;
                // Marks the value as present, since XmlSerializer's ...Specified pattern needs
                // that before it writes the member.
                m_options.DatabaseCache.StopIfFreeDiskSpaceLessThanSpecified = true;
            }
        }

        /// <summary>Which messages the service logs to the system database (a DataServiceDatabaseMessages).</summary>
        public object DatabaseMessagesSettings
        {
            get { return m_options == null ? null : m_options.Messages; }
            set
            {
                DataServiceDatabaseMessages messages = value as DataServiceDatabaseMessages;
                // A null or a value of any other type is ignored.
                if (m_options != null && messages != null)
                    m_options.Messages = messages;
            }
        }
    }
}
