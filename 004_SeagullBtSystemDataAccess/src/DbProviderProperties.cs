using System.Data.Common;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// The system database connection that the host program sets once for the whole process.
    /// </summary>
    public class DbProviderProperties
    {
        private static readonly DbProviderProperties m_Instance = new DbProviderProperties();
        private string m_databaseName;

        public static DbProviderProperties Instance { get { return m_Instance; } }

        public string ConnectionString { get; set; }

        /// <summary>
        /// The name set, or else the catalog named by the connection string.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                if (!string.IsNullOrEmpty(m_databaseName) || string.IsNullOrEmpty(ConnectionString))
                    return m_databaseName;
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = ConnectionString;
                object name;
                if (builder.TryGetValue("Initial Catalog", out name) || builder.TryGetValue("Database", out name))
                    return name.ToString();
                return m_databaseName;
            }
            set { m_databaseName = value; }
        }
    }
}
