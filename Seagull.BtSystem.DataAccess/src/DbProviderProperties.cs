using System;
using System.Configuration;
using System.Data;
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
        /// The provider factory registered for the invariant name in the configuration
        /// (system.data/DbProviderFactories, where a program's .config can replace machine.config's
        /// row); Mono's DbProviderFactories.GetFactory(string) keeps its built-in factories for
        /// the framework's own invariant names whatever the configuration says.
        /// </summary>
        public static DbProviderFactory GetFactory(string invariantName)
        {
            DataSet section = ConfigurationManager.GetSection("system.data") as DataSet;
            DataTable providers = section == null ? null : section.Tables["DbProviderFactories"];
            if (providers != null)
            {
                foreach (DataRow row in providers.Rows)
                {
                    if (string.Equals(row["InvariantName"] as string, invariantName, StringComparison.OrdinalIgnoreCase))
                        return DbProviderFactories.GetFactory(row);
                }
            }
            return DbProviderFactories.GetFactory(invariantName);
        }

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
