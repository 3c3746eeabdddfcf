// The database part of the data service's options file: the system database's connection string.
using System;

namespace Seagull.BtSystem
{
    [Serializable]
    public class DataServiceDatabase
    {
        private DataServiceDatabaseConnectionString m_connectionString = new DataServiceDatabaseConnectionString();

        public DataServiceDatabaseConnectionString ConnectionString { get { return m_connectionString; } set { m_connectionString = value; } }
    }
}
