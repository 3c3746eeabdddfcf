// Stand-in for the viewer's connection to the system database: the ADO.NET provider and connection
// string come from the program's settings (appSettings SystemDatabaseProvider, default
// System.Data.SqlClient, and SystemDatabaseConnection) or from Connect.
using System;
using System.Configuration;
using System.Data.Common;
using DevExpress.Xpo;

namespace Seagull.XpoDataAccess
{
    public class XpoDatabaseConnection
    {
        private static readonly XpoDatabaseConnection s_instance = new XpoDatabaseConnection();

        private string m_providerName;
        private DbConnectionStringBuilder m_connectionString;
        private Session m_session;

        private XpoDatabaseConnection()
        {
            m_providerName = ConfigurationManager.AppSettings["SystemDatabaseProvider"] ?? "System.Data.SqlClient";
            m_connectionString = new DbConnectionStringBuilder();
            m_connectionString.ConnectionString = ConfigurationManager.AppSettings["SystemDatabaseConnection"] ?? String.Empty;
        }

        public static XpoDatabaseConnection Instance
        {
            get { return s_instance; }
        }

        public string ProviderName
        {
            get { return m_providerName; }
        }

        public DbConnectionStringBuilder ConnectionString
        {
            get { return m_connectionString; }
        }

        public Session Session
        {
            get
            {
                if (m_session == null)
                    m_session = new Session(DbProviderFactories.GetFactory(m_providerName), m_connectionString.ConnectionString);
                return m_session;
            }
        }

        public void Connect(string providerName, string connectionString)
        {
            m_providerName = providerName;
            m_connectionString.ConnectionString = connectionString;
            m_session = null;
        }
    }
}
